using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Temporary folder per test and the JSON of a stamped invoice as the project reads it.
    /// </summary>
    static class Comun
    {
        public static string CarpetaTemporal()
        {
            // A GUID in the name keeps folders unique across tests and runs; nothing here deletes
            // them.
            string ruta = Path.Combine(Path.GetTempPath(), "cfdi_pruebas_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ruta);
            return ruta;
        }

        /// <summary>
        /// What the programs' app.config does: points the service settings at the stand-in server,
        /// which it starts.
        /// </summary>
        public static void Servidor()
        {
            // The server is started before its address is read into the settings.
            ServidorSAT.Servidor.Iniciar();
            // The Settings class of the Herramientas assembly is reached by reflection through its
            // static Default property. Values set through the SettingsBase indexer change only the
            // in-memory settings of this process, since Save is never called.
            var ajustes = (System.Configuration.SettingsBase)typeof(Herramientas.Validar).Assembly.GetType("Herramientas.Properties.Settings").GetProperty("Default").GetValue(null);
            ajustes["Herramientas_mx_gob_sat_facturaelectronica_consultaqr_ConsultaCFDIService"] = ServidorSAT.Servidor.Direccion + "ConsultaCFDIService.svc";
            ajustes["ListaEFOs"] = ServidorSAT.Servidor.Direccion + "cifras_sat/Documents/Listado_Completo_69-B.csv";
        }

        /// <summary>Points DataBase.conn at a new SQLite file and returns a conn over it.</summary>
        public static DataBase.conn BaseNueva()
        {
            // archivoConfiguracion is static, so the new file holds for the rest of the run until
            // the next call.
            DataBase.conn.archivoConfiguracion = Path.Combine(CarpetaTemporal(), "Configuracion.db");
            return new DataBase.conn();
        }

        /// <summary>
        /// Builds the JSON of a stamped invoice by concatenation, with attributes as @-keys and
        /// elements under their prefixed names. fecha is a date only: the invoice gets 10:00:00 on
        /// it and the stamp 10:05:00. SubTotal and Total both take total. Values are not escaped,
        /// so arguments must not contain quotes.
        /// </summary>
        public static string JsonFactura(string uuid, string tipo, string fecha, string total, string emisor = "AAA010101AAA", string receptor = "XAXX010101000")
        {
            return "{\"cfdi:Comprobante\":{\"@Version\":\"3.3\",\"@Fecha\":\"" + fecha + "T10:00:00\",\"@Moneda\":\"MXN\",\"@SubTotal\":\"" + total +
                "\",\"@Total\":\"" + total + "\",\"@TipoDeComprobante\":\"" + tipo + "\",\"@MetodoPago\":\"PUE\",\"@FormaPago\":\"01\",\"@LugarExpedicion\":\"64000\"," +
                "\"cfdi:Emisor\":{\"@Rfc\":\"" + emisor + "\",\"@Nombre\":\"EMISOR SA\",\"@RegimenFiscal\":\"601\"}," +
                "\"cfdi:Receptor\":{\"@Rfc\":\"" + receptor + "\",\"@Nombre\":\"RECEPTOR\",\"@UsoCFDI\":\"G03\"}," +
                "\"cfdi:Complemento\":{\"tfd:TimbreFiscalDigital\":{\"@UUID\":\"" + uuid + "\",\"@FechaTimbrado\":\"" + fecha + "T10:05:00\",\"@RfcProvCertif\":\"PAC010101AAA\",\"@SelloCFD\":\"abc\",\"@NoCertificadoSAT\":\"00001000000400000000\",\"@SelloSAT\":\"def\"}}}}";
        }
    }
}

namespace Tests
{
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Collections.Generic;

    /// <summary>
    /// CFDI 3.3 files and form driving: private fields and handlers by name, MessageBox closed from a timer.
    /// </summary>
    static class Cfdi
    {
        /// <summary>
        /// Declares the three prefixes Xml uses; pago10 is there so a payments complemento can be
        /// passed in without its own declaration.
        /// </summary>
        public const string Ns = "xmlns:cfdi=\"http://www.sat.gob.mx/cfd/3\" xmlns:tfd=\"http://www.sat.gob.mx/TimbreFiscalDigital\" xmlns:pago10=\"http://www.sat.gob.mx/Pagos\"";

        /// <summary>
        /// Returns a stamped CFDI 3.3 as text. Only the UUID, RFCs, Total, type, date, method,
        /// form, concepts and extra complement follow the arguments. SubTotal 100, the 16.00 VAT,
        /// series, folio and seals are fixed. The stamp date equals fecha, and complemento goes
        /// before the TimbreFiscalDigital.
        /// </summary>
        public static string Xml(string uuid, string emisor = "AAA010101AAA", string receptor = "XAXX010101000", string total = "116.00",
            string tipo = "I", string fecha = "2023-04-09T10:00:00", string metodo = "PUE", string forma = "01", string conceptos = null, string complemento = "")
        {
            // null gives one default product of 100. Any string replaces the whole content of
            // cfdi:Conceptos, so it must be well-formed and use the cfdi prefix.
            conceptos = conceptos ?? "<cfdi:Concepto ClaveProdServ=\"01010101\" Cantidad=\"1\" ClaveUnidad=\"H87\" Unidad=\"Pieza\" Descripcion=\"Producto de prueba\" ValorUnitario=\"100.00\" Importe=\"100.00\" />";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<cfdi:Comprobante " + Ns + " Version=\"3.3\" Serie=\"A\" Folio=\"15\" Fecha=\"" + fecha +
                "\" Sello=\"c2VsbG8=\" FormaPago=\"" + forma + "\" NoCertificado=\"30001000000400002434\" Certificado=\"Y2VydA==\" SubTotal=\"100.00\" Moneda=\"MXN\" Total=\"" + total +
                "\" TipoDeComprobante=\"" + tipo + "\" MetodoPago=\"" + metodo + "\" LugarExpedicion=\"64000\">" +
                "<cfdi:Emisor Rfc=\"" + emisor + "\" Nombre=\"EMISOR DE PRUEBA\" RegimenFiscal=\"601\" />" +
                "<cfdi:Receptor Rfc=\"" + receptor + "\" Nombre=\"RECEPTOR DE PRUEBA\" UsoCFDI=\"G03\" />" +
                "<cfdi:Conceptos>" + conceptos + "</cfdi:Conceptos>" +
                "<cfdi:Impuestos TotalImpuestosTrasladados=\"16.00\"><cfdi:Traslados><cfdi:Traslado Impuesto=\"002\" TipoFactor=\"Tasa\" TasaOCuota=\"0.160000\" Importe=\"16.00\" /></cfdi:Traslados></cfdi:Impuestos>" +
                "<cfdi:Complemento>" + complemento + "<tfd:TimbreFiscalDigital Version=\"1.1\" UUID=\"" + uuid + "\" FechaTimbrado=\"" + fecha +
                "\" RfcProvCertif=\"PAC010101AAA\" SelloCFD=\"c2VsbG8=\" NoCertificadoSAT=\"00001000000400000000\" SelloSAT=\"c2F0\" /></cfdi:Complemento></cfdi:Comprobante>";
        }

        public static string Escribir(string carpeta, string nombre, string contenido)
        {
            Directory.CreateDirectory(carpeta);
            string ruta = Path.Combine(carpeta, nombre);
            // UTF-8 without a byte order mark, so the file starts exactly with "<?xml", as
            // ClasesTests checks.
            File.WriteAllText(ruta, contenido, new System.Text.UTF8Encoding(false));
            return ruta;
        }

        /// <summary>
        /// Looks for the field on the runtime type, then on each base type, public or not, so
        /// private fields declared by a parent class are found. A name no class declares throws
        /// NullReferenceException once the walk passes object. A wrong T gives
        /// InvalidCastException.
        /// </summary>
        public static T Campo<T>(object objeto, string nombre)
        {
            for (Type tipo = objeto.GetType(); ; tipo = tipo.BaseType)
            {
                FieldInfo campo = tipo.GetField(nombre, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (campo != null)
                    return (T)campo.GetValue(objeto);
            }
        }

        public static void Texto(object form, string control, string texto)
        {
            // The control is found by its field name, not by its Name property.
            Campo<Control>(form, control).Text = texto;
        }

        /// <summary>
        /// Runs a handler of the form; every MessageBox (or other dialog form) it opens is closed from a
        /// timer and its text returned.
        /// </summary>
        public static List<string> Ejecutar(object form, string metodo, string guardarComo = null, Func<bool> terminado = null)
        {
            var mensajes = new List<string>();
            // A WinForms timer ticks on the UI thread only while messages are pumped. That happens
            // inside the modal loop of a MessageBox or ShowDialog the handler opens, or in the
            // DoEvents loop below, and it is how dialogs opened during a synchronous handler get
            // closed.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form abierta in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skips the form under test, non-modal forms, and forms already closed by an
                    // earlier tick.
                    if (abierta == form || !abierta.Modal || abierta.IsDisposed)
                        continue;
                    // A file dialog shows as a form whose private owner field holds the
                    // FileDialog. It is filled in and confirmed only when guardarComo is given;
                    // otherwise it is closed like any message.
                    FieldInfo dueno = abierta.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (dueno != null && dueno.GetValue(abierta) is FileDialog dialogo && guardarComo != null)
                    {
                        // Filter alternates description and pattern, so the pattern's index / 2 is
                        // the filter number. With "Excel|*.xls|PDF|*.pdf" and guardarComo "r.pdf",
                        // "*.pdf" sits at index 3, and 3 / 2 = 1. A missing pattern gives −1 / 2 =
                        // 0, the first filter.
                        int formato = Array.IndexOf(dialogo.Filter.Split('|'), "*" + Path.GetExtension(guardarComo)) / 2;
                        Campo<ComboBox>(dialogo, "fileTypeComboBox").SelectedIndex = Math.Max(formato, 0);
                        Campo<ComboBox>(dialogo, "fileNameComboBox").Text = guardarComo;
                        Campo<Button>(dialogo, "openSaveButton").PerformClick();
                        // A confirmed file dialog adds nothing to the messages.
                        continue;
                    }
                    // For any other modal form, its message text (or its type name) is recorded
                    // and the form closed.
                    mensajes.Add(TextoDe(abierta));
                    abierta.Close();
                }
            };
            timer.Start();
            try
            {
                Type tipo = form.GetType();
                // Walks from the runtime type up to the first class that itself declares the
                // method. A name no class declares throws NullReferenceException once the walk
                // passes object.
                while (tipo.GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) == null)
                    tipo = tipo.BaseType;
                // Called as an event handler with the form as sender and empty EventArgs, so the
                // method must take exactly those two parameters.
                tipo.GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Invoke(form, new object[] { form, EventArgs.Empty });
                // For handlers that finish later, messages are pumped until terminado returns true
                // or 60 seconds pass. A timeout returns silently with the messages gathered so
                // far.
                var limite = DateTime.Now.AddSeconds(60);
                while (terminado != null && !terminado() && DateTime.Now < limite)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            finally
            {
                // Stopped even if the handler throws, so no closer keeps ticking into later tests.
                timer.Stop();
                timer.Dispose();
            }
            return mensajes;
        }

        static string TextoDe(Form form)
        {
            FieldInfo texto = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            // Forms without a msgbox_text field are reported by their type name.
            return texto != null ? (string)texto.GetValue(form) : form.GetType().Name;
        }

        public static int ImagenesPdf(string archivo)
        {
            // Code page 28591 maps each byte to one character, so the binary PDF survives as a
            // string. Only /Subtype /Image entries visible in the raw bytes are counted, not those
            // inside compressed streams.
            string pdf = System.Text.Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(archivo));
            return System.Text.RegularExpressions.Regex.Matches(pdf, @"/Subtype\s*/Image").Count;
        }

        /// <summary>The text cells of an .xls sheet written by CrearExcel, by row and column.</summary>
        public static Dictionary<int, Dictionary<int, string>> LeerXls(string archivo)
        {
            var filas = new Dictionary<int, Dictionary<int, string>>();
            using (var lector = new BinaryReader(File.OpenRead(archivo)))
            {
                while (lector.BaseStream.Position < lector.BaseStream.Length)
                {
                    // Each record starts with a little-endian type and length of two bytes each,
                    // followed by that many bytes of body.
                    ushort tipo = lector.ReadUInt16(), largo = lector.ReadUInt16();
                    byte[] datos = lector.ReadBytes(largo);
                    // Only records of type 0x0204 are read; the rest are skipped by their length.
                    if (tipo != 0x0204)
                        continue;
                    // The body layout read here: bytes 0–1 row, 2–3 column, 6–7 text length, and
                    // the text from byte 8 in code page 1252. A later record for the same cell
                    // replaces the earlier one.
                    int fila = BitConverter.ToUInt16(datos, 0), columna = BitConverter.ToUInt16(datos, 2);
                    if (!filas.ContainsKey(fila))
                        filas[fila] = new Dictionary<int, string>();
                    filas[fila][columna] = System.Text.Encoding.GetEncoding(1252).GetString(datos, 8, BitConverter.ToUInt16(datos, 6));
                }
            }
            return filas;
        }

        /// <summary>The text drawn on every page of a PDF (literal strings of its content streams).</summary>
        public static string TextoPdf(string archivo)
        {
            var lector = new iTextSharp.text.pdf.PdfReader(archivo);
            var texto = new System.Text.StringBuilder();
            for (int pagina = 1; pagina <= lector.NumberOfPages; pagina++)
            {
                string contenido = System.Text.Encoding.GetEncoding(28591).GetString(lector.GetPageContent(pagina));
                // Matches parenthesized literal strings, where an escaped character such as \)
                // stays inside. Hex strings and unescaped nested parentheses are not handled. Only
                // \(, \) and \\ are unescaped; other escapes stay as written.
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(contenido, @"\(((?:\\.|[^\\)])*)\)"))
                    texto.Append(System.Text.RegularExpressions.Regex.Replace(m.Groups[1].Value, @"\\([()\\])", "$1"));
                // Strings within a page are joined with nothing between them, and each page ends
                // with a newline.
                texto.Append('\n');
            }
            lector.Close();
            return texto.ToString();
        }
    }
}
