// Stand-in server (see Program.cs): the SAT bulk download services. Autentica issues a token that
// the other three require in the "Authorization: WRAP access_token" header; a request collects the
// recorded CFDIs issued or received by an RFC in a date range; verification answers state 3 after
// some polls, with one package id; download returns that package as a zip of the XML files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace ServidorSAT
{
    public static class DescargaMasiva
    {
        static readonly XNamespace autenticacion = "http://DescargaMasivaTerceros.gob.mx";
        static readonly XNamespace sat = "http://DescargaMasivaTerceros.sat.gob.mx";
        static readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();

        public class Solicitud
        {
            public List<Cfdi> Cfdis;
            public int Consultas;
        }

        public static readonly ConcurrentDictionary<string, Solicitud> Solicitudes = new ConcurrentDictionary<string, Solicitud>();

        /// <summary>Polls answered before a request reaches state 3 (1 accepted, 2 in process).</summary>
        public const int ConsultasHastaTerminar = 3;

        public static string EmitirToken()
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return token;
        }

        static bool TokenValido(string autorizacion)
        {
            const string prefijo = "WRAP access_token=\"";
            return autorizacion != null && autorizacion.StartsWith(prefijo) && tokens.ContainsKey(autorizacion.Substring(prefijo.Length).TrimEnd('"'));
        }

        public static XElement Autentica()
        {
            return new XElement(autenticacion + "AutenticaResponse", new XElement(autenticacion + "AutenticaResult", EmitirToken()));
        }

        public static XElement Solicita(XDocument peticion, string autorizacion)
        {
            XElement solicitud = peticion.Descendants(sat + "solicitud").Single();
            var resultado = new XElement(sat + "SolicitaDescargaResult");
            if (!TokenValido(autorizacion))
                resultado.Add(new XAttribute("CodEstatus", "300"), new XAttribute("Mensaje", "Usuario No Válido"));
            else
            {
                DateTime inicial = (DateTime)solicitud.Attribute("FechaInicial"), final = (DateTime)solicitud.Attribute("FechaFinal");
                string emisor = (string)solicitud.Attribute("RfcEmisor"), receptor = (string)solicitud.Attribute("RfcReceptor");
                var cfdis = Registro.Todos().Where(c => c.Fecha >= inicial && c.Fecha <= final
                    && (emisor == null || c.Emisor == emisor) && (receptor == null || c.Receptor == receptor)).ToList();
                string id = Guid.NewGuid().ToString().ToUpper();
                Solicitudes[id] = new Solicitud { Cfdis = cfdis };
                resultado.Add(new XAttribute("IdSolicitud", id), new XAttribute("CodEstatus", "5000"), new XAttribute("Mensaje", "Solicitud Aceptada"));
            }
            return new XElement(sat + "SolicitaDescargaResponse", resultado);
        }

        public static XElement Verifica(XDocument peticion, string autorizacion)
        {
            string id = (string)peticion.Descendants(sat + "solicitud").Single().Attribute("IdSolicitud");
            var resultado = new XElement(sat + "VerificaSolicitudDescargaResult");
            if (!TokenValido(autorizacion) || !Solicitudes.TryGetValue(id, out Solicitud solicitud))
                resultado.Add(new XAttribute("CodEstatus", "300"), new XAttribute("Mensaje", "Usuario No Válido"));
            else
            {
                int consulta = ++solicitud.Consultas;
                bool terminada = consulta >= ConsultasHastaTerminar, vacia = solicitud.Cfdis.Count == 0;
                resultado.Add(new XAttribute("CodEstatus", "5000"), new XAttribute("EstadoSolicitud", terminada ? 3 : consulta),
                    new XAttribute("CodigoEstadoSolicitud", terminada && vacia ? "5004" : "5000"), new XAttribute("NumeroCFDIs", solicitud.Cfdis.Count),
                    new XAttribute("Mensaje", terminada && vacia ? "No se encontró la información" : "Solicitud Aceptada"));
                if (terminada && !vacia)
                    resultado.Add(new XElement(sat + "IdsPaquetes", id + "_01"));
            }
            return new XElement(sat + "VerificaSolicitudDescargaResponse", resultado);
        }

        /// <summary>The SOAP header "respuesta" and the body with the package (base64 zip).</summary>
        public static XElement[] Descarga(XDocument peticion, string autorizacion)
        {
            string paquete = (string)peticion.Descendants(sat + "peticionDescarga").Single().Attribute("IdPaquete") ?? "";
            string codigo = "5000", mensaje = "Solicitud Aceptada";
            byte[] zip = null;
            if (!TokenValido(autorizacion))
            {
                codigo = "300";
                mensaje = "Usuario No Válido";
            }
            else if (!paquete.EndsWith("_01") || !Solicitudes.TryGetValue(paquete.Substring(0, paquete.Length - 3), out Solicitud solicitud))
            {
                codigo = "5007";
                mensaje = "No existe el paquete solicitado";
            }
            else
            {
                using (var memoria = new MemoryStream())
                {
                    using (var archivo = new ZipArchive(memoria, ZipArchiveMode.Create))
                        foreach (Cfdi cfdi in solicitud.Cfdis)
                            using (var entrada = archivo.CreateEntry(cfdi.Uuid + ".xml").Open())
                            using (var origen = File.OpenRead(cfdi.Archivo))
                                origen.CopyTo(entrada);
                    zip = memoria.ToArray();
                }
            }
            var salida = new XElement(sat + "RespuestaDescargaMasivaTercerosSalida");
            if (zip != null)
                salida.Add(new XElement(sat + "Paquete", Convert.ToBase64String(zip)));
            return new[] { new XElement(sat + "respuesta", new XAttribute("CodEstatus", codigo), new XAttribute("Mensaje", mensaje)), salida };
        }
    }
}
