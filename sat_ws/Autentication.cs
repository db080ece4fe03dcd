/*
 * Obtains an authentication token from the SAT authentication service by presenting a client
 * certificate loaded from a certificate file and its password. The returned string is later sent
 * by the other request classes in their Authorization header.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace sat_ws
{
    class Autentication
    {
        private string path;
        private string password;

        public Autentication(string certificatePath, string password)
        {
            this.path = certificatePath;
            this.password = password;
        }

        /* 
        * Performs an authentication request to the SAT server 
        * Returns the string token of the RESPONSE 
         */
        public string AuthenticationToken()
        {
            Authenticator.AutenticacionClient client = new Authenticator.AutenticacionClient();
            
            // The callback is process-wide, so it governs every later HTTPS call in the run. It
            // accepts a server certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate serverCertificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);

            client.ClientCredentials.ClientCertificate.Certificate = certificate;

            string response = client.Autentica();

            if (ValidateResponse(response))
                return response;
            
            return null;
        }

        private bool ValidateResponse (string response)
        {
            return true;
        }
    }
}
