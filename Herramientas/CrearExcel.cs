using System;
using System.IO;
using System.Text;

namespace Herramientas
{
    /// <summary>
    /// Writes one worksheet as an .xls file (BIFF records: BOF, one LABEL per cell, EOF), which
    /// Excel and LibreOffice open. Cells are text; row and column start at 0.
    /// </summary>
    public class CrearExcel
    {
        private readonly BinaryWriter writer;
        private static readonly Encoding codificacion = Encoding.GetEncoding(1252);

        public CrearExcel(Stream stream)
        {
            writer = new BinaryWriter(stream);
        }

        private void escribirRegistro(ushort tipo, params ushort[] valores)
        {
            writer.Write(tipo);
            writer.Write((ushort)(valores.Length * 2));
            foreach (ushort valor in valores)
                writer.Write(valor);
        }

        public void BeginWrite()
        {
            escribirRegistro(0x0809, 0, 0x0010, 0, 0);
        }

        public void WriteCell(int row, int col, string text)
        {
            byte[] bytes = codificacion.GetBytes(text ?? "");
            int largo = Math.Min(bytes.Length, 255);
            writer.Write((ushort)0x0204);
            writer.Write((ushort)(8 + largo));
            writer.Write((ushort)row);
            writer.Write((ushort)col);
            writer.Write((ushort)0);
            writer.Write((ushort)largo);
            writer.Write(bytes, 0, largo);
        }

        public void EndWrite()
        {
            escribirRegistro(0x000A);
            writer.Flush();
        }
    }
}
