using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Temporary folder per test and the JSON of a stamped invoice as the project reads it.
    /// </summary>
    static class Comun
    {
        public static string CarpetaTemporal()
        {
            string ruta = Path.Combine(Path.GetTempPath(), "cfdi_pruebas_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ruta);
            return ruta;
        }

        /// <summary>Points DataBase.conn at a new SQLite file and returns a conn over it.</summary>
        public static DataBase.conn BaseNueva()
        {
            DataBase.conn.archivoConfiguracion = Path.Combine(CarpetaTemporal(), "Configuracion.db");
            return new DataBase.conn();
        }

        public static string JsonFactura(string uuid, string tipo, string fecha, string total, string emisor = "AAA010101AAA", string receptor = "XAXX010101000")
        {
            return "{\"cfdi:Comprobante\":{\"@Version\":\"3.3\",\"@Fecha\":\"" + fecha + "T10:00:00\",\"@Moneda\":\"MXN\",\"@SubTotal\":\"" + total +
                "\",\"@Total\":\"" + total + "\",\"@TipoDeComprobante\":\"" + tipo + "\",\"@MetodoPago\":\"PUE\",\"@FormaPago\":\"01\",\"@LugarExpedicion\":\"64000\"," +
                "\"cfdi:Emisor\":{\"@Rfc\":\"" + emisor + "\",\"@Nombre\":\"EMISOR SA\",\"@RegimenFiscal\":\"601\"}," +
                "\"cfdi:Receptor\":{\"@Rfc\":\"" + receptor + "\",\"@Nombre\":\"RECEPTOR\",\"@UsoCFDI\":\"G03\"}," +
                "\"cfdi:Complemento\":{\"tfd:TimbreFiscalDigital\":{\"@UUID\":\"" + uuid + "\",\"@FechaTimbrado\":\"" + fecha + "T10:05:00\",\"@RfcProvCertif\":\"PAC010101AAA\",\"@SelloCFD\":\"abc\",\"@NoCertificadoSAT\":\"00001000000400000000\",\"@SelloSAT\":\"def\"}}}}";
        }
    }
}
