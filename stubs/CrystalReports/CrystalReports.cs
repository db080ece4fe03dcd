// Stand-in for the Crystal Reports engine (CrystalDecisions.*, a report renderer, not served
// here): the members Controller calls. It does not draw the .rpt layout; Export writes a PDF that
// lists the data source's tables and rows, and PrintToPrinter (a printer is a device) writes that
// same rendering to "<printer name>.pdf" beside the .rpt file.
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using CrystalDecisions.Shared;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace CrystalDecisions.Shared
{
    public enum ExportDestinationType { NoDestination, DiskFile }
    public enum ExportFormatType { NoFormat, PortableDocFormat }
    public enum PrinterDuplex { Default, Simplex, Horizontal, Vertical }

    public class DiskFileDestinationOptions
    {
        public string DiskFileName { get; set; }
    }

    public class PdfRtfWordFormatOptions { }

    public class PrintLayoutSettings { }

    public class ExportOptions
    {
        public ExportDestinationType ExportDestinationType { get; set; }
        public ExportFormatType ExportFormatType { get; set; }
        public object DestinationOptions { get; set; }
        public object FormatOptions { get; set; }
    }
}

namespace CrystalDecisions.ReportSource
{
    class Reservado { }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class PrintOptions
    {
        public bool DissociatePageSizeAndPrinterPaperSize { get; set; }
        public PrinterDuplex PrinterDuplex { get; set; }
    }

    public class ReportDocument
    {
        private string reporte;
        private DataSet datos;

        public ExportOptions ExportOptions { get; } = new ExportOptions();
        public PrintOptions PrintOptions { get; } = new PrintOptions();

        public void Load(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Load report failed.", filename);
            reporte = Path.GetFullPath(filename);
        }

        public void SetDataSource(DataSet dataSet)
        {
            datos = dataSet;
        }

        public void Export()
        {
            // Export here always writes the listing PDF to DiskFileName and ignores
            // ExportFormatType and ExportDestinationType, whereas Crystal Reports exports the
            // laid-out report in the chosen format to the chosen destination.
            Escribir(((DiskFileDestinationOptions)ExportOptions.DestinationOptions).DiskFileName);
        }

        public void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool reformatReportPageSettings, PrintLayoutSettings layoutSettings)
        {
            // The page settings, reformat flag, layout settings and PrintOptions are all ignored
            // here, while Crystal Reports applies them when it prints.
            Escribir(Path.Combine(Path.GetDirectoryName(reporte), printerSettings.PrinterName + ".pdf"));
        }

        public void Close() { }

        private void Escribir(string archivo)
        {
            using (FileStream salida = new FileStream(archivo, FileMode.Create))
            {
                Document documento = new Document(PageSize.A4, 20f, 20f, 20f, 20f);
                PdfWriter.GetInstance(documento, salida);
                documento.Open();
                documento.Add(new Paragraph(Path.GetFileName(reporte), FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 12)));
                Font letra = FontFactory.GetFont(FontFactory.HELVETICA, 7);
                foreach (DataTable tabla in datos.Tables)
                {
                    documento.Add(new Paragraph(tabla.TableName + " (" + tabla.Rows.Count + ")", FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 9)));
                    foreach (DataRow fila in tabla.Rows)
                    {
                        var valores = tabla.Columns.Cast<DataColumn>().Where(c => fila[c] != DBNull.Value && fila[c].ToString() != "")
                            .Select(c => c.ColumnName + ": " + (fila[c] is byte[] imagen ? "[imagen " + imagen.Length + " bytes]" : fila[c].ToString()));
                        documento.Add(new Paragraph(string.Join("; ", valores), letra));
                    }
                }
                documento.Close();
            }
        }
    }
}
