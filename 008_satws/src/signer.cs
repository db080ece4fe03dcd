using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace sat_ws
{
    /// <summary>
    /// Builds XML signature blocks for the three service proxies. Each generated proxy namespace
    /// has its own SignatureType, so the same shape is built three times.
    /// </summary>
    class Signer
    {
        private string path;
        private string password;

        public Signer(string path, string password)
        {
            this.path = path;
            this.password = password;
        }

        public Requester.SignatureType Signature()
        {
            // The certificate is loaded from the file again on every call. A wrong password or a
            // file without a private key makes this constructor throw CryptographicException.
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            Requester.SignatureType signature = new Requester.SignatureType();

            signature.SignedInfo = new Requester.SignedInfoType();
            signature.SignedInfo.CanonicalizationMethod = new Requester.CanonicalizationMethodType();
            signature.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signature.SignedInfo.SignatureMethod = new Requester.SignatureMethodType();
            signature.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signature.SignedInfo.Reference = new Requester.ReferenceType()
                                                {
                                                    DigestMethod = new Requester.DigestMethodType()
                                                                    {
                                                                        Algorithm = "Algorithm"
                                                                    },
                                                    DigestValue = certificate.GetCertHash()
                                                };
            signature.SignatureValue = certificate.GetPublicKey();
            signature.KeyInfo = new Requester.KeyInfoType()
                                {
                                    X509Data = new Requester.X509DataType()
                                                {
                                                    X509IssuerSerial = new Requester.X509IssuerSerialType()
                                                                            {
                                                                                X509IssuerName = certificate.IssuerName.Name,
                                                                                X509SerialNumber=  certificate.GetSerialNumberString()
                                                                            },
                                                    X509Certificate = certificate.RawData
                                                }
                                };

            return signature;
        }

        /// <summary>
        /// Same structure as Signature(), but built from the Verifier proxy types for the
        /// verification request.
        /// </summary>
        public Verifier.SignatureType SignatureV ()
        {
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            Verifier.SignatureType signature = new Verifier.SignatureType();

            signature.SignedInfo = new Verifier.SignedInfoType();
            signature.SignedInfo.CanonicalizationMethod = new Verifier.CanonicalizationMethodType();
            signature.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signature.SignedInfo.SignatureMethod = new Verifier.SignatureMethodType();
            signature.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signature.SignedInfo.Reference = new Verifier.ReferenceType()
                                                {
                                                    DigestMethod = new Verifier.DigestMethodType()
                                                    {
                                                        Algorithm = "Algorithm"
                                                    },
                                                    DigestValue = certificate.GetCertHash()
                                                };
            signature.SignatureValue = certificate.GetPublicKey();
            signature.KeyInfo = new Verifier.KeyInfoType()
                                {
                                    X509Data = new Verifier.X509DataType()
                                    {
                                        X509IssuerSerial = new Verifier.X509IssuerSerialType()
                                        {
                                            X509IssuerName = certificate.IssuerName.Name,
                                            X509SerialNumber = certificate.GetSerialNumberString()
                                        },
                                        X509Certificate = certificate.RawData
                                    }
                                };

            return signature;
        }

        /// <summary>
        /// Same structure as Signature(), but built from the Downloader proxy types. It has no
        /// caller here, because download requests are sent without a signature.
        /// </summary>
        public Downloader.SignatureType SignatureD()
        {
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            Downloader.SignatureType signature = new Downloader.SignatureType();

            signature.SignedInfo = new Downloader.SignedInfoType();
            signature.SignedInfo.CanonicalizationMethod = new Downloader.CanonicalizationMethodType();
            signature.SignedInfo.CanonicalizationMethod.Algorithm = "Algorithm";
            signature.SignedInfo.SignatureMethod = new Downloader.SignatureMethodType();
            signature.SignedInfo.SignatureMethod.Algorithm = "Algorithm";
            signature.SignedInfo.Reference = new Downloader.ReferenceType()
                                                {
                                                    DigestMethod = new Downloader.DigestMethodType()
                                                    {
                                                        Algorithm = "Algorithm"
                                                    },
                                                    DigestValue = certificate.GetCertHash()
                                                };
            signature.SignatureValue = certificate.GetPublicKey();
            signature.KeyInfo = new Downloader.KeyInfoType()
                                {
                                    X509Data = new Downloader.X509DataType()
                                    {
                                        X509IssuerSerial = new Downloader.X509IssuerSerialType()
                                        {
                                            X509IssuerName = certificate.IssuerName.Name,
                                            X509SerialNumber = certificate.GetSerialNumberString()
                                        },
                                        X509Certificate = certificate.RawData
                                    }
                                };

            return signature;
        }
    }
}
