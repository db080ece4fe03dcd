// Stand-in server for the outside services the suite calls (no internet here), on 127.0.0.1:
// the SAT's published 69-B list, the SAT CFDI status query (consultaqr), the SAT bulk download
// services and the stamping provider (PAC). They answer from one record of CFDIs (Registro).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ServidorSAT
{
    public static class Servidor
    {
        public const string Direccion = "http://127.0.0.1:8737/";
        static HttpListener oyente;

        public static void Main(string[] args)
        {
            Iniciar();
            Console.WriteLine("Servidor SAT de prueba en " + Direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening once; later calls do nothing.</summary>
        public static void Iniciar()
        {
            lock (typeof(Servidor))
            {
                if (oyente != null)
                    return;
                oyente = new HttpListener();
                oyente.Prefixes.Add(Direccion);
                oyente.Start();
            }
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext contexto = oyente.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Atender(contexto));
                }
            }) { IsBackground = true }.Start();
        }

        static void Atender(HttpListenerContext contexto)
        {
            try
            {
                string ruta = contexto.Request.Url.AbsolutePath.ToLowerInvariant();
                string cuerpo = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string autorizacion = contexto.Request.Headers["Authorization"];
                // Any path ending in .csv gets the same local 69-B file, and all the services
                // share one host and are told apart by path fragments, whereas the SAT and the PAC
                // serve them at separate addresses.
                if (ruta.EndsWith(".csv"))
                    Responder(contexto, 200, "text/csv", File.ReadAllBytes(Path.Combine(Registro.Carpeta, "Listado_Completo_69-B.csv")));
                else if (ruta.Contains("consultacfdiservice"))
                    Soap(contexto, ConsultaQR.Responder(XDocument.Parse(cuerpo)));
                else if (ruta.Contains("timbrarxml"))
                    Soap(contexto, Pac.Responder(XDocument.Parse(cuerpo)));
                else if (ruta.Contains("autenticacion"))
                    Soap(contexto, DescargaMasiva.Autentica());
                else if (ruta.Contains("solicitadescarga"))
                    Soap(contexto, DescargaMasiva.Solicita(XDocument.Parse(cuerpo), autorizacion));
                else if (ruta.Contains("verificasolicitud"))
                    Soap(contexto, DescargaMasiva.Verifica(XDocument.Parse(cuerpo), autorizacion));
                else if (ruta.Contains("descargamasiva"))
                {
                    XElement[] respuesta = DescargaMasiva.Descarga(XDocument.Parse(cuerpo), autorizacion);
                    Soap(contexto, respuesta[1], respuesta[0]);
                }
                else
                    Responder(contexto, 404, "text/plain", Encoding.UTF8.GetBytes("No encontrado"));
            }
            catch (Exception ex)
            {
                // Any failure here, including an unparsable SOAP body, becomes a plain-text 500
                // rather than the SOAP fault that the real services send.
                Responder(contexto, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        public static readonly XNamespace SoapEnv = "http://schemas.xmlsoap.org/soap/envelope/";

        static void Soap(HttpListenerContext contexto, XElement cuerpo, XElement encabezado = null)
        {
            var sobre = new XElement(SoapEnv + "Envelope", new XAttribute(XNamespace.Xmlns + "s", SoapEnv),
                encabezado == null ? null : new XElement(SoapEnv + "Header", encabezado), new XElement(SoapEnv + "Body", cuerpo));
            Responder(contexto, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(sobre.ToString(SaveOptions.DisableFormatting)));
        }

        static void Responder(HttpListenerContext contexto, int estado, string tipo, byte[] datos)
        {
            contexto.Response.StatusCode = estado;
            contexto.Response.ContentType = tipo;
            contexto.Response.ContentLength64 = datos.Length;
            contexto.Response.OutputStream.Write(datos, 0, datos.Length);
            contexto.Response.Close();
        }
    }
}
