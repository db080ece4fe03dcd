using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace sat_ws
{
    /*
    * Performs a verification request using the given request id 
    * and the given token
    */
    class Verification
    {
        private string id;
        private string token;

        public Verification(string idRequest, string token)
        {
            this.id = idRequest;
            this.token = token;
        }

        /*
        * Performs a verification request to the SAT server
        * Returns the verification response
        */
        public Verifier.RespuestaVerificaSolicitudDescMasTercero MakeRequest (string path, string password)
        {
            Verifier.VerificaSolicitudDescargaServiceClient client = new Verifier.VerificaSolicitudDescargaServiceClient();
            Verifier.RespuestaVerificaSolicitudDescMasTercero response = null;
            
            // The Authorization header applies to every poll made inside this scope.
            using (new OperationContextScope(client.InnerChannel))
            {
                // Add a HTTP Header to an outgoing request
                HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                requestMessage.Headers["Authorization"] = "WRAP access_token=\"" + this.token + "\"";
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                // Verify the request while it is accepted (1) or in process (2); it ends finished (3),
                // failed (4), rejected (5) or expired (6), or with no state when the call is refused.
                do
                {
                    // Each poll builds a new request, which reloads the certificate and re-signs
                    // it.
                    response = client.VerificaSolicitudDescarga(Request (path, password));

                } while (response.EstadoSolicitud == 1 || response.EstadoSolicitud == 2);
            }

            return response;
        }

        private Verifier.VerificaSolicitudDescargaMasivaTercero Request (string path, string password)
        {
            Verifier.VerificaSolicitudDescargaMasivaTercero request = new Verifier.VerificaSolicitudDescargaMasivaTercero();
            
            request.IdSolicitud = this.id;
            request.RfcSolicitante = "AAA010101AAA";
            request.Signature = new Signer (path, password).SignatureV(request);

            return request;
        }
    }
}
