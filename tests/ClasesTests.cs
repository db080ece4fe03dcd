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
            string xml = Cfdi.Escribir(carpeta, "factura.xml", Cfdi.Xml("5FB2822E-396D-4725-8521-CDC4BDD20CCF", receptor: "BBB010101BBB", total: "232.00"));

            string pdf = new generarPDF().crearPDF(xml);

            Assert.Equal(Path.Combine(carpeta, "factura.pdf"), pdf);
            string texto = Cfdi.TextoPdf(pdf);
            Assert.Contains("AAA010101AAA", texto);
            Assert.Contains("BBB010101BBB", texto);
            Assert.Contains("232.00", texto);
            Assert.Contains("5FB2822E-396D-4725-8521-CDC4BDD20CCF", texto);
        }

        [Fact]
        public void CrearPDFDevuelveNullConUnArchivoDanado()
        {
            string xml = Cfdi.Escribir(Comun.CarpetaTemporal(), "danado.xml", "<cfdi:Comprobante");
            Assert.Null(new generarPDF().crearPDF(xml));
        }
    }
}
