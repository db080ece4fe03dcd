/*
 * Stamps an unsigned CFDI XML through a remote stamping web service and, on success, saves the
 * stamped XML and a QR image built from it. The unsigned file is read as UTF-8 and sent with the
 * caller's credentials, with PAC and Ambiente upper-cased and trimmed. A reply starting with
 * "ERROR" goes straight back to the caller and no file is written. Otherwise the reply is saved,
 * reloaded as XML to read the seal, total, both RFCs and UUID, and these are encoded into a bitmap
 * at FileCBBQR before returning "OK".
 */
using System;
using System.Text;

namespace CFDI_v33
{
    public partial class Controller
    {
        public static string TimbraCFDI( string FileXmlSinTimbre, string FileXmlConTimbre, string FileCBBQR, 
            string RFC, string Empresa, string PAC, string UserWS, string PasswordWS, string PassKeyPrivada, string Token, 
            string Cuenta, string Sistema, string Ambiente, string VerCteTimbrado, string Reserva)
        {

            // The whole unsigned document is held in memory as one string, because the service
            // takes XML text rather than a path.
            System.IO.StreamReader sr = new System.IO.StreamReader(FileXmlSinTimbre,System.Text.Encoding.UTF8);
            string XmlSinTimbre = sr.ReadToEnd();
            sr.Close();


            SrvTimbradoProd.TimbrarXML ws = new SrvTimbradoProd.TimbrarXML();
            String Timbrado;

            Timbrado = ws.TimbrarCFDI(XmlSinTimbre, RFC, Empresa, PAC.ToUpper().Trim(), UserWS, PasswordWS, PassKeyPrivada, Token, Cuenta, Sistema, Ambiente.ToUpper().Trim(), VerCteTimbrado, "");

            // Only the first five characters are compared, so any reply beginning with ERROR is
            // treated as a failure and returned unchanged.
            if (Timbrado.Substring(0, 5) == "ERROR")
            {
                
                return Timbrado;
            }
            else
            {
                // se escribe el archivo xml timbrado
                System.IO.StreamWriter sw = new System.IO.StreamWriter(FileXmlConTimbre, false, System.Text.Encoding.UTF8);
                sw.Write(Timbrado);
                sw.Close();

                //crear el codigo QR
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                // The saved file is read back, so the QR data comes from exactly what was written
                // to disk.
                xdoc.Load(FileXmlConTimbre);
                String QR_Url = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx";

                System.Xml.XmlNodeList nodeList = xdoc.GetElementsByTagName("cfdi:Comprobante");
                // Item(0) takes the first matching element, and attribute names are
                // case-sensitive, so Sello, Total, Rfc and UUID must appear with this exact
                // casing.
                String Sello = nodeList.Item(0).Attributes["Sello"].Value.ToString();
                String Total = nodeList.Item(0).Attributes["Total"].Value.ToString();

                System.Xml.XmlNodeList nodeList2 = xdoc.GetElementsByTagName("cfdi:Emisor");
                String RFC_E = nodeList2.Item(0).Attributes["Rfc"].Value.ToString();

                System.Xml.XmlNodeList nodeList3 = xdoc.GetElementsByTagName("cfdi:Receptor");
                String RFC_R = nodeList3.Item(0).Attributes["Rfc"].Value.ToString();

                System.Xml.XmlNodeList nodeList4 = xdoc.GetElementsByTagName("tfd:TimbreFiscalDigital");
                // The stamp element exists only in the stamped reply, which is why these values
                // are read after stamping.
                String UUID = nodeList4.Item(0).Attributes["UUID"].Value.ToString();

                // Joins the verification address with stamp ID, issuer, receiver, total and the
                // seal's last 8 characters as query parameters.
                String CadQR = QR_Url + "?&id=" + UUID + "&re=" + RFC_E + "&rr=" + RFC_R + "&tt=" + Total + "&fe=" + Sello.Substring(Sello.Length - 8, 8);

                // For example, a seal ending in "AbCd1234" contributes fe=AbCd1234 to the QR text.
                int bgcolor_int;
                int forecolor_int;
                ThoughtWorks.QRCode.Codec.QRCodeEncoder encoder;

                // A previous QR image is removed first; if the delete fails, the error is ignored
                // and Save below attempts to write over the file.
                if (System.IO.File.Exists(FileCBBQR))
                {
                    try
                    {
                        System.IO.File.Delete(FileCBBQR);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // Opaque white background and opaque black modules.
                bgcolor_int = System.Drawing.Color.FromArgb(255, 255, 255, 255).ToArgb();
                forecolor_int = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();

                encoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
                // Byte mode with ASCII encoding stores each URL character as one byte.
                encoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                encoder.QRCodeScale = 9;
                encoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
                encoder.QRCodeVersion = 0;
                encoder.QRCodeBackgroundColor = System.Drawing.Color.FromArgb(bgcolor_int);
                encoder.QRCodeForegroundColor = System.Drawing.Color.FromArgb(forecolor_int);
                // The bitmap is disposed once it has been saved to FileCBBQR.
                using (System.Drawing.Bitmap qr = encoder.Encode(CadQR, System.Text.Encoding.ASCII)) qr.Save(FileCBBQR);

                return "OK";
            }
        }
    }
}
