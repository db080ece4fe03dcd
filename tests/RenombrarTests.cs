/*
 * Copies CFDI XML files from a source tree into a flat destination folder under new names through
 * the Renombrar form, and checks each naming option set by its two check boxes. The helper makes
 * new folders, fills the form's text boxes and check boxes by control name, runs the button
 * handler, and returns the sorted names found in the destination.
 */
using System.IO;
using System.Linq;
using Herramientas;
using Xunit;

namespace Tests
{
    public class RenombrarTests
    {
        /// <summary>
        /// The source holds a.xml with a PDF of the same base name, and b.xml one level down in
        /// sub. The expected results therefore show that the PDF is renamed along with its XML and
        /// that nested files are found.
        /// </summary>
        static string[] Renombrar(bool formato, bool formato2)
        {
            string origen = Comun.CarpetaTemporal(), destino = Comun.CarpetaTemporal();
            string xml = Cfdi.Escribir(origen, "a.xml", Cfdi.Xml("UUID-A", emisor: "AAA010101AAA", fecha: "2023-04-09T10:00:00"));
            File.WriteAllText(Path.ChangeExtension(xml, ".pdf"), "pdf");
            Cfdi.Escribir(Path.Combine(origen, "sub"), "b.xml", Cfdi.Xml("UUID-B", emisor: "BBB010101BBB"));
            using (var forma = new Renombrar())
            {
                Cfdi.Texto(forma, "txtUbicadas", origen);
                Cfdi.Texto(forma, "txtGuardar", destino);
                Cfdi.Campo<System.Windows.Forms.CheckBox>(forma, "chkFormato").Checked = formato;
                Cfdi.Campo<System.Windows.Forms.CheckBox>(forma, "chkFormato2").Checked = formato2;
                Assert.Equal(new[] { "Proceso terminado satisfactoriamente" }, Cfdi.Ejecutar(forma, "btnRenombrar_Click"));
            }
            // Lists only the top level of the destination, sorted so that the comparison does not
            // depend on the order the file system returns.
            return Directory.GetFiles(destino).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void CopiaConCadaFormatoDeNombre()
        {
            Assert.Equal(new[] { "AAA010101AAA_UUID-A.pdf", "AAA010101AAA_UUID-A.xml", "BBB010101BBB_UUID-B.xml" }, Renombrar(false, false));
            Assert.Equal(new[] { "AAA010101AAA  F  15  09-04-23.pdf", "AAA010101AAA  F  15  09-04-23.xml", "BBB010101BBB  F  15  09-04-23.xml" }, Renombrar(true, false));
            Assert.Equal(new[] { "AAA010101AAA_15_UUID-A.pdf", "AAA010101AAA_15_UUID-A.xml", "BBB010101BBB_15_UUID-B.xml" }, Renombrar(false, true));
            // Ticking the second box clears the first: the format chosen last is the one used.
            Assert.Equal(new[] { "AAA010101AAA_15_UUID-A.pdf", "AAA010101AAA_15_UUID-A.xml", "BBB010101BBB_15_UUID-B.xml" }, Renombrar(true, true));
        }

        [Fact]
        public void SinCarpetasAvisa()
        {
            using (var forma = new Renombrar())
            {
                // Only the source box is filled and the destination is left empty, which is enough
                // to get the warning.
                Cfdi.Texto(forma, "txtUbicadas", Comun.CarpetaTemporal());
                Assert.Equal(new[] { "Favor de llenar todos los campos" }, Cfdi.Ejecutar(forma, "btnRenombrar_Click"));
            }
        }
    }
}
