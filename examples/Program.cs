/*
 * A command-line demo that picks one routine from its first argument. database inserts a made-up
 * invoice row, and comprobante processes one XML file; both then print every stored row. pdf
 * prints crearPDF's result, or a fallback text when that result is null. cfdi builds an income
 * invoice and then a payment receipt in the given folder, stamping each one through Timbrar. It
 * then reads one XML back and renders the payment PDF, reusing a single CFDI_InfoGral value for
 * both documents.
 */
using System;
using System.Data;
using System.IO;
using CFDI_v33;

namespace Ejemplos
{
    /// <summary>
    /// One short example per library: Ejemplos.exe database | pdf <factura.xml> | comprobante <factura.xml> | cfdi <carpeta> [timbrado.xml]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // With no arguments the switch gets "" and falls to the usage line. The pdf,
            // comprobante and cfdi cases read args[1], so they need a second argument.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "database": BaseDeDatos(); break;
                case "pdf": Console.WriteLine(new Clases.generarPDF().crearPDF(args[1]) ?? "No se pudo generar el PDF"); break;
                case "comprobante": Comprobante(args[1]); break;
                case "cfdi": Cfdi(args[1], args.Length > 2 ? args[2] : null); break;
                default: Console.WriteLine("Uso: Ejemplos.exe database | pdf <factura.xml> | comprobante <factura.xml> | cfdi <carpeta> [timbrado.xml]"); break;
            }
        }

        // DataBase.conn: guarda una factura y la lista de nuevo.
        static void BaseDeDatos()
        {
            var db = new DataBase.conn();
            // The same uppercase GUID serves as the UUID and as the stored file name, for example
            // "<GUID>.xml".
            string uuid = Guid.NewGuid().ToString().ToUpper();
            db.insertarDato(uuid, "I", "116.00", "AAA010101AAA", "EMISOR SA", "XAXX010101000", "PUBLICO EN GENERAL", DateTime.Today.ToString("yyyy-MM-dd"), "Vigente", uuid + ".xml", "{}");
            // getFacturas returns the whole table, so rows from earlier runs are printed too.
            foreach (DataRow row in db.getFacturas().Rows)
                Console.WriteLine(row["UUID"] + " " + row["TipoDeComprobante"] + " " + row["Total"] + " " + row["EmisorRfc"] + " " + row["Status"]);
        }

        // Factura_Corporativa.Comprobantes: XML -> JSON -> base de datos, con su estado ante el SAT
        // (app.config apunta el servicio al servidor de prueba); el archivo se mueve a la carpeta de su tipo.
        static void Comprobante(string xml)
        {
            new Factura_Corporativa.Comprobantes().procesaComprobante(xml);
            // The listing shows every stored invoice, not just the one processed.
            foreach (DataRow row in new DataBase.conn().getFacturas().Rows)
                Console.WriteLine(row["UUID"] + " " + row["TipoDeComprobante"] + " " + row["Status"] + " " + row["Archivo"]);
        }
    
        // CFDI_v33.Controller: una factura y un recibo de pago generados, sellados, timbrados por el
        // PAC (servidor de prueba, app.config), leidos de nuevo y el PDF del pago, en <carpeta>.
        // Sin la licencia del sello el PAC no timbra; entonces se lee [timbrado.xml].
        static void Cfdi(string carpeta, string otroTimbrado)
        {
            // The certificate, key, XSLT and report files are read from a datos folder beside the
            // executable.
            string datos = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos");
            Directory.CreateDirectory(carpeta);
            var controlador = new Controller();

            var g = Vacio<Structuras.CFDI_InfoGral>();
            g.Version = "3.3"; g.Serie = "A"; g.Folio = "1"; g.Fecha = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            g.FormaPago = "01"; g.MetodoPago = "PUE"; g.Moneda = "MXN"; g.TipoCambio = 1; g.TipoDeComprobante = "I"; g.LugarExpedicion = "64000";
            g.Emisor_RFC = "AAA010101AAA"; g.Emisor_Nombre = "EMISOR DE PRUEBA SA DE CV"; g.Emisor_RegimenFiscal = "601";
            g.Receptor_RFC = "XAXX010101000"; g.Receptor_Nombre = "PUBLICO EN GENERAL"; g.Receptor_UsoCFDI = "G03";
            // The totals agree with the single concept: 100 × 0.16 = 16 IVA, and 100 + 16 = 116.
            g.Subtotal = 100; g.Total = 116; g.Impuestos_TotalTrasladaos = 16;
            g.ArchivoCer = Path.Combine(datos, "csd.cer"); g.ArchivoKey = Path.Combine(datos, "csd.key"); g.Contrasena = "12345678a";
            // The temporary-path field is given with a trailing separator, while the other paths
            // are full file names built with Path.Combine.
            g.ArchivoXslt = Path.Combine(datos, "cadenaoriginal.xslt"); g.RutaArchTmpCO = carpeta + Path.DirectorySeparatorChar;
            g.ArchXmlTmpCO = Path.Combine(carpeta, "temporal.xml"); g.ArchivoLog = Path.Combine(carpeta, "cfdi.log"); g.PACNombre = "PRUEBA";
            g.ArchXmlSinTimbre = Path.Combine(carpeta, "factura.xml");

            var concepto = Vacio<Structuras.CFDI_Conceptos>();
            concepto.ClaveProdServ = "84111506"; concepto.Cantidad = 1; concepto.ClaveUnidad = "E48"; concepto.Unidad = "Servicio";
            concepto.Descripcion = "Servicio de prueba"; concepto.ValorUnitario = 100; concepto.Importe = 100;
            concepto.Impuestos_Trasladados_IVA_Base = 100; concepto.Impuestos_Trasladados_IVA_Impuesto = "002"; concepto.Impuestos_Trasladados_IVA_TipoFactor = "Tasa";
            concepto.Impuestos_Trasladados_IVA_TasaOCuota = 0.16; concepto.Impuestos_Trasladados_IVA_Importe = 16;
            var traslado = new Structuras.CFDI_Impuestos_Traslados { Impuesto = "002", TipoFactor = "Tasa", TasaOCuota = 0.16, Importe = 16 };
            var conceptos = new[] { concepto };
            var traslados = new[] { traslado };
            var retenciones = new Structuras.CFDI_Impuestos_Retenciones[0];

            Console.WriteLine("GeneraXML: " + controlador.GeneraXML(g, conceptos, traslados, retenciones));
            // The stamped copy is written next to the unstamped factura.xml. Its QR image path
            // comes from Timbrar.
            Console.WriteLine("TimbraCFDI: " + Timbrar(g.ArchXmlSinTimbre, Path.Combine(carpeta, "factura_timbrada.xml")));

            // Recibo de pago de esa factura.
            g.TipoDeComprobante = "P"; g.Folio = "2"; g.Moneda = "XXX"; g.Subtotal = 0; g.Total = 0; g.Receptor_UsoCFDI = "P01";
            // g is reused for the payment, so the issuer, receiver, certificate and log settings
            // carry over. Only the fields set here change. FormaPago and MetodoPago are cleared to
            // "", matching what Vacio gives for unused texts.
            g.FormaPago = ""; g.MetodoPago = ""; g.ArchXmlSinTimbre = Path.Combine(carpeta, "pago.xml");
            var pagoConcepto = Vacio<Structuras.CFDI_Conceptos>();
            pagoConcepto.ClaveProdServ = "84111506"; pagoConcepto.Cantidad = 1; pagoConcepto.ClaveUnidad = "ACT"; pagoConcepto.Descripcion = "Pago";
            var pagos = new Structuras.CFDI_Pagos { Version = "1.0" };
            var pago = Vacio<Structuras.CFDI_Pago>();
            // Monto 116 matches the invoice total, and the related document pays ImpSaldoAnt 116
            // with ImpPagado 116, leaving 0.
            pago.IDPago = 1; pago.FechaPago = g.Fecha; pago.FormaDePagoP = "03"; pago.MonedaP = "MXN"; pago.Monto = 116;
            var documento = Vacio<Structuras.CFDI_PagoDocumentoRelacionado>();
            // IdDocumento is a fresh random GUID rather than the UUID of the invoice stamped
            // above.
            documento.IDPago = 1; documento.IdDocumento = Guid.NewGuid().ToString().ToUpper(); documento.Serie = "A"; documento.Folio = "1";
            documento.MonedaDR = "MXN"; documento.MetodoDePagoDR = "PPD"; documento.NumParcialidad = 1; documento.ImpSaldoAnt = 116; documento.ImpPagado = 116;
            var pagoConceptos = new[] { pagoConcepto };
            var listaPagos = new[] { pago };
            var documentos = new[] { documento };
            Console.WriteLine("GeneraXML_Pago: " + controlador.GeneraXML_Pago(g, pagoConceptos, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, pagos, listaPagos, documentos));
            string timbrado = Path.Combine(carpeta, "pago_timbrado.xml");
            string respuesta = Timbrar(g.ArchXmlSinTimbre, timbrado);
            Console.WriteLine("TimbraCFDI: " + respuesta);

            // If stamping answered "OK", the stamped pago_timbrado.xml is read. Otherwise the
            // optional second argument is used, and failing that the unstamped pago.xml.
            string leido = respuesta == "OK" ? timbrado : otroTimbrado ?? g.ArchXmlSinTimbre;
            var lg = Vacio<Structuras.CFDI_InfoGral>();
            // Each output array has 10 slots and is passed by ref, so LeeXML can fill or replace
            // it.
            var lConceptos = new Structuras.CFDI_Conceptos[10]; var lTraslados = new Structuras.CFDI_Impuestos_Traslados[10]; var lRetenciones = new Structuras.CFDI_Impuestos_Retenciones[10];
            var nomina = new Structuras.CFDI_Nomina(); var percepciones = new Structuras.CFDI_Nomina_Percepcion[10]; var deducciones = new Structuras.CFDI_Nomina_Deduccion[10];
            var otros = new Structuras.CFDI_Nomina_OtrosPagos[10]; var incapacidades = new Structuras.CFDI_Nomina_Incapacidades[10];
            var lPagos = new Structuras.CFDI_Pagos(); var lPago = new Structuras.CFDI_Pago[10]; var lDocumentos = new Structuras.CFDI_PagoDocumentoRelacionado[10];
            Console.WriteLine("LeeXML: " + controlador.LeeXML(leido, ref lg, ref lConceptos, ref lTraslados, ref lRetenciones, ref nomina, ref percepciones,
                ref deducciones, ref otros, ref incapacidades, ref lPagos, ref lPago, ref lDocumentos) + " UUID " + lg.DatosTimbrado_UUID + " emisor " + lg.Emisor_RFC);

            g.VizualizaPDF = "NO"; g.ArchivoPDF = Path.Combine(carpeta, "pago.pdf"); g.ArchivoRPT = Path.Combine(datos, "RecepcionPago.rpt");
            // The UUID read back from the XML is copied into g before the PDF call, so the PDF
            // uses whatever LeeXML found.
            g.ArchivoCBB = Path.Combine(carpeta, "pago_qr.png"); g.DatosTimbrado_UUID = lg.DatosTimbrado_UUID;
            Console.WriteLine("GeneraPDF_RecepcionPago: " + controlador.GeneraPDF_RecepcionPago(g, pagoConceptos, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, pagos, listaPagos, documentos) + " " + g.ArchivoPDF);
        }

        static string Timbrar(string sinTimbre, string conTimbre)
        {
            // The QR image path sits beside the stamped XML: factura_timbrada.xml gives
            // factura_timbrada.png.
            return Controller.TimbraCFDI(sinTimbre, conTimbre, Path.ChangeExtension(conTimbre, ".png"), "AAA010101AAA", "EMPRESA", "PRUEBA",
                "usuario", "contrasena", "12345678a", "", "", "", "PRUEBAS", "", "");
        }

        // Las estructuras traen sus textos en null; Controller espera "" en los que no se usan.
        static T Vacio<T>() where T : struct
        {
            // The struct is boxed first, because FieldInfo.SetValue on an unboxed T would change
            // only a temporary boxed copy and the "" values would be lost.
            object valor = new T();
            // GetFields returns public fields only, and just those of type string are set. Numeric
            // and other fields keep their defaults.
            foreach (var campo in typeof(T).GetFields())
                if (campo.FieldType == typeof(string))
                    campo.SetValue(valor, "");
            return (T)valor;
        }
    }
}
