/*
 * Runs the whole flow once. It authenticates with a certificate file and password, then submits
 * two download requests, one for issued invoices and one for received invoices. Each request is
 * polled until the service reports a final state, and any packages it lists are then downloaded.
 * Credentials come from the first two command-line arguments, or from built-in values when none
 * are given. All requests are skipped when no token is returned.
 */
using System;

namespace sat_ws
{
    class Program
    {
        static void Main(string[] args)
        {
            string path, password;

            if (args.Length == 0)
            {
                path = "C:\\leche\\aaa010101aaa.pfx";
                password = "CERTIFICATE_PASSWORD";
            }
            else
            {
                path = args[0];
                // Both a path and a password are needed here; a single argument makes args[1]
                // throw IndexOutOfRangeException.
                password = args[1];
            }

            Autentication aut = new Autentication(path, password);
            string token = aut.AuthenticationToken();

            if (token != null)
            {
                Console.WriteLine("Autentication token received");

                Request req = new Request(path, password, token);

                // Type 0 asks for invoices where the RFC is the issuer, and 1 where it is the
                // receiver. Both requests are sent before either one is verified.
                string issuerId = req.MakeRequest(0).IdSolicitud;
                string receiverId = req.MakeRequest(1).IdSolicitud;

                Console.WriteLine("Issued invoices request id = {0}", issuerId);
                Console.WriteLine("Received invoices request id = {0}", receiverId);

                Verification ver = null;
                Verifier.RespuestaVerificaSolicitudDescMasTercero response = null;

                if (issuerId != null)
                {
                    ver = new Verification(issuerId, token);
                    response = ver.MakeRequest(path, password);
                    
                    if (response.IdsPaquetes != null)
                    {
                        DownloadPackage downReq = new DownloadPackage(response.IdsPaquetes, token);
                        downReq.MakeRequest();
                    }
                }
                
                if (receiverId != null)
                {
                    ver = new Verification(receiverId, token);
                    response = ver.MakeRequest(path, password);

                    if (response.IdsPaquetes != null)
                    {
                        DownloadPackage downReq = new DownloadPackage(response.IdsPaquetes, token);
                        downReq.MakeRequest();
                    }
                   
                }
            }
                    
            // Keeps the console window open until Enter is pressed.
            Console.ReadLine();
        }
    }
}
