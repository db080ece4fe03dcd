// Stand-in server (see Program.cs): the SAT bulk download services. Autentica issues a token that
// the other three require in the "Authorization: WRAP access_token" header; a request and its
// verification must carry a valid XML signature (exclusive c14n, RSA-SHA1) by the certificate in
// their KeyInfo; a request collects the recorded CFDIs issued or received by an RFC in a date
// range; verification answers state 3 after some polls, with one package id, or state 5
// (rejected, 5004) when the request found nothing; download returns that package as a zip of the
// XML files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace ServidorSAT
{
    public static class DescargaMasiva
    {
        static readonly XNamespace autenticacion = "http://DescargaMasivaTerceros.gob.mx";
        static readonly XNamespace sat = "http://DescargaMasivaTerceros.sat.gob.mx";
        static readonly XNamespace dsig = "http://www.w3.org/2000/09/xmldsig#";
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
            // A token stays valid here for as long as the process runs, while the SAT's tokens
            // expire minutes after they are issued.
            return autorizacion != null && autorizacion.StartsWith(prefijo) && tokens.ContainsKey(autorizacion.Substring(prefijo.Length).TrimEnd('"'));
        }

        /// <summary>
        /// The element's enveloped signature: the SHA-1 digest of the element without it and the
        /// RSA-SHA1 signature of SignedInfo, both in exclusive canonical form, checked with the
        /// certificate in KeyInfo.
        /// </summary>
        static bool FirmaValida(XElement elemento)
        {
            try
            {
                XElement firma = elemento.Element(dsig + "Signature"), info = firma.Element(dsig + "SignedInfo"), referencia = info.Element(dsig + "Reference");
                if ((string)info.Element(dsig + "CanonicalizationMethod").Attribute("Algorithm") != "http://www.w3.org/2001/10/xml-exc-c14n#"
                    || (string)info.Element(dsig + "SignatureMethod").Attribute("Algorithm") != "http://www.w3.org/2000/09/xmldsig#rsa-sha1"
                    || (string)referencia.Element(dsig + "DigestMethod").Attribute("Algorithm") != "http://www.w3.org/2000/09/xmldsig#sha1")
                    return false;
                var sinFirma = new XElement(elemento);
                sinFirma.Element(dsig + "Signature").Remove();
                using (SHA1 sha1 = SHA1.Create())
                    if (Convert.ToBase64String(sha1.ComputeHash(Canonico(sinFirma))) != (string)referencia.Element(dsig + "DigestValue"))
                        return false;
                // Only the signature against the KeyInfo certificate is checked, and nothing tests
                // that certificate's dates or issuer, which the SAT does check.
                var certificado = new X509Certificate2(Convert.FromBase64String((string)firma.Descendants(dsig + "X509Certificate").Single()));
                return certificado.GetRSAPublicKey().VerifyData(Canonico(info), Convert.FromBase64String((string)firma.Element(dsig + "SignatureValue")),
                    HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
            catch (Exception)
            {
                return false;
            }
        }

        static byte[] Canonico(XElement elemento)
        {
            var documento = new XmlDocument();
            documento.LoadXml(elemento.ToString(SaveOptions.DisableFormatting));
            var transformacion = new XmlDsigExcC14NTransform();
            transformacion.LoadInput(documento);
            return ((MemoryStream)transformacion.GetOutput(typeof(Stream))).ToArray();
        }

        public static XElement Autentica()
        {
            // Any request gets a token here, while the SAT's Autentica first checks a security
            // header signed with the caller's certificate.
            return new XElement(autenticacion + "AutenticaResponse", new XElement(autenticacion + "AutenticaResult", EmitirToken()));
        }

        public static XElement Solicita(XDocument peticion, string autorizacion)
        {
            XElement solicitud = peticion.Descendants(sat + "solicitud").Single();
            var resultado = new XElement(sat + "SolicitaDescargaResult");
            if (!TokenValido(autorizacion))
                resultado.Add(new XAttribute("CodEstatus", "300"), new XAttribute("Mensaje", "Usuario No Válido"));
            else if (!FirmaValida(solicitud))
                resultado.Add(new XAttribute("CodEstatus", "302"), new XAttribute("Mensaje", "Sello Mal Formado"));
            else
            {
                DateTime inicial = (DateTime)solicitud.Attribute("FechaInicial"), final = (DateTime)solicitud.Attribute("FechaFinal");
                string emisor = (string)solicitud.Attribute("RfcEmisor"), receptor = (string)solicitud.Attribute("RfcReceptor");
                // TipoSolicitud and RfcSolicitante are ignored here, and every match is packaged
                // as full XML, while the SAT also serves metadata requests and refuses duplicate
                // requests.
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
            XElement elemento = peticion.Descendants(sat + "solicitud").Single();
            string id = (string)elemento.Attribute("IdSolicitud");
            var resultado = new XElement(sat + "VerificaSolicitudDescargaResult");
            if (!TokenValido(autorizacion) || !Solicitudes.TryGetValue(id, out Solicitud solicitud))
                resultado.Add(new XAttribute("CodEstatus", "300"), new XAttribute("Mensaje", "Usuario No Válido"));
            else if (!FirmaValida(elemento))
                resultado.Add(new XAttribute("CodEstatus", "302"), new XAttribute("Mensaje", "Sello Mal Formado"));
            else
            {
                // Here the state follows only the poll count, whatever time has passed: polls 1
                // and 2 report states 1 and 2, and the third and later polls report 3, or 5 when
                // nothing matched. At the SAT, progress depends on its processing.
                int consulta = ++solicitud.Consultas;
                bool terminada = consulta >= ConsultasHastaTerminar, vacia = solicitud.Cfdis.Count == 0;
                resultado.Add(new XAttribute("CodEstatus", "5000"), new XAttribute("EstadoSolicitud", terminada ? (vacia ? 5 : 3) : consulta),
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
