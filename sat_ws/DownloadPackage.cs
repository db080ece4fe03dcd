/*
 * Downloads each package id reported by a verification through the mass-download service and
 * writes each returned package stream to its own file. One client and one operation scope carry
 * the token header for every package in the list. A package is saved only when its response status
 * code equals "5000"; any other package is skipped without a message.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace sat_ws
{
    class DownloadPackage
    {
        /// <summary>
        /// Static, so every DownloadPackage in the run draws file-name numbers from one shared
        /// sequence.
        /// </summary>
        private static Random random = new Random();
        private string[] packages;
        private string token;

        public DownloadPackage(string[] packages, string token)
        {
            this.packages = packages;
            this.token = token;
        }

        public Downloader.RespuestaDescargaMasivaTercerosSalida MakeRequest()
        {
            Downloader.DescargaMasivaTercerosServiceClient client = new Downloader.DescargaMasivaTercerosServiceClient();
            Downloader.RespuestaDescargaMasivaTercerosSalida response = null;

            using (new OperationContextScope(client.InnerChannel))
            {
                // Add a HTTP Header to an outgoing request
                HttpRequestMessageProperty requestMessage = new HttpRequestMessageProperty();
                // The token is sent as received, unlike Request, which URL-decodes it before
                // building the same header.
                requestMessage.Headers["Authorization"] = "WRAP access_token=\"" + this.token + "\"";
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = requestMessage;

                // Download each package
                foreach (string package in packages)
                {
                    Stream message;
                    // Descargar returns the package bytes through the out stream, separately from
                    // the status object checked below.
                    Downloader.RespuestaDescargaMasivaTerceros mensaje = client.Descargar(Request(package), out message);

                    if (mensaje.CodEstatus == "5000")
                        ProcessFile(message);
                }
            }

            return response;
        }

        /*
        * Generates a package download request using RFC as requester 
        * and the given package id
        */
        private Downloader.PeticionDescargaMasivaTerceros Request(string packageId)
        {
            Downloader.PeticionDescargaMasivaTerceros request = new Downloader.PeticionDescargaMasivaTerceros();

            request.IdPaquete = packageId;
            request.RfcSolicitante = "AAA010101AAA";

            return request;
        }

        private void ProcessFile(Stream package)
        {
            // Each package is named with the RFC and a random number from 0 to 999999, from one
            // generator for the whole run.
            using (FileStream file = File.Create("C:\\sat-output\\AAA010101AAA_" + random.Next(0, 1000000)))
            {
                package.Seek(0, SeekOrigin.Begin);
                package.CopyTo(file);
            }
        }
    }
}
