// Stand-in server (see Program.cs): the SAT CFDI status query (ConsultaCFDIService.Consulta).
// "Vigente" when the UUID is recorded with the same RFCs and total, else the SAT's not-found answer.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ServidorSAT
{
    public static class ConsultaQR
    {
        static readonly XNamespace tempuri = "http://tempuri.org/";
        static readonly XNamespace acuse = "http://schemas.datacontract.org/2004/07/Sat.Cfdi.Negocio.ConsultaCfdi.Servicio";

        public static XElement Responder(XDocument peticion)
        {
            string expresion = (string)peticion.Descendants(tempuri + "expresionImpresa").FirstOrDefault() ?? "";
            var valores = expresion.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            string Valor(string clave) => valores.TryGetValue(clave, out string v) ? v : "";

            Cfdi cfdi = Registro.Buscar(Valor("id"));
            bool encontrado = cfdi != null && cfdi.Emisor == Valor("re") && cfdi.Receptor == Valor("rr")
                && decimal.TryParse(Valor("tt"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal total) && total == cfdi.Total;

            // Every CFDI found is reported Vigente and cancelable without acceptance, whereas the
            // SAT service can also answer Cancelado and other cancellation states.
            return new XElement(tempuri + "ConsultaResponse",
                new XElement(tempuri + "ConsultaResult", new XAttribute(XNamespace.Xmlns + "a", acuse),
                    new XElement(acuse + "CodigoEstatus", encontrado ? "S - Comprobante obtenido satisfactoriamente." : "N - 602: Comprobante no encontrado."),
                    new XElement(acuse + "EsCancelable", encontrado ? "Cancelable sin aceptación" : ""),
                    new XElement(acuse + "Estado", encontrado ? "Vigente" : "No Encontrado")));
        }
    }
}
