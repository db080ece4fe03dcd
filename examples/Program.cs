using System;
using System.Data;

namespace Ejemplos
{
    /// <summary>
    /// One short example per library: Ejemplos.exe database | pdf <factura.xml> | comprobante <factura.xml>
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "database": BaseDeDatos(); break;
                case "pdf": Console.WriteLine(new Clases.generarPDF().crearPDF(args[1]) ?? "No se pudo generar el PDF"); break;
                case "comprobante": Comprobante(args[1]); break;
                default: Console.WriteLine("Uso: Ejemplos.exe database | pdf <factura.xml> | comprobante <factura.xml>"); break;
            }
        }

        // DataBase.conn: guarda una factura y la lista de nuevo.
        static void BaseDeDatos()
        {
            var db = new DataBase.conn();
            string uuid = Guid.NewGuid().ToString().ToUpper();
            db.insertarDato(uuid, "I", "116.00", "AAA010101AAA", "EMISOR SA", "XAXX010101000", "PUBLICO EN GENERAL", DateTime.Today.ToString("yyyy-MM-dd"), "Vigente", uuid + ".xml", "{}");
            foreach (DataRow row in db.getFacturas().Rows)
                Console.WriteLine(row["UUID"] + " " + row["TipoDeComprobante"] + " " + row["Total"] + " " + row["EmisorRfc"] + " " + row["Status"]);
        }

        // Factura_Corporativa.Comprobantes: XML -> JSON -> base de datos, con su estado ante el SAT
        // (app.config apunta el servicio al servidor de prueba); el archivo se mueve a la carpeta de su tipo.
        static void Comprobante(string xml)
        {
            new Factura_Corporativa.Comprobantes().procesaComprobante(xml);
            foreach (DataRow row in new DataBase.conn().getFacturas().Rows)
                Console.WriteLine(row["UUID"] + " " + row["TipoDeComprobante"] + " " + row["Status"] + " " + row["Archivo"]);
        }
    }
}
