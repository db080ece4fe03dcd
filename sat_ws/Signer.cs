/*
 * Builds the XML signature blocks attached to the service requests. Each Signer method loads the
 * certificate from its file, fills SignedInfo with the algorithm URIs, and sets DigestValue from
 * XmlSignature.Digest over the request. It then signs the finished SignedInfo with
 * XmlSignature.Sign and adds the issuer, serial number and raw certificate as KeyInfo.
 * XmlSignature turns any proxy object into exclusive canonical bytes by serializing it under a
 * given root element and namespace, so the same helpers serve all three proxy type families.
 * Digest must come before Sign, and signing must come after SignedInfo is complete.
 */
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;

namespace sat_ws
{
    /// <summary>
    /// Builds XML signature blocks for the three service proxies. Each generated proxy namespace
    /// has its own SignatureType, so the same shape is built three times.
    /// </summary>
    class Signer
    {
        /// <summary>
        /// File path and password of the certificate with its private key. They are kept as given
        /// and only used when a signature method runs, so a bad path or password fails there rather
        /// than in the constructor.
        /// </summary>
        private string path;
        private string password;

        public Signer(string path, string password)
        {
            this.path = path;
            this.password = password;
        }

        /// <summary>
        /// The digest covers whatever the request holds when this is called. The returned block
        /// must therefore be assigned to the request only afterwards, as Verification.Request does,
        /// or the digest would include an older signature.
        /// </summary>
        public Requester.SignatureType Signature(Requester.SolicitudDescargaMasivaTercero request)
        {
            // The certificate is loaded from the file again on every call. A wrong password or a
            // file without a private key makes this constructor throw CryptographicException.
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            Requester.SignatureType signature = new Requester.SignatureType();

            signature.SignedInfo = new Requester.SignedInfoType();
            signature.SignedInfo.CanonicalizationMethod = new Requester.CanonicalizationMethodType();
            signature.SignedInfo.CanonicalizationMethod.Algorithm = XmlSignature.Canonicalization;
            signature.SignedInfo.SignatureMethod = new Requester.SignatureMethodType();
            signature.SignedInfo.SignatureMethod.Algorithm = XmlSignature.SignatureMethod;
            signature.SignedInfo.Reference = new Requester.ReferenceType()
                                                {
                                                    DigestMethod = new Requester.DigestMethodType()
                                                                    {
                                                                        Algorithm = XmlSignature.DigestMethod
                                                                    },
                                                    DigestValue = XmlSignature.Digest(request, "solicitud")
                                                };
            // Sign serializes SignedInfo including the DigestValue set just above, so this line
            // must follow the Reference assignment. Any later change to SignedInfo would no longer
            // match SignatureValue.
            signature.SignatureValue = XmlSignature.Sign(certificate, signature.SignedInfo);
            // KeyInfo is added after signing and is not covered by SignatureValue.
            // GetSerialNumberString gives the serial as a hexadecimal string, and RawData is the
            // DER encoding of the certificate.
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
        public Verifier.SignatureType SignatureV (Verifier.VerificaSolicitudDescargaMasivaTercero request)
        {
            // Verification requests are digested under the root element "solicitud", the same name
            // used for the Requester type.
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            Verifier.SignatureType signature = new Verifier.SignatureType();

            signature.SignedInfo = new Verifier.SignedInfoType();
            signature.SignedInfo.CanonicalizationMethod = new Verifier.CanonicalizationMethodType();
            signature.SignedInfo.CanonicalizationMethod.Algorithm = XmlSignature.Canonicalization;
            signature.SignedInfo.SignatureMethod = new Verifier.SignatureMethodType();
            signature.SignedInfo.SignatureMethod.Algorithm = XmlSignature.SignatureMethod;
            signature.SignedInfo.Reference = new Verifier.ReferenceType()
                                                {
                                                    DigestMethod = new Verifier.DigestMethodType()
                                                    {
                                                        Algorithm = XmlSignature.DigestMethod
                                                    },
                                                    DigestValue = XmlSignature.Digest(request, "solicitud")
                                                };
            signature.SignatureValue = XmlSignature.Sign(certificate, signature.SignedInfo);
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
        public Downloader.SignatureType SignatureD(Downloader.PeticionDescargaMasivaTerceros request)
        {
            X509Certificate2 certificate = new X509Certificate2(this.path, this.password, X509KeyStorageFlags.DefaultKeySet);
            Downloader.SignatureType signature = new Downloader.SignatureType();

            signature.SignedInfo = new Downloader.SignedInfoType();
            signature.SignedInfo.CanonicalizationMethod = new Downloader.CanonicalizationMethodType();
            signature.SignedInfo.CanonicalizationMethod.Algorithm = XmlSignature.Canonicalization;
            signature.SignedInfo.SignatureMethod = new Downloader.SignatureMethodType();
            signature.SignedInfo.SignatureMethod.Algorithm = XmlSignature.SignatureMethod;
            // Download requests use "peticionDescarga" as the digested root element, unlike the
            // other two methods. The element name decides the canonical bytes and so the digest.
            signature.SignedInfo.Reference = new Downloader.ReferenceType()
                                                {
                                                    DigestMethod = new Downloader.DigestMethodType()
                                                    {
                                                        Algorithm = XmlSignature.DigestMethod
                                                    },
                                                    DigestValue = XmlSignature.Digest(request, "peticionDescarga")
                                                };
            signature.SignatureValue = XmlSignature.Sign(certificate, signature.SignedInfo);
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

    /// <summary>
    /// Digest and signature values of the XML signature blocks. Each element is taken as the
    /// service client serializes it, in exclusive canonical form; the request is digested with
    /// SHA-1 before its signature is set, and SignedInfo is signed with the certificate's private
    /// key (RSA-SHA1).
    /// </summary>
    public static class XmlSignature
    {
        /// <summary>
        /// These URIs only describe the algorithms to the receiver. Digest and Sign hard-code
        /// exclusive canonicalization, SHA-1 and RSA with PKCS#1 padding, so changing a constant
        /// without changing that code produces a signature that will not verify.
        /// </summary>
        public const string Canonicalization = "http://www.w3.org/2001/10/xml-exc-c14n#";
        public const string SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        public const string DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";

        /// <summary>
        /// The element name becomes the root of the serialized request in the fixed service
        /// namespace. SHA-1 always yields 20 bytes, which the proxy then base64-encodes as
        /// DigestValue.
        /// </summary>
        public static byte[] Digest(object request, string element)
        {
            using (SHA1 sha1 = SHA1.Create())
                return sha1.ComputeHash(Canonical(request, element, "http://DescargaMasivaTerceros.sat.gob.mx"));
        }

        public static byte[] Sign(X509Certificate2 certificate, object signedInfo)
        {
            // GetRSAPrivateKey returns null for a certificate without an RSA private key, which
            // makes this line throw. SignData hashes the canonical SignedInfo with SHA-1 itself,
            // and the result is as long as the key modulus, for example 256 bytes for a 2048-bit
            // key.
            return certificate.GetRSAPrivateKey().SignData(Canonical(signedInfo, "SignedInfo", "http://www.w3.org/2000/09/xmldsig#"), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        }

        /// <summary>
        /// The XmlRootAttribute overrides the type's own root name and namespace, so the same proxy
        /// type can be canonicalized under any element. The writer is disposed before the transform
        /// reads the document, which makes sure all serialized content has been written into it.
        /// XmlDsigExcC14NTransform drops comments and unused namespace declarations, giving stable
        /// bytes to hash.
        /// </summary>
        private static byte[] Canonical(object value, string element, string ns)
        {
            XmlDocument document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
                new XmlSerializer(value.GetType(), new XmlRootAttribute(element) { Namespace = ns }).Serialize(writer, value);
            XmlDsigExcC14NTransform transform = new XmlDsigExcC14NTransform();
            transform.LoadInput(document);
            return ((MemoryStream)transform.GetOutput(typeof(Stream))).ToArray();
        }
    }
}
