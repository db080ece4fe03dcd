// Stand-in for ThoughtWorks.QRCode.Codec.QRCodeEncoder (not served here): hands on to QRCoder.
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public int QRCodeScale { get; set; } = 4;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;
        /// <summary>0 lets the encoder choose the smallest version that holds the text.</summary>
        public int QRCodeVersion { get; set; }
        public Color QRCodeBackgroundColor { get; set; } = Color.White;
        public Color QRCodeForegroundColor { get; set; } = Color.Black;

        /// <summary>
        /// QRCodeEncodeMode is ignored here and QRCoder picks the data mode, whereas the
        /// ThoughtWorks encoder encodes in the mode set.
        /// </summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            QRCodeGenerator.ECCLevel nivel = (QRCodeGenerator.ECCLevel)(int)QRCodeErrorCorrect;
            QRCodeData datos = new QRCodeGenerator().CreateQrCode(content, nivel, encoding is UTF8Encoding, false,
                QRCodeGenerator.EciMode.Default, QRCodeVersion == 0 ? -1 : QRCodeVersion);
            return new QRCoder.QRCode(datos).GetGraphic(QRCodeScale, QRCodeForegroundColor, QRCodeBackgroundColor, true);
        }
    }
}
