/*
 * Builds and signs electronic invoice XML: it adds cleaned, formatted attributes to XML nodes,
 * strips disallowed characters from text, turns an invoice XML file into its original string
 * through an XSLT, signs that string with a private key, reads the certificate number and validity
 * dates, and writes text and log files. Nothing is shared between calls, so the methods can be
 * called in any order. The usual chain is AgregaAtributo while building the document,
 * GeneraCadenaOriginal on the saved file, then Sello on the returned string. Certificate and
 * signing routines report failure through ErrorCod "1" and ErrorMsj instead of throwing, and log
 * each step with EscribeArchivoLog.
 */
using System;
using System.Text;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace CFDI_v33
{
    /// <summary>
    /// Stateless helper class: every method works only from its arguments and the files it reads or
    /// writes.
    /// </summary>
    public class Utilerias
    {
        /// <summary>
        /// Holds no fields, so one instance can serve any number of calls.
        /// </summary>
        public Utilerias() { }

        #region "Datos"
        /// <summary>
        /// Formats valor by tipo, cleans it for the listed text attributes, then asks Agregar
        /// whether it should be written; when Agregar answers "NO" the node is left untouched.
        /// CCXml is used only to create the attribute, so nodo must belong to that same document,
        /// or XmlNode.Attributes.Append throws.
        /// </summary>
        public void AgregaAtributo(string obligatorio, string tipo, ref XmlDocument CCXml, ref XmlNode nodo, string atributo, string valor, string indicador)
        {
            // Formatea valores...
            if (tipo == "%") valor = string.Format("{0:0.0000}", Convert.ToDouble(valor));
            if (tipo == "$") valor = string.Format("{0:0.00}", Convert.ToDouble(valor));
            // Only these attribute names, compared case-insensitively, go through
            // QuitarCharInvalidos33; any other attribute keeps its value as given.
            if (atributo.ToUpper() == "SERIE" || 
                atributo.ToUpper() == "FOLIO" || 
                atributo.ToUpper() == "CONDICIONESDEPAGO" || 
                atributo.ToUpper() == "NOMBRE" ||
                atributo.ToUpper() == "NOIDENTIFICACION" ||
                atributo.ToUpper() == "UNIDAD" ||
                atributo.ToUpper() == "DESCRIPCION") valor = QuitarCharInvalidos33(valor);
            // The value passed here is the already formatted one, so "0" with tipo "$" arrives as
            // "0.00", which still parses to zero and is dropped when the attribute is optional.
            if (Agregar(obligatorio, tipo, valor) == "SI")
            {
                XmlAttribute a = CCXml.CreateAttribute(atributo);
                a.Value = valor;
                nodo.Attributes.Append(a);
            }
        }

        /// <summary>
        /// Decides whether an attribute should be written, returning the strings "SI" or "NO".
        /// Anything mandatory is kept; an optional value is dropped only when it is empty for its
        /// type.
        /// </summary>
        public string Agregar(string obligatorio, string tipo, string valor)
        {
            string resultado = "SI";
            // With obligatorio "S" the result is "SI" whatever the value, even an empty string.
            if (obligatorio == "S") resultado = "SI";
            else
            {
                // Any tipo not listed here, including "%", falls through and keeps the default
                // "SI", so an optional percentage of zero is still written.
                switch (tipo)
                {
                    case "C":
                        if (valor.ToString().Length == 0) resultado = "NO";
                        break;
                    case "N":
                        // A non-numeric valor throws FormatException here instead of returning
                        // "NO"; an empty string also throws.
                        if (Convert.ToDouble(valor) == 0) resultado = "NO";
                        break;
                    case "D":
                        // An optional date equal to this exact literal, or an empty one, is left
                        // out.
                        if (valor == "2000-01-01T00:00:00") resultado = "NO";
                        if (valor.ToString().Length == 0) resultado = "NO";
                        break;
                    case "$":
                        if (Convert.ToDouble(valor) == 0) resultado = "NO";
                        break;
                }
            }
            return resultado;
        }

        /// <summary>
        /// Keeps only characters found in consCar, drops all others, and collapses runs of spaces.
        /// The input is trimmed first, and a null dato throws at Trim.
        /// </summary>
        public string QuitarCharInvalidos33(string dato)
        {
            // Membership is tested one character at a time with Contains, so the order of this set
            // does not matter; a character is kept only if it appears here.
            string consCar = "ABCDEFGHIJKLMNÑOPQRSTUVWXYZabcdefghijklmnñopqrstuvwxyz 1234567890!%´-:;=@_,`~áéíóúÁÉÍÓÚüÜ";
            string c = "";
            string letra = "";
            string datoResult = "";

            dato = dato.Trim();
            for (int x = 0; x <= dato.Length - 1; x++)
            {
                letra = dato.Substring(x, 1);

                bool gg = consCar.Contains(letra);

                if (gg)
                {
                    // A space is skipped when the previous input character was a space. Because c
                    // tracks the input even when a character is dropped, "a # b" with two spaces
                    // after the hash keeps both spaces: the hash resets c before them.
                    if (c == " " && letra == " ") { }
                    else
                        datoResult += letra;
                }
                else
                    datoResult = datoResult + "";

                // c records the raw character just read, not what was appended.
                c = letra;
            }

            return datoResult;

        }

        /// <summary>
        /// Replaces XML special characters with a period, removes DEL and the control characters 0
        /// to 31 (tab and line breaks included), and collapses doubled spaces. The input is trimmed
        /// first.
        /// </summary>
        public string QuitarCharInvalidos(string dato)
        {
            string c = "";
            string letra = "";
            string datoResult = "";

            dato = dato.Trim();
            for (int x = 0; x <= dato.Length - 1; x++)
            {
                letra = dato.Substring(x, 1);
                // Each of the five XML special characters ends up as "."; the entity assigned
                // first is overwritten on the next line, so no entity text reaches the output.
                switch (letra)
                {
                    case "&":
                        letra = "&amp;";
                        letra = ".";
                        break;
                    case "\"":
                        letra = "&quot;";
                        letra = ".";
                        break;
                    case "<":
                        letra = "&lt;";
                        letra = ".";
                        break;
                    case ">":
                        letra = "&gt;";
                        letra = ".";
                        break;
                    case "'":
                        letra = "&apos;";
                        letra = ".";
                        break;
                    default:
                        // Substring returned one UTF-16 unit, so Convert.ToChar never sees more
                        // than one character here.
                        char ca = Convert.ToChar(letra);
                        int entero = ca;
                        if (entero == 127)
                        {
                            letra = "";
                        }
                        else
                            if (entero >= 0 && entero <= 31)
                            {
                                letra = "";
                            }
                        break;
                }

                // Collapsing compares with the previous replaced value, so a removed control
                // character between two spaces resets c to "" and both spaces are kept.
                if (c == " " && letra == " ") { }
                else
                    datoResult += letra;

                // Stores the replaced value, which may be "", "." or the original character.
                c = letra;
            }

            return datoResult;
        }

        /// <summary>
        /// Prepares text for messages: "&amp;", "&lt;" and "&gt;" pass through unchanged, an
        /// apostrophe becomes a space, DEL and control characters 0 to 31 are removed, and doubled
        /// spaces collapse.
        /// </summary>
        public string QuitarCharInvalidosMsg(string dato)
        {
            string c = "";
            string letra = "";
            string datoResult = "";

            dato = dato.Trim();
            for (int x = 0; x <= dato.Length - 1; x++)
            {
                letra = dato.Substring(x, 1);
                switch (letra)
                {
                    case "&":
                        letra = "&";
                        break;
                    case "<":
                        letra = "<";
                        break;
                    case ">":
                        letra = ">";
                        break;
                    // The space that replaces an apostrophe takes part in collapsing: "a ' b"
                    // becomes "a b", because the apostrophe's space follows a space and the next
                    // space follows it.
                    case "'":
                        letra = " ";
                        break;
                    default:
                        char ca = Convert.ToChar(letra);
                        int entero = ca;
                        if (entero == 127)
                        {
                            letra = "";
                        }
                        else
                            if (entero >= 0 && entero <= 31)
                            {
                                letra = "";
                            }
                        break;
                }

                // Same collapsing rule as QuitarCharInvalidos, driven by the replaced value stored
                // in c.
                if (c == " " && letra == " ") { }
                else
                    datoResult += letra;

                c = letra;
            }

            return datoResult;
        }

        /// <summary>
        /// Applies the XSLT in ArchXSLT to the XML file ArchXML and returns the text output, using
        /// two randomly named temporary files in RutaArchTemp. Errors are not thrown: the return
        /// value is then "ERROR en el Paso (nnn) " plus the exception message, so callers must
        /// check for that prefix.
        /// </summary>
        public string GeneraCadenaOriginal(string ArchXML, string ArchXSLT, string RutaArchTemp)
        {
            // rep is set before each step, so the error text names the last step started; "060"
            // and "070" are overwritten at once and never appear.
            string rep = "000";
            try
            {
                // The folder and file name are concatenated with no separator added, so
                // RutaArchTemp must end with a path separator, or the files land beside the folder
                // with its name as a prefix.
                string SwPasoa = RutaArchTemp + Path.GetRandomFileName();
                string SwPasob = RutaArchTemp + Path.GetRandomFileName();

                rep = "010";
                // Random names rarely collide, but any existing file with the same name is removed
                // before being written.
                if (File.Exists(SwPasoa))
                    File.Delete(SwPasoa);

                rep = "020";
                if (File.Exists(SwPasob))
                    File.Delete(SwPasob);

                rep = "030";
                XslCompiledTransform XCT;
                XCT = new XslCompiledTransform();

                rep = "040";
                // Load compiles the stylesheet; a missing or invalid XSLT fails at step 040.
                XCT.Load(ArchXSLT);

                rep = "050";
                // The transform output goes straight to the first temporary file.
                XCT.Transform(ArchXML, SwPasoa);

                rep = "060";

                rep = "070";

                rep = "080";
                Byte[] WArray;
                // The whole first file is read into memory; Read may return fewer bytes than
                // asked, so the loop continues until it returns 0.
                FileStream s = new FileStream(SwPasoa, FileMode.Open, FileAccess.Read);
                rep = "090";
                int iSize = (int)s.Length;
                rep = "100";
                WArray = new Byte[iSize];
                rep = "110";
                int iRead;
                rep = "120";
                int iNumBytes = 0;
                rep = "130";
                while ((iRead = s.Read(WArray, iNumBytes, iSize - iNumBytes)) > 0)
                    iNumBytes += iRead;
                s.Close();

                rep = "140";
                FileStream objFso;
                objFso = new FileStream(SwPasob, FileMode.Create, FileAccess.Write);
                rep = "150";
                // The first three bytes of the transform output are left out of the second file;
                // output shorter than three bytes gives a negative count and fails at step 150.
                objFso.Write(WArray, 3, WArray.Length - 3);
                rep = "160";
                objFso.Close();

                rep = "170";
                // The trimmed bytes are decoded as UTF-8 to produce the returned string.
                StreamReader sr = new StreamReader(SwPasob, System.Text.Encoding.UTF8);
                rep = "180";
                string CadOriginal = sr.ReadToEnd();
                rep = "190";
                sr.Close();

                // Both temporary files are deleted only on success; when an exception occurs the
                // catch returns at once and they remain in RutaArchTemp.
                if (File.Exists(SwPasoa))
                    File.Delete(SwPasoa);

                rep = "200";
                if (File.Exists(SwPasob))
                    File.Delete(SwPasob);

                rep = "210";
                return CadOriginal;
            }
            catch (System.Exception e)
            {
                // Only the message is kept; the exception type and stack trace are lost.
                return "ERROR en el Paso (" + rep + ") " + e.Message;
            }

        }

        /// <summary>
        /// Signs strOriginal with the private key and returns the base64 signature, the certificate
        /// number and the encoded certificate. Each check runs only after the previous one
        /// succeeds: certificate file exists, key file exists, RSA component unlocks, certificate
        /// loads, key decrypts with Contrasena, key imports, then signing and validity check. The
        /// first failure sets ErrorCod "1", logs ErrorMsj and leaves the remaining outputs empty.
        /// </summary>
        public void Sello(string strOriginal, string ArchivoCer, string Archivo_Key, string Contrasena, string ArchivoLog,
           out string SelloDigital, out string noCertificado, out string Certificado, out string ErrorCod, out string ErrorMsj)
        {
            SelloDigital = "";
            noCertificado = "";
            Certificado = "";

            ErrorCod = "0";
            ErrorMsj = "No hay error";

            // Every step is appended to ArchivoLog; logging failures are swallowed, so an
            // unwritable log never stops signing.
            EscribeArchivoLog(ArchivoLog, "     ");
            EscribeArchivoLog(ArchivoLog, "     ");
            EscribeArchivoLog(ArchivoLog, "    Inicia rutina de SELLO DIGITAL  ");

            string strSello = ArchivoCer;
            string strKey = Archivo_Key;
            string strPass = Contrasena;

            string ArchivoCertificado = strSello;
            string ArchivoKey = strKey;

            EscribeArchivoLog(ArchivoLog, "    ArchivoCertificado = " + ArchivoCertificado);
            EscribeArchivoLog(ArchivoLog, "    ArchivoKey         = " + ArchivoKey);
            // The password itself is never logged, only this mask.
            EscribeArchivoLog(ArchivoLog, "    PASSWORD KEY       = ********");

            System.IO.FileInfo fileinfo = new System.IO.FileInfo(ArchivoCertificado);
            System.IO.FileInfo fileinfo2 = new System.IO.FileInfo(ArchivoKey);

            EscribeArchivoLog(ArchivoLog, "        Valida que exista Archivo " + ArchivoCertificado);
            if (!fileinfo.Exists)
            {
                ErrorCod = "1";
                ErrorMsj = "No existe el archivo " + ArchivoCertificado;
                EscribeArchivoLog(ArchivoLog, "        " + ErrorMsj);
                
            }
            else
            {
                EscribeArchivoLog(ArchivoLog, "        Valida que exista Archivo " + ArchivoKey);
                if (!fileinfo2.Exists)
                {
                    ErrorCod = "1";
                    ErrorMsj = "No existe el archivo " + ArchivoKey;
                    EscribeArchivoLog(ArchivoLog, "        " + ErrorMsj);
                    
                }
                else
                {
                    EscribeArchivoLog(ArchivoLog, "        Crea las instancias de los 3 objetos ChilKat ");
                    Chilkat.PrivateKey prikey;
                    Chilkat.Cert cert;
                    Chilkat.Rsa rsa;

                    bool success;
                    prikey = new Chilkat.PrivateKey();
                    cert = new Chilkat.Cert();
                    rsa = new Chilkat.Rsa();

                    //  Llave de desbloqueo
                    EscribeArchivoLog(ArchivoLog, "    Desbloquea componente ");
                    // The literal is passed unchanged to the component's unlock call; a false
                    // result stops here.
                    success = rsa.UnlockComponent("CHILKAT-UNLOCK-CODE");
                    if (success != true)
                    {
                        ErrorCod = "1";
                        ErrorMsj = "No se pudo debloquear componente Chilkat RSA";
                        EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                    }
                    else
                    {
                        //  Cargar el certificado
                        EscribeArchivoLog(ArchivoLog, "    Load the Certificado ");
                        success = cert.LoadFromFile(ArchivoCertificado);
                        if (success != true)
                        {
                            ErrorCod = "1";
                            ErrorMsj = "No se pudo abrir el archivo certificado: " + ArchivoCertificado;
                            EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                        }
                        else
                        {

                            // Cargar la llave privada 
                            EscribeArchivoLog(ArchivoLog, "    Load the private key from an RSA PEM file:      ");
                            // The key file is opened as encrypted PKCS#8 with the password; a
                            // wrong password and an unreadable file give the same error message.
                            success = prikey.LoadPkcs8EncryptedFile(ArchivoKey, strPass);
                            if (success != true)
                            {
                                ErrorCod = "1";
                                ErrorMsj = "No se pudo abrir archivo KEY o contraseña invalida: " + ArchivoKey;
                                EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                            }
                            else
                            {

                                //  Obtener llave privada en formato XML
                                EscribeArchivoLog(ArchivoLog, "    Get the private key in XML format:     ");

                                string xmlKey;
                                xmlKey = prikey.GetXml();

                                // The key travels through its XML form from the PrivateKey object
                                // into the Rsa object that does the signing.
                                success = rsa.ImportPrivateKey(xmlKey);
                                if (success != true)
                                {
                                    ErrorCod = "1";
                                    ErrorMsj = "Problemas al importar la llave pribada al componente RSA";
                                    EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                                }
                                else
                                {
                                    EscribeArchivoLog(ArchivoLog, "    OpenSSL uses BigEndian byte ordering:     ");

                                    // Big-endian output, UTF-8 encoding of the string and base64
                                    // encoding of the signature must be set before SignStringENC,
                                    // which uses them.
                                    rsa.LittleEndian = (Boolean)false;
                                    rsa.Charset = "utf-8";
                                    rsa.EncodingMode = "base64";

                                    EscribeArchivoLog(ArchivoLog, "   CADENA ORIGINAL: " + strOriginal);

                                    // The signature is computed before the validity check, so
                                    // SelloDigital is already filled even when the certificate
                                    // then fails it; callers must check ErrorCod, not just the
                                    // signature.
                                    SelloDigital = rsa.SignStringENC(strOriginal, "SHA-256");
                                    EscribeArchivoLog(ArchivoLog, "    SelloDigital " + SelloDigital);




                                    EscribeArchivoLog(ArchivoLog, "    Valida Vigencia del Certificado     ");

                                    System.DateTime Inicia;
                                    System.DateTime Termina;
                                    System.DateTime DAmm;

                                    Inicia = cert.ValidFrom;
                                    Termina = cert.ValidTo;
                                    DAmm = System.DateTime.Now;

                                    EscribeArchivoLog(ArchivoLog, "     Inicia  Certificado ... " + Inicia.ToString());
                                    EscribeArchivoLog(ArchivoLog, "     Termina Certificado ... " + Termina.ToString());
                                    EscribeArchivoLog(ArchivoLog, "     Fecha actual ...... ... " + DAmm.ToString());

                                    // The current local time must fall strictly between ValidFrom
                                    // and ValidTo; a certificate not yet valid gets the same
                                    // "expired" message as one past its end.
                                    if (DAmm <= Inicia || DAmm >= Termina)
                                    {
                                        ErrorCod = "1";
                                        ErrorMsj = " El certificado de sell digital ya expiro (" + Inicia.ToString() + " -> " + Termina.ToString() + ")";
                                        EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);
                                    }
                                    else
                                    {
                                        // TimeSpan.Days truncates, so 10 days and 23 hours left
                                        // logs 10.
                                        System.TimeSpan dias = Termina - DAmm;

                                        int diasrestantes = dias.Days;

                                        EscribeArchivoLog(ArchivoLog, "     Dias para expirar el certificado " + diasrestantes.ToString());

                                        string noAprobacion = cert.SerialNumber;
                                        // Takes the characters at odd positions 1, 3, ... 39 of
                                        // the serial string, 20 characters in all. A serial
                                        // shorter than 40 characters throws
                                        // ArgumentOutOfRangeException, which this method does not
                                        // catch.
                                        noCertificado = noAprobacion.Substring(1, 1) + noAprobacion.Substring(3, 1) + noAprobacion.Substring(5, 1) + noAprobacion.Substring(7, 1) + noAprobacion.Substring(9, 1) + noAprobacion.Substring(11, 1) + noAprobacion.Substring(13, 1) + noAprobacion.Substring(15, 1) + noAprobacion.Substring(17, 1) + noAprobacion.Substring(19, 1) + noAprobacion.Substring(21, 1) + noAprobacion.Substring(23, 1) + noAprobacion.Substring(25, 1) + noAprobacion.Substring(27, 1) + noAprobacion.Substring(29, 1) + noAprobacion.Substring(31, 1) + noAprobacion.Substring(33, 1) + noAprobacion.Substring(35, 1) + noAprobacion.Substring(37, 1) + noAprobacion.Substring(39, 1);
                                        EscribeArchivoLog(ArchivoLog, "    noCertificado " + noCertificado);

                                        Certificado = cert.GetEncoded();
                                        EscribeArchivoLog(ArchivoLog, "    Certificado = " + Certificado);
                                        int longi = Certificado.Length;
                                        // The last two characters of the encoded certificate are
                                        // dropped; a string shorter than two characters would
                                        // throw.
                                        Certificado = Certificado.Substring(0, longi - 2);

                                        EscribeArchivoLog(ArchivoLog, "    Termina la rutina SELLO DIGITAL  ");
                                        EscribeArchivoLog(ArchivoLog, "    ");
                                        EscribeArchivoLog(ArchivoLog, "    ");
                                        EscribeArchivoLog(ArchivoLog, "    ");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same file, unlock, certificate and key checks as Sello, without signing, and
        /// returns the certificate number, validity dates and whole days left. The key file and
        /// password must be valid even though only certificate data is returned.
        /// </summary>
        public void NoCertificado(string ArchivoCer, string Archivo_Key, string Contrasena, string ArchivoLog,
           out string noCertificado, out  System.DateTime Inicia, out System.DateTime Termina, out int DiasVigencia,
           out string ErrorCod, out string ErrorMsj)
        {
            noCertificado = "";

            // Until the certificate loads, both dates hold the current time and DiasVigencia stays
            // 0, so on failure these outputs carry no certificate data.
            Inicia = System.DateTime.Now;
            Termina = System.DateTime.Now;
            DiasVigencia = 0;
            ErrorCod = "0";
            ErrorMsj = "No hay error";

            EscribeArchivoLog(ArchivoLog, "     ");
            EscribeArchivoLog(ArchivoLog, "    Inicia rutina de NoCertificado  ");

            string strSello = ArchivoCer;
            string strKey = Archivo_Key;
            string strPass = Contrasena;

            string ArchivoCertificado = strSello;
            string ArchivoKey = strKey;

            EscribeArchivoLog(ArchivoLog, "    ArchivoCertificado = " + ArchivoCertificado);
            EscribeArchivoLog(ArchivoLog, "    ArchivoKey         = " + ArchivoKey);

            System.IO.FileInfo fileinfo = new System.IO.FileInfo(ArchivoCertificado);
            System.IO.FileInfo fileinfo2 = new System.IO.FileInfo(ArchivoKey);

            EscribeArchivoLog(ArchivoLog, "        Valida que exista Archivo " + ArchivoCertificado);
            if (!fileinfo.Exists)
            {
                ErrorCod = "1";
                ErrorMsj = "No existe el archivo " + ArchivoCertificado;
                EscribeArchivoLog(ArchivoLog, "        " + ErrorMsj);

            }
            else
            {
                EscribeArchivoLog(ArchivoLog, "        Valida que exista Archivo " + ArchivoKey);
                if (!fileinfo2.Exists)
                {
                    ErrorCod = "1";
                    ErrorMsj = "No existe el archivo " + ArchivoKey;
                    EscribeArchivoLog(ArchivoLog, "        " + ErrorMsj);

                }
                else
                {
                    EscribeArchivoLog(ArchivoLog, "        Crea las instancias de los 3 objetos ChilKat ");
                    Chilkat.PrivateKey prikey;
                    Chilkat.Cert cert;
                    Chilkat.Rsa rsa;

                    bool success;
                    prikey = new Chilkat.PrivateKey();
                    cert = new Chilkat.Cert();
                    rsa = new Chilkat.Rsa();

                    //  Llave de desbloqueo
                    EscribeArchivoLog(ArchivoLog, "    Desbloquea componente ");
                    success = rsa.UnlockComponent("CHILKAT-UNLOCK-CODE");
                    if (success != true)
                    {
                        ErrorCod = "1";
                        ErrorMsj = "No se pudo debloquear componente Chilkat RSA";
                        EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                    }
                    else
                    {
                        //  Cargar el certificado
                        EscribeArchivoLog(ArchivoLog, "    Load the Certificado ");
                        success = cert.LoadFromFile(ArchivoCertificado);
                        if (success != true)
                        {
                            ErrorCod = "1";
                            ErrorMsj = "No se pudo abrir el archivo certificado: " + ArchivoCertificado;
                            EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                        }
                        else
                        {

                            // Cargar la llave privada 
                            EscribeArchivoLog(ArchivoLog, "    Load the private key from an RSA PEM file:      ");
                            // A wrong password fails the whole call here even though the key is
                            // not used afterwards.
                            success = prikey.LoadPkcs8EncryptedFile(ArchivoKey, strPass);
                            if (success != true)
                            {
                                ErrorCod = "1";
                                ErrorMsj = "No se pudo abrir archivo KEY o contraseña invalida: " + ArchivoKey;
                                EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                            }
                            else
                            {

                                //  Obtener llave privada en formato XML
                                EscribeArchivoLog(ArchivoLog, "    Get the private key in XML format:     ");

                                string xmlKey;
                                xmlKey = prikey.GetXml();

                                success = rsa.ImportPrivateKey(xmlKey);
                                if (success != true)
                                {
                                    ErrorCod = "1";
                                    ErrorMsj = "Problemas al importar la llave pribada al componente RSA";
                                    EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);

                                }
                                else
                                {
                                    EscribeArchivoLog(ArchivoLog, "    Valida Vigencia del Certificado     ");

                                    System.DateTime DAmm;

                                    // The dates are assigned before the validity test, so an
                                    // expired certificate still returns its real ValidFrom and
                                    // ValidTo with ErrorCod "1".
                                    Inicia = cert.ValidFrom;
                                    Termina = cert.ValidTo;
                                    DAmm = System.DateTime.Now;

                                    EscribeArchivoLog(ArchivoLog, "     Inicia  Certificado ... " + Inicia.ToString());
                                    EscribeArchivoLog(ArchivoLog, "     Termina Certificado ... " + Termina.ToString());
                                    EscribeArchivoLog(ArchivoLog, "     Fecha actual ...... ... " + DAmm.ToString());

                                    // Same strict window as Sello: now must be after ValidFrom and
                                    // before ValidTo.
                                    if (DAmm <= Inicia || DAmm >= Termina)
                                    {
                                        ErrorCod = "1";
                                        ErrorMsj = " El certificado de sell digital ya expiro (" + Inicia.ToString() + " -> " + Termina.ToString() + ")";
                                        EscribeArchivoLog(ArchivoLog, "    ERROR: " + ErrorMsj);
                                    }
                                    else
                                    {
                                         System.TimeSpan dias = Termina - DAmm;
                                        // Whole days left, truncated; e.g. 0 when less than 24
                                        // hours remain.
                                        DiasVigencia = dias.Days;

                                        EscribeArchivoLog(ArchivoLog, "     Dias para expirar el certificado " + DiasVigencia.ToString());

                                        string noAprobacion = cert.SerialNumber;
                                        // Same odd-position extraction as Sello, needing at least
                                        // 40 characters in the serial.
                                        noCertificado = noAprobacion.Substring(1, 1) + noAprobacion.Substring(3, 1) + noAprobacion.Substring(5, 1) + noAprobacion.Substring(7, 1) + noAprobacion.Substring(9, 1) + noAprobacion.Substring(11, 1) + noAprobacion.Substring(13, 1) + noAprobacion.Substring(15, 1) + noAprobacion.Substring(17, 1) + noAprobacion.Substring(19, 1) + noAprobacion.Substring(21, 1) + noAprobacion.Substring(23, 1) + noAprobacion.Substring(25, 1) + noAprobacion.Substring(27, 1) + noAprobacion.Substring(29, 1) + noAprobacion.Substring(31, 1) + noAprobacion.Substring(33, 1) + noAprobacion.Substring(35, 1) + noAprobacion.Substring(37, 1) + noAprobacion.Substring(39, 1);
                                        EscribeArchivoLog(ArchivoLog, "    noCertificado " + noCertificado);

                                        EscribeArchivoLog(ArchivoLog, "    Termina la rutina SELLO DIGITAL  ");
                                        EscribeArchivoLog(ArchivoLog, "    ");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any existing file with Mensaje encoded as UTF-8; exceptions are not caught and
        /// reach the caller.
        /// </summary>
        public void EscribeArchivoUTF8(string ArchSal, string Mensaje)
        {
            StreamWriter Archivo = new StreamWriter(ArchSal, false, System.Text.Encoding.UTF8);
            Archivo.Write(Mensaje);
            Archivo.Close();
        }

        /// <summary>
        /// Appends one line per call, opening and closing the file each time so nothing stays
        /// buffered between calls.
        /// </summary>
        public void EscribeArchivoLog(string ArchSal, string Mensaje)
        {
            // Escribe en Modo Append (Agrega al Final).
            try
            {
                // Append mode creates the file if it is missing; any error, such as a bad path or
                // a locked file, is ignored by the empty catch.
                FileStream f = new FileStream(ArchSal, FileMode.Append, FileAccess.Write);
                StreamWriter Archivo = new StreamWriter(f, System.Text.Encoding.UTF8);
                Archivo.WriteLine(Mensaje);

                Archivo.Close();
            }
            catch
            {
            }
        }

        #endregion

        #region "QR"
        /// <summary>
        /// Returns the bytes of pImagen in the format it was loaded with. The caller keeps
        /// ownership of the image, which is not disposed here.
        /// </summary>
        public byte[] ImageToByte(Image pImagen)
        {
            byte[] resultado = null;
            MemoryStream memoria = new MemoryStream();
            
            // RawFormat keeps the image's own encoding instead of converting it to another format.
            pImagen.Save(memoria, pImagen.RawFormat);
            // ToArray copies only the bytes written, not the unused capacity of the buffer.
            resultado = memoria.ToArray();
            // Closing after ToArray does not affect the returned array, which is a separate copy.
            memoria.Close();
            
            return resultado;
        }
        #endregion
    }
}
