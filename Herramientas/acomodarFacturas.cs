using System;
using System.IO;

namespace Herramientas
{
    /// <summary>
    /// Same as ordenarFacturas, into year, month and issuer RFC folders taken from the comprobante's
    /// Fecha and Emisor.
    /// </summary>
    public class acomodarFacturas : ordenarFacturas
    {
        public acomodarFacturas()
        {
            this.groupBox1.Text = "Ordenar facturas por año, mes y RFC del emisor";
            this.Name = "acomodarFacturas";
            this.Text = "Ordenar Facturas Nuevo";
        }

        protected override string carpetaDestino(string Archivo)
        {
            string Rfc = leerComprobante(Archivo, out DateTime fecha);
            return Path.Combine(fecha.ToString("yyyy"), fecha.ToString("MM"), Rfc);
        }
    }
}
