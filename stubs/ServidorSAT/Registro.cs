// Stand-in server (see Program.cs): the record of CFDIs that the services answer from, the files
// shipped in Datos/cfdi plus what the PAC stand-in stamps (Registro/ beside the program).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ServidorSAT
{
    public class Cfdi
    {
        public string Uuid, Emisor, Receptor, Tipo;
        public decimal Total;
        public DateTime Fecha;
        public string Archivo;
    }

    public static class Registro
    {
        public static readonly string Carpeta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datos");
        public static readonly string Timbrados = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registro");
        static readonly XNamespace cfdi = "http://www.sat.gob.mx/cfd/3";
        static readonly XNamespace tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";

        public static List<Cfdi> Todos()
        {
            var archivos = Directory.GetFiles(Path.Combine(Carpeta, "cfdi"), "*.xml").ToList();
            if (Directory.Exists(Timbrados))
                archivos.AddRange(Directory.GetFiles(Timbrados, "*.xml"));
            var lista = new List<Cfdi>();
            foreach (string archivo in archivos)
            {
                XElement raiz = XDocument.Load(archivo).Root;
                XElement timbre = raiz.Descendants(tfd + "TimbreFiscalDigital").FirstOrDefault();
                if (timbre == null)
                    continue;
                lista.Add(new Cfdi
                {
                    Uuid = (string)timbre.Attribute("UUID"),
                    Emisor = (string)raiz.Element(cfdi + "Emisor").Attribute("Rfc"),
                    Receptor = (string)raiz.Element(cfdi + "Receptor").Attribute("Rfc"),
                    Tipo = (string)raiz.Attribute("TipoDeComprobante"),
                    Total = decimal.Parse((string)raiz.Attribute("Total"), CultureInfo.InvariantCulture),
                    Fecha = DateTime.Parse((string)raiz.Attribute("Fecha"), CultureInfo.InvariantCulture),
                    Archivo = archivo
                });
            }
            return lista;
        }

        public static Cfdi Buscar(string uuid)
        {
            return Todos().FirstOrDefault(c => string.Equals(c.Uuid, uuid, StringComparison.OrdinalIgnoreCase));
        }

        public static void Agregar(string uuid, string xml)
        {
            Directory.CreateDirectory(Timbrados);
            File.WriteAllText(Path.Combine(Timbrados, uuid + ".xml"), xml);
        }
    }
}
