// Stand-in server (see Program.cs): the stamping provider (PAC), TimbrarXML.TimbrarCFDI.
// A sealed CFDI 3.3 whose issuer is the RFC sent gets its TimbreFiscalDigital 1.1, signed with
// this server's own key, and is recorded; anything else gets an "ERROR ..." text.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ServidorSAT
{
    public static class Pac
    {
        static readonly XNamespace tempuri = "http://tempuri.org/";
        static readonly RSA llave = RSA.Create();
        public const string NoCertificadoSAT = "00001000000504465028";
        public const string RfcProvCertif = "SPR190613I52";

        public static XElement Responder(XDocument peticion)
        {
            XElement[] parametros = peticion.Descendants(tempuri + "TimbrarCFDI").Single().Elements().ToArray();
            string resultado = Timbrar((string)parametros[0], (string)parametros[1]);
            return new XElement(tempuri + "TimbrarCFDIResponse", new XElement(tempuri + "TimbrarCFDIResult", resultado));
        }

        static string Timbrar(string xml, string rfc)
        {
            XmlDocument documento = new XmlDocument();
            try
            {
                documento.LoadXml(xml);
            }
            catch (XmlException ex)
            {
                return "ERROR 301: XML mal formado. " + ex.Message;
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(documento.NameTable);
            ns.AddNamespace("cfdi", "http://www.sat.gob.mx/cfd/3");
            XmlElement comprobante = documento.DocumentElement;
            if (comprobante.LocalName != "Comprobante" || comprobante.NamespaceURI != "http://www.sat.gob.mx/cfd/3" || comprobante.GetAttribute("Version") != "3.3")
                return "ERROR 301: El documento no es un CFDI version 3.3.";
            // Only the presence of these seal attributes is checked, while a real PAC also
            // verifies the seal against the certificate and checks the CFDI against the schema.
            if (comprobante.GetAttribute("Sello") == "" || comprobante.GetAttribute("Certificado") == "" || comprobante.GetAttribute("NoCertificado") == "")
                return "ERROR 302: El CFDI no esta sellado.";
            XmlElement emisor = (XmlElement)comprobante.SelectSingleNode("cfdi:Emisor", ns);
            if (emisor == null || emisor.GetAttribute("Rfc") != rfc)
                return "ERROR 303: El RFC del emisor no corresponde al RFC enviado.";

            string uuid = Guid.NewGuid().ToString().ToUpper();
            string fecha = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            string sello = comprobante.GetAttribute("Sello");
            string cadena = "||1.1|" + uuid + "|" + fecha + "|" + RfcProvCertif + "|" + sello + "|" + NoCertificadoSAT + "||";
            // The key is created again at each start, so SelloSAT matches no published SAT
            // certificate, including the one that NoCertificadoSAT names.
            string selloSAT = Convert.ToBase64String(llave.SignData(Encoding.UTF8.GetBytes(cadena), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            const string tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";
            XmlElement timbre = documento.CreateElement("tfd", "TimbreFiscalDigital", tfd);
            timbre.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            timbre.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", tfd + " http://www.sat.gob.mx/sitio_internet/cfd/TimbreFiscalDigital/TimbreFiscalDigitalv11.xsd");
            timbre.SetAttribute("Version", "1.1");
            timbre.SetAttribute("UUID", uuid);
            timbre.SetAttribute("FechaTimbrado", fecha);
            timbre.SetAttribute("RfcProvCertif", RfcProvCertif);
            timbre.SetAttribute("SelloCFD", sello);
            timbre.SetAttribute("NoCertificadoSAT", NoCertificadoSAT);
            timbre.SetAttribute("SelloSAT", selloSAT);
            XmlNode complemento = comprobante.SelectSingleNode("cfdi:Complemento", ns);
            if (complemento == null)
                complemento = comprobante.AppendChild(documento.CreateElement("cfdi", "Complemento", "http://www.sat.gob.mx/cfd/3"));
            complemento.AppendChild(timbre);

            Registro.Agregar(uuid, documento.OuterXml);
            return documento.OuterXml;
        }
    }
}
