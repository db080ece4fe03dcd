// Stand-in for iTextSharp.tool.xml.XMLWorkerHelper (itextsharp.xmlworker, not served here):
// hands the XHTML on to the HtmlWorker of the served iTextSharp.LGPLv2.Core, so the page becomes PDF content.
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace iTextSharp.tool.xml
{
    public class XMLWorkerHelper
    {
        public static XMLWorkerHelper GetInstance()
        {
            return new XMLWorkerHelper();
        }

        public void ParseXHtml(PdfWriter writer, Document doc, TextReader reader)
        {
            foreach (IElement elemento in HtmlWorker.ParseToList(reader, new StyleSheet()))
                doc.Add(elemento);
        }
    }
}
