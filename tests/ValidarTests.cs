/*
 * Builds a folder of four CFDI files: one in a subfolder, one empty, and one with method XXX and
 * form 28.5. It runs the Validar form's processing handler to write an XLS report and checks that
 * report cell by cell. A second test checks the warning given when no folder has been chosen.
 */
using System.IO;
using System.Linq;
using Herramientas;
using Xunit;

namespace Tests
{
    public class ValidarTests
    {
        [Fact]
        public void ProcesarEscribeElReporteConUnaFilaPorArchivo()
        {
            Comun.Servidor();
            string carpeta = Comun.CarpetaTemporal();
            string datos = Path.Combine(ServidorSAT.Registro.Carpeta, "cfdi");
            File.Copy(Path.Combine(datos, "5FB2822E-396D-4725-8521-CDC4BDD20CCF.xml"), Path.Combine(carpeta, "vigente.xml"));
            Directory.CreateDirectory(Path.Combine(carpeta, "sub"));
            File.Copy(Path.Combine(datos, "A1B2C3D4-0000-4000-8000-000000000003.xml"), Path.Combine(carpeta, "sub", "nomina.xml"));
            Cfdi.Escribir(carpeta, "danado.xml", "");
            Cfdi.Escribir(carpeta, "metodo.xml", Cfdi.Xml("99999999-0000-4000-8000-000000000009", metodo: "XXX", forma: "28.5"));
            string reporte = Path.Combine(Comun.CarpetaTemporal(), "reporte.xls");

            using (var forma = new Validar())
            {
                forma.Show();
                Cfdi.Texto(forma, "txtCarpeta", carpeta);
                // Passes the report path along with a condition that holds once the report file
                // exists.
                Cfdi.Ejecutar(forma, "btnProcesar_Click", reporte, () => File.Exists(reporte));
            }

            var filas = Cfdi.LeerXls(reporte);
            Assert.Equal("Nombre", filas[0][0]);
            Assert.Equal("Status", filas[0][13]);
            // One header row plus one row per file, including sub/nomina.xml. This shows that the
            // folder is searched recursively and that the empty file still gets a row.
            Assert.Equal(5, filas.Count);
            // Rows are keyed by the file name taken from column 1, which holds a path; the header
            // row is skipped.
            var porRuta = filas.Values.Skip(1).ToDictionary(f => Path.GetFileName(f[1]));

            var vigente = porRuta["vigente.xml"];
            Assert.Equal("Sin errores", vigente[2]);
            Assert.Equal("Factura", vigente[4]);
            Assert.Equal("Valido", vigente[5]);
            Assert.Equal("Valido", vigente[6]);
            Assert.Equal("Valida", vigente[12]);
            Assert.Equal("Vigente", vigente[13]);

            Assert.Equal("Nomina", porRuta["nomina.xml"][4]);
            Assert.Equal("Vigente", porRuta["nomina.xml"][13]);

            Assert.NotEqual("Sin errores", porRuta["danado.xml"][2]);
            // A file that cannot be read gets an error text and an empty status.
            Assert.Equal("", porRuta["danado.xml"][13]);

            var metodo = porRuta["metodo.xml"];
            Assert.Equal("No es valido", metodo[5]);
            Assert.Equal("No es valido", metodo[6]);
            Assert.Equal("No Encontrado", metodo[13]);
        }

        [Fact]
        public void ProcesarSinCarpetaAvisa()
        {
            using (var forma = new Validar())
                Assert.Equal(new[] { "Debe seleccionar la carpeta primero" }, Cfdi.Ejecutar(forma, "btnProcesar_Click"));
        }
    }
}
