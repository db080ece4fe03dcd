/*
 * Checks that processing a folder writes a PDF beside each CFDI XML, subfolders included. Sample
 * invoices go into temporary folders, then the form's btnProcesar_Click runs through the Cfdi
 * helpers, which set text boxes, fetch controls and invoke handlers by name. The resulting PDFs
 * are read back as text or as an image count. The cases cover a payment complement, escaped
 * markup, a subfolder named like an XML file, a PDF that already exists, a concept that fails on
 * its own, the logo option and the missing-folder warning.
 */
using System.IO;
using Herramientas;
using Xunit;

namespace Tests
{
    public class GenerarPDFTests
    {
        [Fact]
        public void ProcesarEscribeUnPdfPorXmlEnCarpetaYSubcarpetas()
        {
            string carpeta = Comun.CarpetaTemporal();
            string uuid = "5FB2822E-396D-4725-8521-CDC4BDD20CCF";
            // The payment complement has one related document, whose IdDocumento must appear in
            // the PDF text.
            string pago = "<pago10:Pagos Version=\"1.0\"><pago10:Pago FechaPago=\"2023-04-09T12:00:00\" FormaDePagoP=\"03\" MonedaP=\"MXN\" Monto=\"116.00\">" +
                "<pago10:DoctoRelacionado IdDocumento=\"DOC-RELACIONADO-1\" Serie=\"A\" Folio=\"7\" MonedaDR=\"MXN\" MetodoDePagoDR=\"PPD\" NumParcialidad=\"1\" ImpSaldoAnt=\"116.00\" ImpPagado=\"116.00\" ImpSaldoInsoluto=\"0.00\" /></pago10:Pago></pago10:Pagos>";
            string xml = Cfdi.Escribir(carpeta, "factura.xml", Cfdi.Xml(uuid, total: "116.00", complemento: pago));
            // A subfolder whose name ends in ".xml"; a name with an ampersand and a description
            // with markup characters.
            string concepto = "<cfdi:Concepto ClaveProdServ=\"01010101\" Cantidad=\"1\" ClaveUnidad=\"H87\" Descripcion=\"Tornillo &lt;b&gt;3/4&lt;/b&gt;\" ValorUnitario=\"100.00\" Importe=\"100.00\" />";
            // The emitter name is swapped for one with an escaped ampersand; the PDF must show it
            // decoded, and the escaped description must come out as the literal text "<b>3/4</b>".
            string sub = Cfdi.Escribir(Path.Combine(carpeta, "respaldo.xml"), "otra.xml", Cfdi.Xml("11111111-2222-3333-4444-555555555555", emisor: "BBB010101BBB", conceptos: concepto)
                .Replace("EMISOR DE PRUEBA", "PEREZ &amp; ASOCIADOS"));
            string existente = Cfdi.Escribir(Path.Combine(carpeta, "respaldo.xml"), "vieja.xml", Cfdi.Xml("66666666-2222-3333-4444-555555555555"));
            // This PDF must still read "previo" after the run, so an XML whose PDF already exists
            // is left as it is.
            File.WriteAllText(Path.ChangeExtension(existente, ".pdf"), "previo");
            // This concept has no ClaveUnidad and no Descripcion; its error is the only one
            // reported, and no PDF is written for it.
            Cfdi.Escribir(carpeta, "sindescripcion.xml", Cfdi.Xml("77777777-2222-3333-4444-555555555555", conceptos: "<cfdi:Concepto ClaveProdServ=\"01010101\" Cantidad=\"1\" ValorUnitario=\"1\" Importe=\"1\" />"));

            using (var forma = new GenerarPDF())
            {
                Cfdi.Texto(forma, "txtPath", carpeta);
                var mensajes = Cfdi.Ejecutar(forma, "btnProcesar_Click");
                // Exactly two messages come back: the single failure, then "Proceso terminado";
                // files that succeed report nothing.
                Assert.Equal(2, mensajes.Count);
                Assert.StartsWith("Hubo un error al intentar generar el PDF de " + Path.Combine(carpeta, "sindescripcion.xml") + ". Error: ", mensajes[0]);
                Assert.Equal("Proceso terminado", mensajes[1]);
            }

            string texto = Cfdi.TextoPdf(Path.ChangeExtension(xml, ".pdf"));
            Assert.Contains("AAA010101AAA", texto);
            Assert.Contains("XAXX010101000", texto);
            Assert.Contains("116.00", texto);
            Assert.Contains(uuid, texto);
            Assert.Contains("Producto", texto);
            Assert.Contains("DOC-RELACIONADO-1", texto);
            string textoSub = Cfdi.TextoPdf(Path.ChangeExtension(sub, ".pdf"));
            Assert.Contains("BBB010101BBB", textoSub);
            Assert.Contains("PEREZ & ASOCIADOS", textoSub);
            Assert.Contains("<b>3/4</b>", textoSub);
            Assert.Equal("previo", File.ReadAllText(Path.ChangeExtension(existente, ".pdf")));
            Assert.False(File.Exists(Path.Combine(carpeta, "sindescripcion.pdf")));
        }

        /// <summary>
        /// Builds a one-invoice folder and processes it with the logo box checked only when a path
        /// is given, returning how many images the resulting PDF holds.
        /// </summary>
        static int ImagenesConLogo(string logo)
        {
            string carpeta = Comun.CarpetaTemporal();
            string xml = Cfdi.Escribir(carpeta, "factura.xml", Cfdi.Xml("5FB2822E-396D-4725-8521-CDC4BDD20CCF"));
            using (var forma = new GenerarPDF())
            {
                Cfdi.Campo<System.Windows.Forms.CheckBox>(forma, "chkLogo").Checked = logo != "";
                Cfdi.Texto(forma, "txtPath", carpeta);
                Cfdi.Texto(forma, "txtLogotipo", logo);
                Cfdi.Ejecutar(forma, "btnProcesar_Click");
            }
            return Cfdi.ImagenesPdf(Path.ChangeExtension(xml, ".pdf"));
        }

        [Fact]
        public void ConLogotipoElPdfLlevaLaImagen()
        {
            string logo = Path.Combine(Comun.CarpetaTemporal(), "logo.png");
            using (var imagen = new System.Drawing.Bitmap(40, 20))
                imagen.Save(logo, System.Drawing.Imaging.ImageFormat.Png);
            // A blank 40x20 PNG is enough: the run with the logo must yield more images than the
            // run without one.
            Assert.True(ImagenesConLogo(logo) > ImagenesConLogo(""));
        }

        [Fact]
        public void ProcesarSinCarpetaAvisa()
        {
            // With txtPath never set, the handler only warns.
            using (var forma = new GenerarPDF())
                Assert.Equal(new[] { "Debe de seleccionar la ruta primero" }, Cfdi.Ejecutar(forma, "btnProcesar_Click"));
        }
    }
}
