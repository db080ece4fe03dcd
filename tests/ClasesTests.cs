/*
 * Checks generarPDF.crearPDF. For a readable CFDI it writes the PDF beside the XML under the same
 * name with .pdf and returns that path, leaving the XML as it was. For a damaged file it returns
 * null.
 */
using System.IO;
using Clases;
using Xunit;

namespace Tests
{
    public class ClasesTests
    {
        [Fact]
        public void CrearPDFEscribeElPdfJuntoAlXml()
        {
            string carpeta = Comun.CarpetaTemporal();
            // A name with an ampersand, a description with markup characters and an extension in
            // mixed case.
            string concepto = "<cfdi:Concepto ClaveProdServ=\"01010101\" Cantidad=\"1\" ClaveUnidad=\"H87\" Descripcion=\"Tornillo &lt;b&gt;3/4&lt;/b&gt;\" ValorUnitario=\"100.00\" Importe=\"100.00\" />";
            // The escaped &amp; in the issuer name and the escaped tags in the description must
            // appear decoded in the PDF text.
            string xml = Cfdi.Escribir(carpeta, "factura.Xml", Cfdi.Xml("5FB2822E-396D-4725-8521-CDC4BDD20CCF", receptor: "BBB010101BBB", total: "232.00", conceptos: concepto)
                .Replace("EMISOR DE PRUEBA", "PEREZ &amp; ASOCIADOS"));

            string pdf = new generarPDF().crearPDF(xml);

            // The .Xml extension in mixed case is still replaced by .pdf.
            Assert.Equal(Path.Combine(carpeta, "factura.pdf"), pdf);
            Assert.StartsWith("<?xml", File.ReadAllText(xml));
            string texto = Cfdi.TextoPdf(pdf);
            Assert.Contains("PEREZ & ASOCIADOS", texto);
            Assert.Contains("<b>3/4</b>", texto);
            Assert.Contains("AAA010101AAA", texto);
            Assert.Contains("BBB010101BBB", texto);
            Assert.Contains("232.00", texto);
            Assert.Contains("5FB2822E-396D-4725-8521-CDC4BDD20CCF", texto);
        }

        [Fact]
        public void CrearPDFDevuelveNullConUnArchivoDanado()
        {
            // Truncated XML: a start tag that is never closed.
            string xml = Cfdi.Escribir(Comun.CarpetaTemporal(), "danado.xml", "<cfdi:Comprobante");
            Assert.Null(new generarPDF().crearPDF(xml));
        }
    }
}
