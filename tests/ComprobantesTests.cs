using System;
using System.Data;
using System.IO;
using System.Linq;
using Factura_Corporativa;
using Xunit;

namespace Tests
{
    public class ComprobantesTests
    {
        // The class splits the path on backslashes to find the file name, as on Windows, and
        // appends its folders to the program's base directory.
        static string RutaWindows(string carpeta, string nombre) => carpeta + "\\" + nombre;
        /// <summary>
        /// Destination paths are built the same way: the base directory plus the folder name, with
        /// a backslash before the file name.
        /// </summary>
        static string Destino(string carpeta, string nombre) => AppDomain.CurrentDomain.BaseDirectory + carpeta + "\\" + nombre;

        [Fact]
        public void ProcesaComprobanteGuardaEnLaBaseYMueveElArchivo()
        {
            Comun.Servidor();
            DataBase.conn db = Comun.BaseNueva();
            string uuid = Guid.NewGuid().ToString().ToUpper();
            // A CfdiRelacionados block inserted before Emisor feeds the TipoRelacion and
            // RelacionUUID columns.
            string xml = Cfdi.Xml(uuid, total: "1160.00").Replace("<cfdi:Emisor", "<cfdi:CfdiRelacionados TipoRelacion=\"04\"><cfdi:CfdiRelacionado UUID=\"RELACIONADO-1\" /></cfdi:CfdiRelacionados><cfdi:Emisor");
            ServidorSAT.Registro.Agregar(uuid, xml);
            string carpeta = Comun.CarpetaTemporal();
            Cfdi.Escribir(carpeta, uuid + ".xml", xml);

            new Comprobantes().procesaComprobante(RutaWindows(carpeta, uuid + ".xml"));

            // The database is new for this test, so exactly one invoice row must exist; Single
            // throws otherwise.
            DataRow fila = db.getFacturas().Rows.Cast<DataRow>().Single();
            Assert.Equal(uuid, fila["UUID"]);
            Assert.Equal("Vigente", fila["Status"]);
            Assert.Equal("I", fila["TipoDeComprobante"]);
            Assert.Equal("04", fila["TipoRelacion"]);
            Assert.Equal("RELACIONADO-1", fila["RelacionUUID"]);
            Assert.Equal("G03", fila["ReceptorUsoCfdi"]);
            Assert.Equal("AAA010101AAA", fila["EmisorRfc"]);
            Assert.False(File.Exists(Path.Combine(carpeta, uuid + ".xml")));
            Assert.True(File.Exists(Destino("Descargas", uuid + ".xml")));

            // A payment receipt goes to "Recepcion de Pago"; another one under a file name already
            // there is kept in "Duplicadas", where its row points.
            string nombre = "pago" + Guid.NewGuid().ToString("N") + ".xml";
            // Two receipts under one file name, each in its own source folder, so the second finds
            // the name already taken in Recepcion de Pago.
            string[] pagos = { Guid.NewGuid().ToString().ToUpper(), Guid.NewGuid().ToString().ToUpper() };
            foreach (string pago in pagos)
            {
                string origen = Comun.CarpetaTemporal();
                Cfdi.Escribir(origen, nombre, Cfdi.Xml(pago, tipo: "P"));
                new Comprobantes().procesaComprobante(RutaWindows(origen, nombre));
            }
            Assert.Contains(pagos[0], File.ReadAllText(Destino("Recepcion de Pago", nombre)));
            Assert.Contains(pagos[1], File.ReadAllText(Destino("Duplicadas", nombre)));
            // DataTable.Select filter syntax, with the UUID quoted as text.
            Assert.Equal(Destino("Duplicadas", nombre), db.getRecepcionDePagos().Select("UUID = '" + pagos[1] + "'").Single()["Archivo"]);
        }

        [Fact]
        public void UnComprobanteQueElSatNoConoceQuedaNoEncontrado()
        {
            Comun.Servidor();
            DataBase.conn db = Comun.BaseNueva();
            string uuid = Guid.NewGuid().ToString().ToUpper();
            string carpeta = Comun.CarpetaTemporal();
            Cfdi.Escribir(carpeta, uuid + ".xml", Cfdi.Xml(uuid, tipo: "N"));

            new Comprobantes().procesaComprobante(RutaWindows(carpeta, uuid + ".xml"));

            Assert.Equal("No Encontrado", db.getNomina().Rows.Cast<DataRow>().Single()["Status"]);
            Assert.True(File.Exists(Destino("Nomina", uuid + ".xml")));
        }
    }
}
