// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program, not on these machines):
// the members the hub calls. Workbooks.Open reads the text file into cells by the given
// delimiter, one row per line, as Excel does with a delimited text file; a .csv file, as in Excel,
// is read as comma-separated values whatever the format and delimiter given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            Encoding codificacion = Origin is XlPlatform plataforma && plataforma == XlPlatform.xlWindows ? Encoding.GetEncoding(1252) : Encoding.UTF8;
            bool csv = Path.GetExtension(Filename).Equals(".csv", StringComparison.OrdinalIgnoreCase);
            var filas = new List<string[]>();
            foreach (string linea in File.ReadAllLines(Filename, codificacion))
                filas.Add(csv ? Regex.Matches(linea, "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)").Cast<Match>().Select(m => m.Value.Trim('"').Replace("\"\"", "\"")).ToArray()
                              : linea.Split(((string)Delimiter)[0]));
            while (filas.Count > 0 && string.Join("", filas[filas.Count - 1]) == "")
                filas.RemoveAt(filas.Count - 1);
            return new Workbook(new Worksheet(filas));
        }
    }

    public class Workbook
    {
        public Sheets Worksheets { get; }

        public Workbook(Worksheet hoja)
        {
            Worksheets = new Sheets(hoja);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets
    {
        private readonly Worksheet hoja;

        public Sheets(Worksheet hoja)
        {
            this.hoja = hoja;
        }

        public object this[object indice] => hoja;
    }

    public class Worksheet
    {
        public Range UsedRange { get; }

        public Worksheet(List<string[]> filas)
        {
            UsedRange = new Range(filas, null);
        }
    }

    /// <summary>A range of the sheet, or (with a value) one of its cells.</summary>
    public class Range
    {
        private readonly List<string[]> filas;

        public object Value { get; }

        public Range(List<string[]> filas, object valor)
        {
            this.filas = filas;
            Value = valor;
        }

        public Rows Rows => new Rows(filas.Count);

        public Cells Cells => new Cells(filas);
    }

    public class Rows
    {
        public int Count { get; }

        public Rows(int cuenta)
        {
            Count = cuenta;
        }
    }

    public class Cells
    {
        private readonly List<string[]> filas;

        public Cells(List<string[]> filas)
        {
            this.filas = filas;
        }

        /// <summary>Row and column start at 1; an empty cell has no value.</summary>
        public Range this[int fila, int columna]
        {
            get
            {
                string[] celdas = filas[fila - 1];
                string valor = columna <= celdas.Length ? celdas[columna - 1] : "";
                return new Range(filas, valor == "" ? null : valor);
            }
        }
    }
}
