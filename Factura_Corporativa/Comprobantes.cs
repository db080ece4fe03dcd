/*
 * Takes the path of a CFDI XML invoice, converts it to JSON and builds a Clases.General.Factura
 * from that JSON, filling in the digital stamp from the raw JSON when the typed object lacks it.
 * It then asks the SAT consultation web service for the invoice status and reads any related-CFDI
 * node straight from the XML. Finally it records the row through DataBase.conn and moves the file
 * into a folder chosen by the voucher type, or into Duplicadas on a name clash. The instance field
 * TipoDeComprobante is the state shared between procesaComprobante and the two path methods, so it
 * must be set before either runs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Factura_Corporativa
{
    public class Comprobantes
    {
        private string UUID = "";
        private string Version = "";
        private DateTime Fecha;
        private string Moneda = "";
        private string TipoCambio = "";
        private decimal SubTotal = 0;
        private decimal Total = 0;
        private string FormaPago = "";
        private string CondicionesDePago = "";
        /// <summary>
        /// Holds the single upper-case letter from tipoDeComprobante; moverA and moverComprobante
        /// read it to pick the destination folder, so it carries state between calls on the same
        /// instance.
        /// </summary>
        private string TipoDeComprobante = "";
        private string MetodoPago = "";
        private string LugarExpedicion = "";
        private string NoCertificado = "";
        private string Serie = "";
        private string Folio = "";
        private string Certificado = "";
        private string Sello = "";
        private string TipoRelacion = "";

        private DateTime FechaTimbrado;
        private string RfcProvCertif = "";
        private string SelloCfd = "";
        private string NoCertificadoSat = "";
        private string SelloSat = "";

        private string EmisorRfc = "";
        private string EmisorNombre = "";
        private string EmisorRegimenFiscal = "";

        private string ReceptorRfc = "";
        private string ReceptorNombre = "";
        private string ReceptorUsoCfdi = "";
        private string Status = "";
        private string Json = "";

        private string Archivo = "";

        /// <summary>
        /// Every folder below is rooted at the application base directory and ends in a backslash,
        /// so a bare file name can be appended directly.
        /// </summary>
        private static string raiz = AppDomain.CurrentDomain.BaseDirectory;
        private static string archivoConfiguracion = raiz + "Configuracion\\Configuracion.db";
        private static string descargas = raiz + "Descargas\\";
        private static string notasdecredito = raiz + "Notas de Credito\\";
        private static string nomina = raiz + "Nomina\\";
        private static string recepciondepago = raiz + "Recepcion de Pago\\";
        private static string traslado = raiz + "Traslado\\";

        private static string erroneos = raiz + "Erroneos\\";
        /// <summary>
        /// Receives files whose name already exists in their type folder; both moverA and
        /// moverComprobante fall back to it.
        /// </summary>
        private static string duplicadas = raiz + "Duplicadas\\";

        public string regresarJSON(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(System.IO.File.ReadAllText(xml));
                return JsonConvert.SerializeXmlNode(doc);
            }
            catch 
            {
                return "";
            }
        }

        public void procesaComprobante(string xml)
        {
            //1. Obtiene el JSON
            Json = regresarJSON(xml);
            //2. Obtenemos la Clase
            Clases.General.Factura comprobante = Clases.General.Factura.FromJson(Json);
            //Utilizamos solo la clase Factura 
            //3. Si no se obtuvo el timbre fiscal digital se lee del JSON; los datos faltantes se marcan como factura mal formada
            if (comprobante.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital == null)            
            {
                // The fallback reads the stamp from the JSON under the key TimbreFiscalDigital,
                // without a namespace prefix. FechaTimbrado and UUID are read with no null check,
                // while the four certificate and seal attributes are replaced with the text
                // Factura mal formada when absent, so the row is still stored and flagged.
                JObject product = JObject.Parse(Json);
                Clases.General.TfdTimbreFiscalDigital timbre = new Clases.General.TfdTimbreFiscalDigital();
                timbre.FechaTimbrado = Convert.ToDateTime(product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@FechaTimbrado"]);

                if (product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@NoCertificadoSAT"] != null)
                    timbre.NoCertificadoSat = product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@NoCertificadoSAT"].ToString();
                else
                    timbre.NoCertificadoSat = "Factura mal formada";

                if (product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@RfcProvCertif"] != null)
                    timbre.RfcProvCertif = product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@RfcProvCertif"].ToString();
                else
                    timbre.RfcProvCertif = "Factura mal formada";

                if (product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@SelloCFD"] != null)
                    timbre.SelloCfd = product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@SelloCFD"].ToString();
                else
                    timbre.SelloCfd = "Factura mal formada";

                if (product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@SelloSAT"] != null)
                    timbre.SelloSat = product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@SelloSAT"].ToString();
                else
                    timbre.SelloSat = "Factura mal formada";

                timbre.Uuid = product["cfdi:Comprobante"]["cfdi:Complemento"]["TimbreFiscalDigital"]["@UUID"].ToString();

                comprobante.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital = timbre;
            }
            //3. Insertamos el json en la clase 
            comprobante.json = Json;

            //4. Copiamos el dato para verificar el estado del comprobante
            string UUID = comprobante.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.Uuid;
            // Total is turned into text with the current culture's decimal format before being
            // sent to the status service.
            string Total = comprobante.CfdiComprobante.Total.ToString();
            string RfcEmisor = comprobante.CfdiComprobante.Emisor.Rfc;
            string RfcReceptor = comprobante.CfdiComprobante.Receptor.Rfc;
            // valido holds the Estado text from the service, or an empty string if the call
            // failed.
            comprobante.valido = validezComprobante(UUID, Total, RfcEmisor, RfcReceptor);

            //Verificamos los tipos de comprobantes
            TipoDeComprobante = tipoDeComprobante(comprobante.CfdiComprobante.TipoDeComprobante);

            //6. Verificacmos si tiene un comprobante relacionado
            comprobante.archivo = xml;
            // cfdiRelacionado reloads the XML from archivo, so archivo must still point at the
            // source file here. Afterwards archivo is overwritten with the destination computed by
            // moverA before the database insert, so the stored row names where the file will end
            // up, and the actual move happens only after the insert.
            comprobante = cfdiRelacionado(comprobante);

            //Asignamos la nueva ruta 
            comprobante.archivo = moverA(xml, Json);
            //7. Insertamos el dato en la base de datos
            insertaraDB(comprobante);
            //8. Movemos el archivo a la ruta predeterminada
            comprobante.archivo = moverComprobante(xml, Json);
        }

        /// <summary>
        /// Builds the query expression re, rr, tt and id from the emisor RFC, receptor RFC, total
        /// and UUID, and returns the acuse's Estado. Any exception, including network errors, is
        /// swallowed and yields an empty string, so a failed query and an empty status look the
        /// same to callers.
        /// </summary>
        private string validezComprobante(string UUID, string Total, string RfcEmisor, string RfcReceptor)
        {
            try
            {
                string status = "";
                using (Herramientas.mx.gob.sat.facturaelectronica.consultaqr.ConsultaCFDIService consulta = new Herramientas.mx.gob.sat.facturaelectronica.consultaqr.ConsultaCFDIService())
                {
                    Herramientas.mx.gob.sat.facturaelectronica.consultaqr.Acuse acuse = consulta.Consulta("?re=" + RfcEmisor + "&rr=" + RfcReceptor + "&tt=" + Total + "&id=" + UUID);
                    status = acuse.Estado;
                }
                return status;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Copies the comprobante, emisor, receptor and stamp values into this instance's fields.
        /// An exception part-way, such as a missing Emisor or stamp, leaves the remaining fields at
        /// their earlier values. The status query at the end runs regardless, using whatever UUID,
        /// EmisorRfc and ReceptorRfc hold at that point.
        /// </summary>
        private void llenarInformacionGeneral(Clases.General.Factura factura, string xml)
        {
            try
            {
                Version = factura.CfdiComprobante.Version;
                Fecha = factura.CfdiComprobante.Fecha;
                Moneda = factura.CfdiComprobante.Moneda;
                TipoCambio = factura.CfdiComprobante.TipoCambio;
                SubTotal = factura.CfdiComprobante.SubTotal;
                Total = factura.CfdiComprobante.Total;
                FormaPago = factura.CfdiComprobante.FormaPago;
                CondicionesDePago = factura.CfdiComprobante.CondicionesDePago;
                TipoDeComprobante = tipoDeComprobante(factura.CfdiComprobante.TipoDeComprobante);
                MetodoPago = factura.CfdiComprobante.MetodoPago;
                LugarExpedicion = factura.CfdiComprobante.LugarExpedicion;
                NoCertificado = factura.CfdiComprobante.NoCertificado;
                Serie = factura.CfdiComprobante.Serie;
                Folio = factura.CfdiComprobante.Folio;
                Certificado = factura.CfdiComprobante.Certificado;
                Sello = factura.CfdiComprobante.Sello;

                EmisorRfc = factura.CfdiComprobante.Emisor.Rfc;
                EmisorNombre = factura.CfdiComprobante.Emisor.Nombre;
                EmisorRegimenFiscal = factura.CfdiComprobante.Emisor.RegimenFiscal;

                ReceptorRfc = factura.CfdiComprobante.Receptor.Rfc;
                ReceptorNombre = factura.CfdiComprobante.Receptor.Nombre;
                ReceptorUsoCfdi = factura.CfdiComprobante.Receptor.ReceptorUsoCfdi;

                FechaTimbrado = factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.FechaTimbrado;
                RfcProvCertif = factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.RfcProvCertif;
                SelloCfd = factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.SelloCfd;
                NoCertificadoSat = factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.NoCertificadoSat;
                SelloSat = factura.CfdiComprobante.CfdiComplemento.TfdTimbreFiscalDigital.SelloSat;
                Archivo = xml;
            }
            catch
            {
            }
            Status = validezComprobante(UUID, Total.ToString(), EmisorRfc, ReceptorRfc);
        }

        private void insertaraDB(string xml, string json)
        {
            DataBase.conn conexion = new DataBase.conn();
        }

        /// <summary>
        /// Opens a new DataBase.conn for each call and hands the whole Factura to insertarDato.
        /// </summary>
        private void insertaraDB(Clases.General.Factura factura)
        {
            DataBase.conn conexion = new DataBase.conn();
            conexion.insertarDato(factura);
        }

        private string moverComprobante(string xml, string json)
        {
            string ruta = "";
            switch (TipoDeComprobante.ToLower())
            {
                case "i":
                    ruta = descargas;
                    break;
                case "p":
                    ruta = recepciondepago;
                    break;
                case "n":
                    ruta = nomina;
                    break;
                case "e":
                    ruta = notasdecredito;
                    break;
                case "t":
                    ruta = traslado;
                    break;
            }
            // Takes the last backslash-separated segment as the file name, so C:\In\a.xml gives
            // a.xml; a path without backslashes is kept whole.
            string name = xml.Split("\\".ToCharArray())[xml.Split("\\".ToCharArray()).Count() - 1];
            if (ruta != "")
                System.IO.Directory.CreateDirectory(ruta);
            // When a file with the same name already exists in the destination, the incoming file
            // is moved to the duplicates folder instead, where moverA pointed its database row.
            if (!System.IO.File.Exists(ruta + name))
                System.IO.File.Move(xml, ruta + name);
            else
            {
                System.IO.Directory.CreateDirectory(duplicadas);
                System.IO.File.Move(xml, duplicadas + name);
                // Returning the duplicates path keeps the result consistent with moverA's choice
                // when nothing changed on disk between the two calls.
                return duplicadas + name;
            }
            return ruta + name;
        }

        /// <summary>
        /// Computes the destination without touching the disk apart from an existence check, using
        /// the same type mapping and name extraction as moverComprobante. Because it runs before
        /// the move, File.Exists sees only files already in the folder; if one has the same name,
        /// the path points into Duplicadas instead.
        /// </summary>
        private string moverA(string xml, string json)
        {
            string ruta = "";
            switch (TipoDeComprobante.ToLower())
            {
                case "i":
                    ruta = descargas;
                    break;
                case "p":
                    ruta = recepciondepago;
                    break;
                case "n":
                    ruta = nomina;
                    break;
                case "e":
                    ruta = notasdecredito;
                    break;
                case "t":
                    ruta = traslado;
                    break;
            }
            string name = xml.Split("\\".ToCharArray())[xml.Split("\\".ToCharArray()).Count() - 1];
            if (System.IO.File.Exists(ruta + name))
                ruta = duplicadas;
            return ruta + name;
        }

        private string tipoDeComprobante(string tipodecomprobante)
        {
            return tipodecomprobante[0].ToString().ToUpper();
        }

        /// <summary>
        /// Reloads the XML from factura.archivo and looks up cfdi:CfdiRelacionados by its prefixed
        /// tag name. Only the first such node is read: its first attribute becomes tipoRelacion and
        /// the first attribute of its first child becomes relacionUUID, so the attribute order in
        /// the file decides which values land there. With no node, the factura is returned
        /// unchanged.
        /// </summary>
        private Clases.General.Factura cfdiRelacionado(Clases.General.Factura factura)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(factura.archivo);
            XmlNodeList nodeList = doc.GetElementsByTagName("cfdi:CfdiRelacionados");

            if (nodeList.Count > 0)
            {
                factura.tipoRelacion = nodeList[0].Attributes[0].Value;
                factura.relacionUUID = nodeList[0].ChildNodes[0].Attributes[0].Value;
            }
            return factura;
        }
    }
}
