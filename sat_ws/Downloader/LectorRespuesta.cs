using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml.Serialization;

namespace sat_ws.Downloader
{
    /// <summary>
    /// Reads the "respuesta" SOAP header of the Descargar reply. Mono's WCF does not fill the
    /// headers of XmlSerializer-format message contracts, so the client takes it from here when
    /// the message contract's field stays null.
    /// </summary>
    class LectorRespuesta : IClientMessageInspector, IEndpointBehavior
    {
        [System.ThreadStatic]
        public static RespuestaDescargaMasivaTerceros Ultima;

        private static readonly XmlSerializer serializador = new XmlSerializer(typeof(RespuestaDescargaMasivaTerceros),
            new XmlRootAttribute("respuesta") { Namespace = "http://DescargaMasivaTerceros.sat.gob.mx" });

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            int indice = reply.Headers.FindHeader("respuesta", "http://DescargaMasivaTerceros.sat.gob.mx");
            Ultima = indice < 0 ? null : (RespuestaDescargaMasivaTerceros)serializador.Deserialize(reply.Headers.GetReaderAtHeader(indice));
        }

        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            return null;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
