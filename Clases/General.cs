/*
 * Defines nested classes that Json.NET fills from a CFDI invoice already turned into JSON. Element
 * keys keep their namespace prefix, such as "cfdi:Emisor", and attribute keys carry an "@" prefix,
 * which is the shape Json.NET produces when it converts XML to JSON. Factura.FromJson is the entry
 * point: it builds the Comprobante tree down to the digital stamp in one call, and the other
 * Factura properties sit beside that tree.
 */
using System;

using System.Data.SqlClient;

using System.Net.Mail;

using System.Xml.Serialization;

using Newtonsoft.Json;

namespace Clases
{
     /// <summary>
     /// Serves only as a container, so the nested classes are used as General.Factura,
     /// General.Comprobante and so on.
     /// </summary>
     public class General
    {

        /// <summary>
        /// Root object of the JSON. The cfdi:Comprobante key holds the invoice, and the other
        /// properties have no JsonProperty attribute, so they bind by their own names.
        /// </summary>
        public class Factura
        {
            [JsonProperty("cfdi:Comprobante")]
            public Comprobante CfdiComprobante { get; set; }

            /// <summary>
            /// FromJson sets these five string properties only if the JSON has keys with these
            /// names.
            /// </summary>
            public string archivo { get; set; }
            public string json { get; set; }
            public string valido { get; set; }
            public string tipoRelacion { get; set; }
            public string relacionUUID { get; set; }            

            /// <summary>
            /// Deserializes the whole object graph in one call. Keys that match no property are
            /// ignored, and a property whose key is absent keeps its default, which is null for
            /// objects and strings.
            /// </summary>
            public static Factura FromJson(string json) => JsonConvert.DeserializeObject<Factura>(json);
        }

        /// <summary>
        /// Mirrors the attributes and child elements of the comprobante node. Header values stay
        /// strings, except the date and the two amounts, which Json.NET converts from their text.
        /// </summary>
        public class Comprobante
        {
            [JsonProperty("@TipoCambio")]
            public string TipoCambio { get; set; }

            [JsonProperty("@Serie")]
            public string Serie { get; set; }

            [JsonProperty("@Folio")]
            public string Folio { get; set; }

            [JsonProperty("@Certificado")]
            public string Certificado { get; set; }

            [JsonProperty("@Sello")]
            public string Sello { get; set; }

            [JsonProperty("@NoCertificado")]
            public string NoCertificado { get; set; }

            [JsonProperty("@LugarExpedicion")]
            public string LugarExpedicion { get; set; }

            [JsonProperty("@MetodoPago")]
            public string MetodoPago { get; set; }

            [JsonProperty("@CondicionesDePago")]
            public string CondicionesDePago { get; set; }

            [JsonProperty("@FormaPago")]
            public string FormaPago { get; set; }

            [JsonProperty("@Moneda")]
            public string Moneda { get; set; }


            [JsonProperty("@Version")]
            public string Version { get; set; }

            /// <summary>
            /// Fecha is parsed into a DateTime, so text that cannot be read as a date makes
            /// FromJson throw. A missing attribute leaves DateTime.MinValue.
            /// </summary>
            [JsonProperty("@Fecha")]
            public DateTime Fecha { get; set; }

            /// <summary>
            /// Decimal amounts accept attribute text such as "1160.00", and an absent attribute
            /// leaves 0.
            /// </summary>
            [JsonProperty("@SubTotal")]
            public decimal SubTotal { get; set; }

            [JsonProperty("@Total")]
            public decimal Total { get; set; }

            [JsonProperty("@TipoDeComprobante")]
            public string TipoDeComprobante { get; set; }

            /// <summary>
            /// Child elements are keyed by their prefixed element name, unlike the "@" attribute
            /// keys above.
            /// </summary>
            [JsonProperty("cfdi:Emisor")]
            public Emisor Emisor { get; set; }

            [JsonProperty("cfdi:Receptor")]
            public Receptor Receptor { get; set; }

            [JsonProperty("cfdi:Impuestos")]
            public Impuestos Impuestos { get; set; }

            /// <summary>
            /// Only the digital stamp is mapped, and any other child of cfdi:Complemento is
            /// ignored.
            /// </summary>
            [JsonProperty("cfdi:Complemento")]
            public CfdiComplemento CfdiComplemento { get; set; }
        }

        public class Emisor
        {
            [JsonProperty("@Rfc")]
            public string Rfc { get; set; }

            [JsonProperty("@Nombre")]
            public string Nombre { get; set; }

            [JsonProperty("@RegimenFiscal")]
            public string RegimenFiscal { get; set; }
        }

        public class Receptor
        {
            [JsonProperty("@Rfc")]
            public string Rfc { get; set; }

            [JsonProperty("@Nombre")]
            public string Nombre { get; set; }

            [JsonProperty("@UsoCFDI")]
            public string ReceptorUsoCfdi { get; set; }
        }

        /// <summary>
        /// Only the two document-level totals are mapped, as decimals that stay 0 when absent.
        /// </summary>
        public class Impuestos
        {
            [JsonProperty("@TotalImpuestosRetenidos")]
            public decimal TotalImpuestosRetenidos { get; set; }

            [JsonProperty("@TotalImpuestosTrasladados")]
            public decimal TotalImpuestosTrasladados { get; set; }
        }

        public class CfdiComplemento
        {
            [JsonProperty("tfd:TimbreFiscalDigital")]
            public TfdTimbreFiscalDigital TfdTimbreFiscalDigital { get; set; }
        }

        /// <summary>
        /// Stamp data from tfd:TimbreFiscalDigital. FechaTimbrado is converted to DateTime in the
        /// same way as the invoice date.
        /// </summary>
        public class TfdTimbreFiscalDigital
        {
            [JsonProperty("@UUID")]
            public string Uuid { get; set; }

            [JsonProperty("@FechaTimbrado")]
            public DateTime FechaTimbrado { get; set; }

            [JsonProperty("@RfcProvCertif")]
            public string RfcProvCertif { get; set; }

            [JsonProperty("@SelloCfd")]
            public string SelloCfd { get; set; }

            [JsonProperty("@NoCertificadoSat")]
            public string NoCertificadoSat { get; set; }

            [JsonProperty("@SelloSat")]
            public string SelloSat { get; set; }
        }
    }
}
