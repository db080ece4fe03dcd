/*
 * Submits a signed mass-download request to the SAT request service and returns its response,
 * whose IdSolicitud is later polled by Verification. MakeRequest picks the request kind from its
 * type argument: 0 builds an issuer request and any other value builds a receiver request. Both
 * kinds span from a fixed start through the current time and ask for CFDI documents. Each also
 * carries a signature that Signer computes from the certificate path and password over the
 * filled-in request.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;
using System.Xml.Serialization;

namespace sat_ws
{
    class Request
    {
        private string path;
        private string password;
        private string token;

        public Request(string path, string password, string token)
        {
            this.path = path;
            this.password = password;
            this.token = token;
        }

        public Requester.RespuestaSolicitudDescMasTercero MakeRequest(int type)
        {
            Requester.SolicitaDescargaServiceClient client = new Requester.SolicitaDescargaServiceClient();
            Requester.RespuestaSolicitudDescMasTercero response = null;
            
            using (new OperationContextScope(client.InnerChannel))
            {
                // Add a HTTP Header to an outgoing request
                HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                // The token is URL-decoded before it is wrapped in the WRAP header, whereas
                // Verification and DownloadPackage send it unchanged.
                requestMessage.Headers["Authorization"] = "WRAP access_token=\"" + HttpUtility.UrlDecode (this.token) + "\"";
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                // Only 0 selects the issuer request; 1, -1 or 7 all produce a receiver request.
                if (type == 0)
                    response = client.SolicitaDescarga(IssuerRequest());
                else
                    response = client.SolicitaDescarga(ReceiverRequest());
            }

            return response;
        }

        /* Generates a download request using
         * the configured RFC as issuer RFC 
         * and as requester RFC
         */
        private Requester.SolicitudDescargaMasivaTercero IssuerRequest()
        {
            Requester.SolicitudDescargaMasivaTercero request = new Requester.SolicitudDescargaMasivaTercero();

            request.FechaInicial = new DateTime(2014, 1, 1);
            request.FechaFinal = DateTime.Now;
            request.RfcEmisor = "AAA010101AAA";
            request.RfcSolicitante = "AAA010101AAA";
            request.TipoSolicitud = Requester.TipoDescargaMasivaTerceros.CFDI;
            // Signing is the last step, so Signer receives the request with every other field
            // already set.
            request.Signature = new Signer(this.path, this.password).Signature(request);

            return request;
        }

        /* Generates a download invoices request using 
        * the configured RFC as receiver RFC 
        * and as requester RFC
        */
        private Requester.SolicitudDescargaMasivaTercero ReceiverRequest()
        {
            Requester.SolicitudDescargaMasivaTercero request = new Requester.SolicitudDescargaMasivaTercero();
            
            request.FechaInicial = new DateTime(2014, 1, 1);
            request.FechaFinal = DateTime.Now;
            // Sets RfcReceptor where IssuerRequest sets RfcEmisor; this is the only difference
            // between the two builders.
            request.RfcReceptor = "AAA010101AAA";
            request.RfcSolicitante = "AAA010101AAA";
            request.TipoSolicitud = Requester.TipoDescargaMasivaTerceros.CFDI;
            request.Signature = new Signer(this.path, this.password).Signature(request);

            return request;
        }
    }
}
