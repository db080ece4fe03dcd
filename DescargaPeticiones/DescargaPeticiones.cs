using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;

namespace DescargaPeticiones
{
    /// <summary>
    /// Builds the signature block for the three service proxies. Requester, Verifier and Downloader
    /// each have their own generated types, so the three methods fill the same fields separately. A
    /// change to one should be copied to the other two.
    /// </summary>
    class Signer
    {
        //Ruta del certificado PFX que se utilizara
        private string path, password;

        // al crear un objeto signer debera de indicar la ruta del certificado
        // y su respectiva contraseña
        public Signer(string path, string password)
        {
            this.path = path;
            this.password = password;
        }


        /// <summary>
        /// funcion para crear la firma a utilizar por los webservices
        /// para el de solicitud
        /// </summary>
        /// <returns>parametro de requested</returns>
        public sat_ws.Requester.SignatureType Signature(sat_ws.Requester.SolicitudDescargaMasivaTercero solicitud)
        {
            // The PFX file is opened again on every call. A wrong path throws, and a wrong
            // password throws CryptographicException, before any request is sent.
            X509Certificate2 certificado = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            sat_ws.Requester.SignatureType Signature = new sat_ws.Requester.SignatureType();

            Signature.SignedInfo = new sat_ws.Requester.SignedInfoType();
            Signature.SignedInfo.CanonicalizationMethod = new sat_ws.Requester.CanonicalizationMethodType();
            Signature.SignedInfo.CanonicalizationMethod.Algorithm = sat_ws.XmlSignature.Canonicalization;
            Signature.SignedInfo.SignatureMethod = new sat_ws.Requester.SignatureMethodType();
            Signature.SignedInfo.SignatureMethod.Algorithm = sat_ws.XmlSignature.SignatureMethod;
            Signature.SignedInfo.Reference = new sat_ws.Requester.ReferenceType();
            Signature.SignedInfo.Reference.DigestMethod = new sat_ws.Requester.DigestMethodType();
            Signature.SignedInfo.Reference.DigestMethod.Algorithm = sat_ws.XmlSignature.DigestMethod;
            // The digest of the request as it is sent, before its signature is set, and the
            // signature of SignedInfo with the private key.
            Signature.SignedInfo.Reference.DigestValue = sat_ws.XmlSignature.Digest(solicitud, "solicitud");
            Signature.SignatureValue = sat_ws.XmlSignature.Sign(certificado, Signature.SignedInfo);
            Signature.KeyInfo = new sat_ws.Requester.KeyInfoType();
            Signature.KeyInfo.X509Data = new sat_ws.Requester.X509DataType();
            Signature.KeyInfo.X509Data.X509IssuerSerial = new sat_ws.Requester.X509IssuerSerialType();
            Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName = certificado.IssuerName.Name;
            // The serial number comes as a hexadecimal string, not as a decimal number.
            Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber = certificado.GetSerialNumberString();
            // RawData is the whole certificate in DER encoding. The generated proxy serializes the
            // byte array, usually as base64.
            Signature.KeyInfo.X509Data.X509Certificate = certificado.RawData;

            return Signature;
        }
        /// <summary>
        /// funcion para crear la firma a utilizar por los webservices
        /// para el de verificacion de solicitud
        /// </summary>
        /// <returns>Parametro de signature de la verificacion</returns>
        public sat_ws.Verifier.SignatureType SignatureV(sat_ws.Verifier.VerificaSolicitudDescargaMasivaTercero solicitud)
        {
            X509Certificate2 certificado = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);

            sat_ws.Verifier.SignatureType Signature = new sat_ws.Verifier.SignatureType();
            Signature.SignedInfo = new sat_ws.Verifier.SignedInfoType();
            Signature.SignedInfo.CanonicalizationMethod = new sat_ws.Verifier.CanonicalizationMethodType();
            Signature.SignedInfo.CanonicalizationMethod.Algorithm = sat_ws.XmlSignature.Canonicalization;
            Signature.SignedInfo.SignatureMethod = new sat_ws.Verifier.SignatureMethodType();
            Signature.SignedInfo.SignatureMethod.Algorithm = sat_ws.XmlSignature.SignatureMethod;
            Signature.SignedInfo.Reference = new sat_ws.Verifier.ReferenceType();
            Signature.SignedInfo.Reference.DigestMethod = new sat_ws.Verifier.DigestMethodType();
            Signature.SignedInfo.Reference.DigestMethod.Algorithm = sat_ws.XmlSignature.DigestMethod;
            Signature.SignedInfo.Reference.DigestValue = sat_ws.XmlSignature.Digest(solicitud, "solicitud");
            Signature.SignatureValue = sat_ws.XmlSignature.Sign(certificado, Signature.SignedInfo);
            Signature.KeyInfo = new sat_ws.Verifier.KeyInfoType();
            Signature.KeyInfo.X509Data = new sat_ws.Verifier.X509DataType();
            Signature.KeyInfo.X509Data.X509IssuerSerial = new sat_ws.Verifier.X509IssuerSerialType();
            Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName = certificado.IssuerName.Name;
            Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber = certificado.GetSerialNumberString();
            Signature.KeyInfo.X509Data.X509Certificate = certificado.RawData;

            return Signature;
        }
        /// <summary>
        /// Downloader counterpart of Signature(). The fields and the values filled in are the same.
        /// </summary>
        public sat_ws.Downloader.SignatureType SignatureD(sat_ws.Downloader.PeticionDescargaMasivaTerceros peticion)
        {
            X509Certificate2 certificado = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);

            sat_ws.Downloader.SignatureType Signature = new sat_ws.Downloader.SignatureType();
            Signature.SignedInfo = new sat_ws.Downloader.SignedInfoType();
            Signature.SignedInfo.CanonicalizationMethod = new sat_ws.Downloader.CanonicalizationMethodType();
            Signature.SignedInfo.CanonicalizationMethod.Algorithm = sat_ws.XmlSignature.Canonicalization;
            Signature.SignedInfo.SignatureMethod = new sat_ws.Downloader.SignatureMethodType();
            Signature.SignedInfo.SignatureMethod.Algorithm = sat_ws.XmlSignature.SignatureMethod;
            Signature.SignedInfo.Reference = new sat_ws.Downloader.ReferenceType();
            Signature.SignedInfo.Reference.DigestMethod = new sat_ws.Downloader.DigestMethodType();
            Signature.SignedInfo.Reference.DigestMethod.Algorithm = sat_ws.XmlSignature.DigestMethod;
            Signature.SignedInfo.Reference.DigestValue = sat_ws.XmlSignature.Digest(peticion, "peticionDescarga");
            Signature.SignatureValue = sat_ws.XmlSignature.Sign(certificado, Signature.SignedInfo);
            Signature.KeyInfo = new sat_ws.Downloader.KeyInfoType();
            Signature.KeyInfo.X509Data = new sat_ws.Downloader.X509DataType();
            Signature.KeyInfo.X509Data.X509IssuerSerial = new sat_ws.Downloader.X509IssuerSerialType();
            Signature.KeyInfo.X509Data.X509IssuerSerial.X509IssuerName = certificado.IssuerName.Name;
            Signature.KeyInfo.X509Data.X509IssuerSerial.X509SerialNumber = certificado.GetSerialNumberString();
            Signature.KeyInfo.X509Data.X509Certificate = certificado.RawData;

            return Signature;
        }
    }

    /// <summary>
    /// Holds what is needed to ask whether a bulk download request has finished. The certificate is
    /// not kept here; it is passed to each MakeRequest call.
    /// </summary>
    class Verification
    {
        // Id de la solicitud generado por verification request
        private string id;

        // token para descargar el resultado de la solicitud generado por authentication (este puede ser regenerado)
        private string token;

        // rfc con que se genero la soilcitud de descarga
        private string rfc;



        /// <summary>
        /// funcion para guardar las credenciales del verificador
        /// </summary>
        /// <param name="idRequest">Id de la solicitud que se quiere verificar su finalizacion</param>
        /// <param name="token">token de autentificacion que se genero con el metodo Authentication.GetToken
        /// </param>
        /// <param name="rfc">RFC con que se genero la descarga masiva</param>
        public Verification(string idRequest, string token, string rfc)
        {

            id = idRequest;
            this.token = token;
            this.rfc = rfc;
        }

        /// <summary>
        /// Realiza la solicitud de verificacion al servicio de descarga
        /// </summary>
        /// <param name="path">Ruta del certificado PFX a utilizar</param>
        /// <param name="password">Contraseña del certificado PFX</param>
        /// <returns>Regresa la respuesta asociada a la soliciutd de verificacion</returns>
        public sat_ws.Verifier.RespuestaVerificaSolicitudDescMasTercero MakeRequest(string path, string password)
        {
            // The parameterless constructor reads the endpoint and binding from the application
            // configuration file.
            sat_ws.Verifier.VerificaSolicitudDescargaServiceClient vc = new sat_ws.Verifier.VerificaSolicitudDescargaServiceClient();
            sat_ws.Verifier.RespuestaVerificaSolicitudDescMasTercero result = null;
            // The header set on OperationContext.Current applies only to calls made while this
            // scope is open. The service call must stay inside the using block, or it goes out
            // without the token.
            using (new OperationContextScope(vc.InnerChannel))
            {
                var httpRequestProperty = new HttpRequestMessageProperty();
                // The token goes in the HTTP Authorization header in WRAP form, with the quotes
                // around it. An empty or expired token still gets sent, and the service rejects
                // the call.
                httpRequestProperty.Headers["Authorization"] = "WRAP access_token=\"" + this.token + "\"";
                OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name]
                    = httpRequestProperty;

                // The signature is built here, so the certificate is read just before the call is
                // made.
                result = vc.VerificaSolicitudDescarga(this.Request(path, password));
            }
            return result;
        }

        /// <summary>
        /// Funcion auxiliar para realizar la peticion de verificacion
        /// </summary>
        /// <param name="pfx">Ruta del certifcado</param>
        /// <param name="contra">Contraseña del certificado</param>
        /// <returns>Regresa el parametro generado por VerificaSolicitudDescargaMasivTerceros</returns>
        private sat_ws.Verifier.VerificaSolicitudDescargaMasivaTercero Request(string pfx, string contra)
        {

            sat_ws.Verifier.VerificaSolicitudDescargaMasivaTercero Request =
                new sat_ws.Verifier.VerificaSolicitudDescargaMasivaTercero();
            // Must be the id returned when the download was requested. The status asked about is
            // tied to it.
            Request.IdSolicitud = this.id;
            // Must be the RFC that made the original request. The certificate passed to
            // MakeRequest should belong to the same taxpayer.
            Request.RfcSolicitante = this.rfc;
            Request.Signature = new Signer(pfx, contra).SignatureV(Request);
            return Request;
        }
    }
}
