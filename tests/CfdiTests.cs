using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using CFDI_v33;
using Xunit;

namespace Tests
{
    /// <summary>CFDI_v33.Controller as a caller uses it, with the stand-in PAC. The sealing licence is opened per test.</summary>
    public class CfdiTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test, since xUnit builds a new instance of the class per test.
        /// Every output goes here (unstamped and stamped XML, log, QR, PDFs), so tests never read
        /// one another's files.
        /// </summary>
        readonly string carpeta = Comun.CarpetaTemporal();
        /// <summary>
        /// Fixtures beside the test assembly: the certificate and key, a second expired pair, the
        /// original-string XSLT and the .rpt reports.
        /// </summary>
        readonly string datos = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos");
        readonly Controller controlador = new Controller();
        /// <summary>
        /// Assigned in the constructor. The array is readonly but its struct elements are not:
        /// conceptos[0].Field = value writes into the array slot itself, which is how the first
        /// test adds a retention.
        /// </summary>
        readonly Structuras.CFDI_Conceptos[] conceptos;
        /// <summary>
        /// The invoice-level VAT: rate 0.16 over the subtotal of 100 gives 16. That is the same
        /// value as g.Impuestos_TotalTrasladaos and the concept's own VAT import.
        /// </summary>
        readonly Structuras.CFDI_Impuestos_Traslados[] traslados = { new Structuras.CFDI_Impuestos_Traslados { Impuesto = "002", TipoFactor = "Tasa", TasaOCuota = 0.16, Importe = 16 } };
        /// <summary>
        /// No invoice-level retentions; the retention that one test needs is set on the concept
        /// instead.
        /// </summary>
        readonly Structuras.CFDI_Impuestos_Retenciones[] retenciones = new Structuras.CFDI_Impuestos_Retenciones[0];
        /// <summary>
        /// A struct, so every Controller call gets a copy, and the copy later held in Leido.g is
        /// independent of this one.
        /// </summary>
        Structuras.CFDI_InfoGral g;

        public CfdiTests()
        {
            Comun.Servidor();
            // Opens the static sealing licence flag. Without it GeneraXML still answers OK but
            // leaves Sello empty, as SinLicenciaNoSellaYElPacRechaza shows.
            Chilkat.Rsa.Desbloqueado = true;
            // Starts from a struct whose every public string field is "", so fields this test
            // never sets are empty strings rather than null.
            g = Vacio<Structuras.CFDI_InfoGral>();
            // Fecha is local time without zone, in the 3.3 pattern, set five minutes back from
            // now.
            g.Version = "3.3"; g.Serie = "A"; g.Folio = "7"; g.Fecha = DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-ddTHH:mm:ss");
            g.FormaPago = "01"; g.MetodoPago = "PUE"; g.Moneda = "MXN"; g.TipoCambio = 1; g.TipoDeComprobante = "I"; g.LugarExpedicion = "64000";
            g.Emisor_RFC = "AAA010101AAA"; g.Emisor_Nombre = "EMISOR DE PRUEBA SA DE CV"; g.Emisor_RegimenFiscal = "601";
            g.Receptor_RFC = "XAXX010101000"; g.Receptor_Nombre = "PUBLICO EN GENERAL"; g.Receptor_UsoCFDI = "G03";
            // Subtotal 100 plus 16 of transferred VAT gives the Total of 116 that the read-back
            // test expects.
            g.Subtotal = 100; g.Total = 116; g.Impuestos_TotalTrasladaos = 16;
            // The key password; the same value is passed again in Timbrar and to
            // Utilerias.NoCertificado.
            g.ArchivoCer = Path.Combine(datos, "csd.cer"); g.ArchivoKey = Path.Combine(datos, "csd.key"); g.Contrasena = "12345678a";
            // RutaArchTmpCO is given as a folder with a trailing separator, while the entries
            // beside it are full file paths.
            g.ArchivoXslt = Path.Combine(datos, "cadenaoriginal.xslt"); g.RutaArchTmpCO = carpeta + Path.DirectorySeparatorChar;
            g.ArchXmlTmpCO = Path.Combine(carpeta, "temporal.xml"); g.ArchivoLog = Path.Combine(carpeta, "cfdi.log"); g.PACNombre = "PRUEBA";
            g.ArchXmlSinTimbre = Path.Combine(carpeta, "sintimbre.xml");
            var concepto = Vacio<Structuras.CFDI_Conceptos>();
            concepto.ClaveProdServ = "84111506"; concepto.Cantidad = 1; concepto.ClaveUnidad = "E48"; concepto.Unidad = "Servicio";
            // Quantity 1 × 100 gives Importe 100; the VAT base of 100 × 0.16 gives the concept's
            // 16.
            concepto.Descripcion = "Servicio de prueba"; concepto.ValorUnitario = 100; concepto.Importe = 100;
            concepto.Impuestos_Trasladados_IVA_Base = 100; concepto.Impuestos_Trasladados_IVA_Impuesto = "002"; concepto.Impuestos_Trasladados_IVA_TipoFactor = "Tasa";
            concepto.Impuestos_Trasladados_IVA_TasaOCuota = 0.16; concepto.Impuestos_Trasladados_IVA_Importe = 16;
            conceptos = new[] { concepto };
        }

        /// <summary>
        /// Closes the licence flag again after each test. The flag is static, so leaving it open
        /// would carry into whatever runs next in the same process.
        /// </summary>
        public void Dispose()
        {
            Chilkat.Rsa.Desbloqueado = false;
        }

        /// <summary>
        /// Boxes the new struct once and sets the fields on that box, because FieldInfo.SetValue on
        /// an unboxed struct would change only a temporary boxed copy. Only the public string
        /// fields change; numbers, dates and arrays keep their defaults.
        /// </summary>
        static T Vacio<T>() where T : struct
        {
            object valor = new T();
            foreach (var campo in typeof(T).GetFields())
                if (campo.FieldType == typeof(string))
                    campo.SetValue(valor, "");
            return (T)valor;
        }

        /// <summary>
        /// Stamps the file the last GeneraXML call wrote. It stores the stamped XML at timbrado and
        /// the QR image at the same path with .png. The Controller's answer is returned as is:
        /// "OK", or an error text such as the "ERROR 302" of the unsealed case.
        /// </summary>
        string Timbrar(string timbrado)
        {
            return Controller.TimbraCFDI(g.ArchXmlSinTimbre, timbrado, Path.ChangeExtension(timbrado, ".png"), "AAA010101AAA", "EMPRESA", "PRUEBA",
                "usuario", "contrasena", "12345678a", "", "", "", "PRUEBAS", "", "");
        }

        /// <summary>
        /// Holds every ref argument of LeeXML, so a test can check any part after one read. Each
        /// array starts with five default entries; these tests read back at most three.
        /// </summary>
        class Leido
        {
            public Structuras.CFDI_InfoGral g = new Structuras.CFDI_InfoGral();
            public Structuras.CFDI_Conceptos[] conceptos = new Structuras.CFDI_Conceptos[5];
            public Structuras.CFDI_Impuestos_Traslados[] traslados = new Structuras.CFDI_Impuestos_Traslados[5];
            public Structuras.CFDI_Impuestos_Retenciones[] retenciones = new Structuras.CFDI_Impuestos_Retenciones[5];
            public Structuras.CFDI_Nomina nomina = new Structuras.CFDI_Nomina();
            public Structuras.CFDI_Nomina_Percepcion[] percepciones = new Structuras.CFDI_Nomina_Percepcion[5];
            public Structuras.CFDI_Nomina_Deduccion[] deducciones = new Structuras.CFDI_Nomina_Deduccion[5];
            public Structuras.CFDI_Nomina_OtrosPagos[] otros = new Structuras.CFDI_Nomina_OtrosPagos[5];
            public Structuras.CFDI_Nomina_Incapacidades[] incapacidades = new Structuras.CFDI_Nomina_Incapacidades[5];
            public Structuras.CFDI_Pagos pagos = new Structuras.CFDI_Pagos();
            public Structuras.CFDI_Pago[] pago = new Structuras.CFDI_Pago[5];
            public Structuras.CFDI_PagoDocumentoRelacionado[] documentos = new Structuras.CFDI_PagoDocumentoRelacionado[5];
            public string resultado;
        }

        /// <summary>
        /// resultado keeps the status string of LeeXML, which the tests compare with "OK" before
        /// trusting the other fields.
        /// </summary>
        Leido Leer(string archivo)
        {
            var l = new Leido();
            l.resultado = controlador.LeeXML(archivo, ref l.g, ref l.conceptos, ref l.traslados, ref l.retenciones, ref l.nomina, ref l.percepciones,
                ref l.deducciones, ref l.otros, ref l.incapacidades, ref l.pagos, ref l.pago, ref l.documentos);
            return l;
        }

        [Fact]
        public void FacturaSelladaTimbradaYLeida()
        {
            // A 10% ISR retention over a base of 100, so its import is 100 × 0.10 = 10, asserted
            // again after the read-back.
            conceptos[0].Impuestos_Retenidos_ISR_Base = 100; conceptos[0].Impuestos_Retenidos_ISR_Impuesto = "001";
            conceptos[0].Impuestos_Retenidos_ISR_TipoFactor = "Tasa"; conceptos[0].Impuestos_Retenidos_ISR_TasaOCuota = 0.10; conceptos[0].Impuestos_Retenidos_ISR_Importe = 10;
            Assert.Equal("OK", controlador.GeneraXML(g, conceptos, traslados, retenciones));

            // The seal verifies with the certificate over the original string of the saved XML.
            var xml = new XmlDocument();
            xml.Load(g.ArchXmlSinTimbre);
            XmlElement raiz = xml.DocumentElement;
            // The serial of csd.cer, as written by GeneraXML.
            Assert.Equal("30001000000400002434", raiz.GetAttribute("NoCertificado"));
            // The certificate travels base64-encoded inside the XML; its public key verifies the
            // seal below.
            var certificado = new X509Certificate2(Convert.FromBase64String(raiz.GetAttribute("Certificado")));
            var xslt = new XslCompiledTransform();
            xslt.Load(g.ArchivoXslt);
            var cadena = new StringWriter();
            // Rebuilds the original string with the same XSLT the Controller was given. Its start
            // ||3.3|A|7| comes from the Version, Serie and Folio set in the constructor.
            xslt.Transform(xml, null, cadena);
            Assert.StartsWith("||3.3|A|7|", cadena.ToString());
            // The seal must be an RSA PKCS#1 v1.5 signature over SHA-256 of the UTF-8 bytes of
            // that string, so any change to the XML after sealing makes this fail.
            Assert.True(((RSA)certificado.PublicKey.Key).VerifyData(Encoding.UTF8.GetBytes(cadena.ToString()), Convert.FromBase64String(raiz.GetAttribute("Sello")),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            string timbrado = Path.Combine(carpeta, "timbrado.xml");
            Assert.Equal("OK", Timbrar(timbrado));
            // The QR image that Timbrar asks for must exist and hold data.
            Assert.True(new FileInfo(Path.ChangeExtension(timbrado, ".png")).Length > 0);

            Leido l = Leer(timbrado);
            Assert.Equal("OK", l.resultado);
            Assert.Equal(ServidorSAT.Registro.Todos().Find(c => c.Uuid == l.g.DatosTimbrado_UUID).Emisor, l.g.Emisor_RFC);
            Assert.Equal(116, l.g.Total);
            Assert.Equal("Servicio de prueba", l.conceptos[0].Descripcion);
            Assert.Equal(16, l.traslados[0].Importe);
            Assert.Equal(10, l.conceptos[0].Impuestos_Retenidos_ISR_Importe);
        }

        [Fact]
        public void SinLicenciaNoSellaYElPacRechaza()
        {
            Chilkat.Rsa.Desbloqueado = false;
            Assert.Equal("OK", controlador.GeneraXML(g, conceptos, traslados, retenciones));
            Assert.Contains("No se pudo debloquear componente Chilkat RSA", File.ReadAllText(g.ArchivoLog));
            var xml = new XmlDocument();
            xml.Load(g.ArchXmlSinTimbre);
            Assert.Equal("", xml.DocumentElement.GetAttribute("Sello"));
            Assert.Equal("ERROR 302: El CFDI no esta sellado.", Timbrar(Path.Combine(carpeta, "timbrado.xml")));
        }

        [Fact]
        public void ReciboDePagoTimbradoLeidoYSuPdf()
        {
            // A payment receipt: type P, currency XXX, zero totals, use P01, and no payment form
            // or method.
            g.TipoDeComprobante = "P"; g.Moneda = "XXX"; g.Subtotal = 0; g.Total = 0; g.Receptor_UsoCFDI = "P01"; g.FormaPago = ""; g.MetodoPago = "";
            var concepto = Vacio<Structuras.CFDI_Conceptos>();
            concepto.ClaveProdServ = "84111506"; concepto.Cantidad = 1; concepto.ClaveUnidad = "ACT"; concepto.Descripcion = "Pago";
            var pagos = new Structuras.CFDI_Pagos { Version = "1.0" };
            var listaPagos = new Structuras.CFDI_Pago[2];
            for (int p = 0; p < 2; p++)
            {
                listaPagos[p] = Vacio<Structuras.CFDI_Pago>();
                // Monto = 116 × (2 − p), so payment 1 is 232 and payment 2 is 116, the values read
                // back below.
                listaPagos[p].IDPago = p + 1; listaPagos[p].FechaPago = g.Fecha; listaPagos[p].FormaDePagoP = "03"; listaPagos[p].MonedaP = "MXN"; listaPagos[p].Monto = 116 * (2 - p);
            }
            var documentos = new Structuras.CFDI_PagoDocumentoRelacionado[3];
            for (int d = 0; d < 3; d++)
            {
                documentos[d] = Vacio<Structuras.CFDI_PagoDocumentoRelacionado>();
                // Documents 1 and 2 belong to payment 1 and document 3 to payment 2. Each
                // payment's amount is therefore 116 times its number of documents.
                documentos[d].IDPago = d < 2 ? 1 : 2; documentos[d].IdDocumento = "DOC-PAGADO-" + (d + 1); documentos[d].Serie = "A"; documentos[d].Folio = (d + 1).ToString();
                documentos[d].MonedaDR = "MXN"; documentos[d].MetodoDePagoDR = "PPD"; documentos[d].NumParcialidad = 1; documentos[d].ImpSaldoAnt = 116; documentos[d].ImpPagado = 116;
            }
            var conceptosPago = new[] { concepto };

            // The receipt carries no taxes, so an empty transfers array is passed.
            Assert.Equal("OK", controlador.GeneraXML_Pago(g, conceptosPago, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, pagos, listaPagos, documentos));
            string timbrado = Path.Combine(carpeta, "pago.xml");
            Assert.Equal("OK", Timbrar(timbrado));
            Leido l = Leer(timbrado);
            Assert.Equal("OK", l.resultado);
            Assert.Equal(new[] { 232.0, 116 }, new[] { l.pago[0].Monto, l.pago[1].Monto });
            Assert.Equal(new[] { "DOC-PAGADO-1", "DOC-PAGADO-2", "DOC-PAGADO-3" }, new[] { l.documentos[0].IdDocumento, l.documentos[1].IdDocumento, l.documentos[2].IdDocumento });

            string reporte = Path.Combine(carpeta, "RecepcionPago.rpt");
            File.Copy(Path.Combine(datos, "RecepcionPago.rpt"), reporte);
            // The PDF settings are set on the read copy; ArchivoLog reuses the log that
            // GeneraXML_Pago wrote to.
            l.g.ArchivoRPT = reporte; l.g.ArchivoLog = g.ArchivoLog; l.g.ArchivoCBB = Path.Combine(carpeta, "qr.png");
            l.g.VizualizaPDF = "NO"; l.g.ArchivoPDF = Path.Combine(carpeta, "pago.pdf"); l.g.DatosComerciales_rreferencia = "Frente al parque";
            Assert.Equal("OK", controlador.GeneraPDF_RecepcionPago(l.g, conceptosPago, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, l.pagos, l.pago, l.documentos));
            string texto = Cfdi.TextoPdf(l.g.ArchivoPDF);
            Assert.Contains("FacturaG (1)", texto);
            Assert.Contains("Pago (3)", texto);
            Assert.Contains("DocRelacionados (3)", texto);
            Assert.Contains("DOC-PAGADO-3", texto);
            // Spaces and line breaks are removed before comparing, since the text comes back in
            // separate pieces whose joins vary.
            Assert.Contains("rreferencia:Frentealparque", texto.Replace("\n", "").Replace(" ", ""));
            Assert.Contains(l.g.DatosTimbrado_UUID, texto.Replace("\n", ""));

            // Printing mode: ArchivoPDF holds the printer name, and the output is looked for as a
            // PDF of that name in the test folder. This second call passes the payments and
            // documents built above, not those read back.
            l.g.VizualizaPDF = "IMPRESORA"; l.g.ArchivoPDF = "Impresora_de_prueba"; l.g.Copias = 1;
            Assert.Equal("OK", controlador.GeneraPDF_RecepcionPago(l.g, conceptosPago, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, l.pagos, listaPagos, documentos));
            Assert.Contains("DOC-PAGADO-1", Cfdi.TextoPdf(Path.Combine(carpeta, "Impresora_de_prueba.pdf")));
        }

        [Fact]
        public void NominaTimbradaLeidaYSuPdf()
        {
            // A payroll: Subtotal 5000 less Descuento 500 gives Total 4500, with no payment form.
            g.TipoDeComprobante = "N"; g.MetodoPago = "PUE"; g.FormaPago = ""; g.Subtotal = 5000; g.Total = 4500; g.Descuento = 500;
            g.Receptor_RFC = "CACX7605101P8"; g.Receptor_Nombre = "EMPLEADO DE PRUEBA"; g.Receptor_UsoCFDI = "P01";
            var concepto = Vacio<Structuras.CFDI_Conceptos>();
            concepto.ClaveProdServ = "84111505"; concepto.Cantidad = 1; concepto.ClaveUnidad = "ACT"; concepto.Descripcion = "Pago de nómina";
            concepto.ValorUnitario = 5000; concepto.Importe = 5000; concepto.Descuento = 500;
            var nomina = Vacio<Structuras.CFDI_Nomina>();
            nomina.Version = "1.2"; nomina.TipoNomina = "O"; nomina.FechaPago = "2021-01-16"; nomina.FechaInicialPago = "2021-01-01"; nomina.FechaFinalPago = "2021-01-15";
            // TotalDeducciones 500 is the ISR 400 plus the IMSS 100 built below; TotalPercepciones
            // 5000 equals the single salary perception.
            nomina.NumDiasPagados = 15; nomina.TotalPercepciones = 5000; nomina.TotalDeducciones = 500;
            nomina.Receptor_CURP = "CACX760510MGTSHC04";
            nomina.Receptor_TipoContrato = "01"; nomina.Receptor_TipoRegimen = "02"; nomina.Receptor_NumEmpleado = "15"; nomina.Receptor_PeriodicidadPago = "04"; nomina.Receptor_ClaveEntFed = "NLE";
            nomina.Percepciones_TotalSueldos = 5000; nomina.Percepciones_TotalGravado = 5000; nomina.Deducciones_TotalImpuestosRetenidos = 400; nomina.Deducciones_TotalOtrasDeducciones = 100;
            var percepcion = Vacio<Structuras.CFDI_Nomina_Percepcion>();
            percepcion.TipoPercepcion = "001"; percepcion.Clave = "001"; percepcion.Concepto = "Sueldo"; percepcion.ImporteGravado = 5000;
            var deduccion = Vacio<Structuras.CFDI_Nomina_Deduccion>();
            deduccion.TipoDeduccion = "002"; deduccion.Clave = "002"; deduccion.Concepto = "ISR"; deduccion.Importe = 400;
            var imss = Vacio<Structuras.CFDI_Nomina_Deduccion>();
            imss.TipoDeduccion = "001"; imss.Clave = "001"; imss.Concepto = "IMSS"; imss.Importe = 100;
            var conceptosNomina = new[] { concepto };
            // ISR comes first, so deducciones[0] read back must be 400.
            var deducciones = new[] { deduccion, imss };
            var percepciones = new[] { percepcion };
            var incapacidades = new Structuras.CFDI_Nomina_Incapacidades[0];

            // No transfers and no incapacities; empty arrays are passed rather than null.
            Assert.Equal("OK", controlador.GeneraXML_Nomina(g, conceptosNomina, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, nomina, deducciones, percepciones, incapacidades));
            string timbrado = Path.Combine(carpeta, "nomina.xml");
            Assert.Equal("OK", Timbrar(timbrado));
            Leido l = Leer(timbrado);
            Assert.Equal("OK", l.resultado);
            Assert.Equal(5000, l.nomina.TotalPercepciones);
            Assert.Equal("Sueldo", l.percepciones[0].Concepto);
            Assert.Equal(400, l.deducciones[0].Importe);

            l.g.ArchivoRPT = Path.Combine(datos, "Nomina.rpt"); l.g.ArchivoLog = g.ArchivoLog; l.g.ArchivoCBB = Path.Combine(carpeta, "qr.png");
            l.g.VizualizaPDF = "NO"; l.g.ArchivoPDF = Path.Combine(carpeta, "nomina.pdf");
            // Set only on the read copy, so finding 30000 in the PDF shows it is taken from the
            // structure passed in.
            l.g.DatosComerciales_rreferencia = "Frente al parque"; l.nomina.SeparacionIndemnizacion_TotalPagado = 30000;
            // The deductions and perceptions passed are the test's own arrays, not those LeeXML
            // filled.
            Assert.Equal("OK", controlador.GeneraPDF_Nomina(l.g, conceptosNomina, new Structuras.CFDI_Impuestos_Traslados[0], retenciones, l.nomina, deducciones, percepciones, incapacidades));
            string texto = Cfdi.TextoPdf(l.g.ArchivoPDF);
            Assert.Contains("Nomina (1)", texto);
            Assert.Contains("NominaPyD (2)", texto);
            Assert.Contains("ConceptoD: IMSS", texto);
            Assert.Contains("ConceptoP: Sueldo", texto);
            Assert.Contains("CACX7605101P8", texto);
            string plano = texto.Replace("\n", "").Replace(" ", "");
            Assert.Contains("rreferencia:Frentealparque", plano);
            Assert.Contains("FechaPago:2021-01-16", plano);
            Assert.Contains("SeparacionIndemnizacion_TotalPagado:30000", plano);
        }

        [Fact]
        public void CertificadoYSusErrores()
        {
            var u = new Utilerias();
            // codigo "0" marks success. The fixture certificate runs from 2020 to 2040, so more
            // than a year of validity remains.
            u.NoCertificado(g.ArchivoCer, g.ArchivoKey, "12345678a", g.ArchivoLog, out string numero, out DateTime inicia, out DateTime termina, out int dias, out string codigo, out string mensaje);
            Assert.Equal("0", codigo);
            Assert.Equal("30001000000400002434", numero);
            Assert.Equal(2020, inicia.Year);
            Assert.Equal(2040, termina.Year);
            Assert.True(dias > 365);

            // Seals a fixed string and returns only the message, the part each error case below
            // compares.
            string Sello(string cer, string key, string clave)
            {
                u.Sello("||cadena||", cer, key, clave, g.ArchivoLog, out string s, out string n, out string c, out string cod, out string msj);
                return msj;
            }
            // A missing file gives a message with its full path, for the certificate as for the
            // key.
            Assert.Equal("No existe el archivo " + Path.Combine(datos, "no.cer"), Sello(Path.Combine(datos, "no.cer"), g.ArchivoKey, "12345678a"));
            Assert.Equal("No existe el archivo " + Path.Combine(datos, "no.key"), Sello(g.ArchivoCer, Path.Combine(datos, "no.key"), "12345678a"));
            // A wrong password fails at opening the key.
            Assert.StartsWith("No se pudo abrir archivo KEY o contraseña invalida", Sello(g.ArchivoCer, g.ArchivoKey, "otra"));
            // The expired pair; the expected message begins with a space and is compared as is.
            Assert.StartsWith(" El certificado de sell digital ya expiro", Sello(Path.Combine(datos, "vencido.cer"), Path.Combine(datos, "vencido.key"), "12345678a"));

            // A missing XSLT makes GeneraXML answer with the error text of its step 040 instead of
            // "OK".
            g.ArchivoXslt = Path.Combine(carpeta, "no.xslt");
            Assert.StartsWith("ERROR en el Paso (040)", controlador.GeneraXML(g, conceptos, traslados, retenciones));
        }
    }
}
