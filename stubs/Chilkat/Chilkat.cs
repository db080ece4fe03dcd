// Stand-in for the Chilkat .NET component (not served here): PrivateKey, Cert and Rsa with the
// members Utilerias calls, doing the real crypto with BouncyCastle and .NET.
// Rsa.UnlockComponent is Chilkat's licence check: it refuses every code. Only the test assembly
// can switch it on through the internal flag Desbloqueado.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

[assembly: InternalsVisibleTo("Tests")]

namespace Chilkat
{
    public class PrivateKey
    {
        private RsaPrivateCrtKeyParameters llave;

        /// <summary>Reads a DER PKCS#8 EncryptedPrivateKeyInfo (a SAT .key file).</summary>
        public bool LoadPkcs8EncryptedFile(string path, string password)
        {
            try
            {
                llave = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.DecryptKey(password.ToCharArray(), File.ReadAllBytes(path));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The key as an RSAKeyValue XML document.</summary>
        public string GetXml()
        {
            string B64(Org.BouncyCastle.Math.BigInteger n) => Convert.ToBase64String(n.ToByteArrayUnsigned());
            return "<RSAKeyValue><Modulus>" + B64(llave.Modulus) + "</Modulus><Exponent>" + B64(llave.PublicExponent) +
                "</Exponent><P>" + B64(llave.P) + "</P><Q>" + B64(llave.Q) + "</Q><DP>" + B64(llave.DP) + "</DP><DQ>" + B64(llave.DQ) +
                "</DQ><InverseQ>" + B64(llave.QInv) + "</InverseQ><D>" + B64(llave.Exponent) + "</D></RSAKeyValue>";
        }
    }

    public class Cert
    {
        private X509Certificate2 certificado;

        /// <summary>Reads a DER (or PEM) certificate file.</summary>
        public bool LoadFromFile(string path)
        {
            try
            {
                certificado = new X509Certificate2(File.ReadAllBytes(path));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public DateTime ValidFrom => certificado.NotBefore;

        public DateTime ValidTo => certificado.NotAfter;

        /// <summary>The serial number in hexadecimal, most significant byte first.</summary>
        public string SerialNumber => certificado.GetSerialNumberString();

        /// <summary>The DER certificate in base64, in lines ending with CR LF.</summary>
        public string GetEncoded()
        {
            return Convert.ToBase64String(certificado.RawData, Base64FormattingOptions.InsertLineBreaks) + "\r\n";
        }
    }

    public class Rsa
    {
        internal static bool Desbloqueado;

        private RSA llave;

        public bool LittleEndian { get; set; }
        public string Charset { get; set; } = "ansi";
        public string EncodingMode { get; set; } = "base64";

        public bool UnlockComponent(string unlockCode)
        {
            return Desbloqueado;
        }

        public bool ImportPrivateKey(string xml)
        {
            try
            {
                llave = RSA.Create();
                llave.FromXmlString(xml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Signs the text in the Charset with PKCS#1 v1.5 and returns it base64 encoded.</summary>
        public string SignStringENC(string str, string hashAlg)
        {
            byte[] firma = llave.SignData(Encoding.GetEncoding(Charset == "ansi" ? "windows-1252" : Charset).GetBytes(str),
                new HashAlgorithmName(hashAlg.Replace("-", "").ToUpperInvariant()), RSASignaturePadding.Pkcs1);
            if (LittleEndian)
                Array.Reverse(firma);
            return Convert.ToBase64String(firma);
        }
    }
}
