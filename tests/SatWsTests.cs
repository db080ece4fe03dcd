/*
 * Exercises the sat_ws console program and its request classes against the SAT services started by
 * Comun.Servidor, which each test calls first. One test runs sat_ws.exe under mono and checks the
 * printed request ids, the number of polls each request got, and the ZIP packages written for
 * emitted and received CFDIs. The other tests load sat_ws types by reflection inside a separate
 * AppDomain configured with sat_ws.exe.config. Inputs go in through the data slots token, pfx and
 * id, and results come back through CodEstatus, IdSolicitud and EstadoSolicitud.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>sat_ws against the stand-in SAT services, with the test FIEL of AAA010101AAA.</summary>
    public class SatWsTests
    {
        /// <summary>
        /// Build output folder, where sat_ws.exe, sat_ws.exe.config and datos/fiel.pfx are looked
        /// up.
        /// </summary>
        static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string pfx = Path.Combine(bin, "datos", "fiel.pfx");

        /// <summary>A working folder holding C:\sat-output as MONO_IOMAP maps it (C:/sat-output).</summary>
        static string Salida(out string carpeta)
        {
            carpeta = Comun.CarpetaTemporal();
            string salida = Path.Combine(carpeta, "C:", "sat-output");
            Directory.CreateDirectory(salida);
            return salida;
        }

        [Fact]
        public void DescargaLosCfdisEmitidosYRecibidos()
        {
            Comun.Servidor();
            string salida = Salida(out string carpeta);
            // The arguments are the FIEL path and its password. The working folder is the one that
            // contains C:/sat-output, so the mapped output path lands in salida.
            var inicio = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "sat_ws.exe") + "\" \"" + pfx + "\" 12345678a")
            {
                WorkingDirectory = carpeta, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            inicio.EnvironmentVariables["MONO_IOMAP"] = "all";
            string consola;
            using (Process programa = Process.Start(inicio))
            {
                // Sends one empty line on standard input. All output is read before WaitForExit so
                // that a full output pipe cannot hold the child up, and the wait is capped at 60
                // seconds.
                programa.StandardInput.WriteLine();
                consola = programa.StandardOutput.ReadToEnd();
                Assert.True(programa.WaitForExit(60000));
                Assert.Equal(0, programa.ExitCode);
            }

            string[] ids = Regex.Matches(consola, @"request id = (\S+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, ids.Length);
            // Each request was verified until state 3: accepted, in process, finished.
            Assert.All(ids, id => Assert.Equal(ServidorSAT.DescargaMasiva.ConsultasHastaTerminar, ServidorSAT.DescargaMasiva.Solicitudes[id].Consultas));

            var registro = ServidorSAT.Registro.Todos();
            var emitidos = registro.Where(c => c.Emisor == "AAA010101AAA").Select(c => c.Uuid + ".xml").OrderBy(n => n);
            var recibidos = registro.Where(c => c.Receptor == "AAA010101AAA").Select(c => c.Uuid + ".xml").OrderBy(n => n);
            // Each file in the output folder is opened as a ZIP and reduced to its sorted entry
            // names, so packages compare with the UUID lists regardless of order.
            var paquetes = Directory.GetFiles(salida).Select(f => ZipFile.OpenRead(f).Entries.Select(e => e.FullName).OrderBy(n => n).ToArray()).ToList();
            Assert.Equal(2, paquetes.Count);
            Assert.Contains(paquetes, p => p.SequenceEqual(emitidos));
            Assert.Contains(paquetes, p => p.SequenceEqual(recibidos));
            // Guards against both lists being empty, since two empty packages would also pass the
            // checks above.
            Assert.Contains("5FB2822E-396D-4725-8521-CDC4BDD20CCF.xml", emitidos);
        }

        /// <summary>Runs sat_ws code in a domain that reads the program's own sat_ws.exe.config.</summary>
        static void EnSatWs(CrossAppDomainDelegate accion, string id = null)
        {
            // Creates a new domain on each call, based on the build folder, so sat_ws reads its
            // own config file rather than the test runner's.
            var dominio = AppDomain.CreateDomain("sat_ws", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "sat_ws.exe.config") });
            try
            {
                // Each call gets a fresh token from EmitirToken. The callbacks take no arguments,
                // so these data slots are their only input.
                dominio.SetData("token", ServidorSAT.DescargaMasiva.EmitirToken());
                dominio.SetData("pfx", pfx);
                dominio.SetData("id", id);
                dominio.DoCallBack(accion);
                // Results are copied back before Unload. A key the callback never set comes back
                // null and overwrites any value left by an earlier call.
                foreach (string clave in new[] { "CodEstatus", "IdSolicitud", "EstadoSolicitud" })
                    AppDomain.CurrentDomain.SetData(clave, dominio.GetData(clave));
            }
            finally
            {
                AppDomain.Unload(dominio);
            }
        }

        static object Crear(string tipo, params object[] argumentos)
        {
            return Activator.CreateInstance(Assembly.Load("sat_ws").GetType("sat_ws." + tipo), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, argumentos, null);
        }

        static void PaqueteInexistente()
        {
            // Asks for the package NO-EXISTE_01 with a valid token; the calling test then checks
            // that no file was written.
            object descarga = Crear("DownloadPackage", new[] { "NO-EXISTE_01" }, (string)AppDomain.CurrentDomain.GetData("token"));
            descarga.GetType().GetMethod("MakeRequest").Invoke(descarga, null);
        }

        static void TokenFalso()
        {
            object solicitud = Crear("Request", (string)AppDomain.CurrentDomain.GetData("pfx"), "12345678a", "token-falso");
            // The reply is read through dynamic, so no compile-time reference to sat_ws types is
            // needed.
            dynamic respuesta = solicitud.GetType().GetMethod("MakeRequest").Invoke(solicitud, new object[] { 0 });
            AppDomain.CurrentDomain.SetData("CodEstatus", (string)respuesta.CodEstatus);
            AppDomain.CurrentDomain.SetData("IdSolicitud", (string)respuesta.IdSolicitud);
        }

        static void Verificar(object verificacion)
        {
            dynamic respuesta = verificacion.GetType().GetMethod("MakeRequest").Invoke(verificacion, new object[] { (string)AppDomain.CurrentDomain.GetData("pfx"), "12345678a" });
            AppDomain.CurrentDomain.SetData("CodEstatus", (string)respuesta.CodEstatus);
            AppDomain.CurrentDomain.SetData("EstadoSolicitud", (int)respuesta.EstadoSolicitud);
        }

        static void VerificacionSatWs()
        {
            Verificar(Crear("Verification", (string)AppDomain.CurrentDomain.GetData("id"), (string)AppDomain.CurrentDomain.GetData("token")));
        }

        static void VerificacionDescargaPeticiones()
        {
            // Performs the same check with the DescargaPeticiones class, whose constructor also
            // takes the RFC.
            Verificar(Activator.CreateInstance(Assembly.Load("DescargaPeticiones").GetType("DescargaPeticiones.Verification"),
                (string)AppDomain.CurrentDomain.GetData("id"), (string)AppDomain.CurrentDomain.GetData("token"), "AAA010101AAA"));
        }

        [Fact]
        public void LasVerificacionesVanFirmadasYUnaSolicitudRechazadaTermina()
        {
            Comun.Servidor();
            string id = Guid.NewGuid().ToString();
            // Registers a request with an empty CFDI list under a fresh id, so both verifications
            // find it and there is nothing to download.
            ServidorSAT.DescargaMasiva.Solicitudes[id] = new ServidorSAT.DescargaMasiva.Solicitud { Cfdis = new System.Collections.Generic.List<ServidorSAT.Cfdi>() };

            // DescargaPeticiones: one signed poll, which the service accepts (state 1).
            EnSatWs(VerificacionDescargaPeticiones, id);
            Assert.Equal("5000", AppDomain.CurrentDomain.GetData("CodEstatus"));
            Assert.Equal(1, AppDomain.CurrentDomain.GetData("EstadoSolicitud"));

            // sat_ws polls until the request with nothing to download is rejected (state 5).
            Assert.True(System.Threading.Tasks.Task.Run(() => EnSatWs(VerificacionSatWs, id)).Wait(30000));
            Assert.Equal(5, AppDomain.CurrentDomain.GetData("EstadoSolicitud"));
        }

        [Fact]
        public void UnPaqueteNoEntregadoNoSeEscribeYUnTokenFalsoSeRechaza()
        {
            Comun.Servidor();
            string salida = Salida(out string carpeta);
            string anterior = Environment.CurrentDirectory;
            // The current directory is process-wide, so the new domain sees it as well. Restoring
            // it in finally keeps other tests unaffected.
            Environment.CurrentDirectory = carpeta;
            try
            {
                EnSatWs(PaqueteInexistente);
            }
            finally
            {
                Environment.CurrentDirectory = anterior;
            }
            Assert.Empty(Directory.GetFiles(salida));

            EnSatWs(TokenFalso);
            // With a bogus token, the reply carries code 300 and no request id.
            Assert.Equal("300", AppDomain.CurrentDomain.GetData("CodEstatus"));
            Assert.Null(AppDomain.CurrentDomain.GetData("IdSolicitud"));
        }
    }
}
