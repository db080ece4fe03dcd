using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Only what runs without a browser engine: the summary log of both portal classes.</summary>
    public class DescargaXMLTests
    {
        [Fact]
        public void EscribeArchSalAgregaUnaLineaPorLlamada()
        {
            string log = Path.Combine(Comun.CarpetaTemporal(), "descarga.log");
            new DescargaXML.DescargaXmlSatClase(new TextBox()).EscribeArchSal(log, "primera");
            new DescargaXmlSat(new TextBox()).EscribeArchSal(log, "segunda");
            Assert.Equal(new[] { "primera", "segunda" }, File.ReadAllLines(log));
        }
    }
}
