/*
 * Turns a folder tree of invoice XML files, read through their cfdi, tfd and pago10 elements, into
 * PDFs, each written beside its XML. The process button walks every nested subfolder and then the
 * chosen folder itself, and passes each XML that has no PDF yet to crearPDF. crearPDF reads the
 * invoice attributes in one forward pass and builds table rows for concepts and related payment
 * documents. It then saves a QR code as a temporary image in the chosen folder, fills an embedded
 * HTML template by text replacement and converts the result to PDF with iTextSharp. The folder and
 * logo paths are stored only in the two read-only text boxes: the selection buttons fill them, and
 * crearPDF reads them on each call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using System.Xml;

using QRCoder;
using Syncfusion.Windows.Forms.Tools;

namespace Herramientas
{
    public partial class GenerarPDF : Form
    {
        /// <summary>
        /// Builds the controls declared below and wires the button and check box handlers. The logo
        /// group starts hidden and stays hidden until chkLogo is checked.
        /// </summary>
        public GenerarPDF() { InitializeComponent(); }
        /// <summary>
        /// Control fields created and laid out by InitializeComponent. Of these, txtPath and
        /// txtLogotipo are the only place the chosen folder and logo paths are kept between clicks.
        /// </summary>
        private AutoLabel autoLabel1;
        private TextBoxExt txtPath;
        private Label label1;
        private GroupBox groupBox1;
        private Label lblMensaje;
        private GroupBox panelLogotipo;
        private TextBoxExt txtLogotipo;
        private Label label2;
        private CheckBox chkLogo;
        private Panel panel1;
        private Button btnSeleccionar;
        private Button btnLogotipo;
        private Button btnProcesar;
        private Button btnRemoverImagen;

        /// <summary>
        /// Lets the user pick the folder to process. Only a true result from the dialog replaces
        /// txtPath, so cancelling keeps the previous folder. The status label is cleared in both
        /// cases.
        /// </summary>
        private void btnSeleccionar_Click(object sender, EventArgs e)
        {
            SeleccionarCarpeta carpeta = new SeleccionarCarpeta();
            carpeta.Title = "Seleccione carpeta";

            if(carpeta.ShowDialog(IntPtr.Zero))
            {
                txtPath.Text = carpeta.FileName;
            }

            lblMensaje.Text = "";
        }

        /// <summary>
        /// GetDirectories with AllDirectories returns every nested subfolder at any depth but not
        /// the chosen folder itself. That is why the chosen folder's own XML files are handled by
        /// the second loop, after all subfolders are done.
        /// </summary>
        private void btnProcesar_Click(object sender, EventArgs e)
        {
            string directorio = txtPath.Text.Trim();
            lblMensaje.Text = "Generando PDFs";

            // A path that is empty or only whitespace becomes empty after Trim and ends here with
            // a prompt, before any disk access.
            if(String.IsNullOrEmpty(directorio) == false)
            {
                string[] subdirectorys = Directory.GetDirectories(directorio, "*", SearchOption.AllDirectories);
                int subdirectoriosCnt = subdirectorys.Count();

                for(int i = 0; i < subdirectoriosCnt; i++)
                {
                    foreach(var fl in Directory.EnumerateFiles(subdirectorys[i], "*.xml"))
                    {
                        // The PDF takes the XML's name with the extension ".pdf", next to it.
                        string fileName = Path.ChangeExtension(fl, ".pdf");

                        // XML files that already have a PDF are skipped, so a rerun only fills
                        // gaps; to rebuild a PDF, delete it first. A file whose crearPDF failed
                        // has no PDF and is therefore tried again.
                        if(File.Exists(fileName) == false)
                            this.crearPDF(fl);
                    }
                }
                
                // Same rule for the XML files directly inside the chosen folder.
                foreach(var fl in Directory.EnumerateFiles(directorio, "*.xml"))
                {
                    string fileName = Path.ChangeExtension(fl, ".pdf");

                    if(File.Exists(fileName) == false)
                        this.crearPDF(fl);
                }

                // Reached once every file has been tried, because crearPDF catches and reports its
                // own errors instead of throwing.
                lblMensaje.Text = "";
                MessageBox.Show("Proceso terminado");
            }
            else
            {
                MessageBox.Show("Debe de seleccionar la ruta primero");
                return;
            }
        }

        /// <summary>
        /// Builds the PDF beside the XML. Any exception ends this file only: it is reported, no PDF
        /// is written, and the file is tried again on the next run because its PDF is still
        /// missing.
        /// </summary>
        private void crearPDF(string archivo)
        {
            try
            {
                // Each field starts as an empty string. A field whose element never appears in the
                // XML stays empty, while one whose element appears without the attribute becomes
                // null. logoTipo is read from the text box on every call, so a logo change between
                // runs applies to later files.
                string version = "", folio = "", serie = "", fecha = "", lugarExpedicion = "", tipoComprobante = "", logoTipo = txtLogotipo.Text.Trim();
                string rfcEmisor = "", nombreEmisor = "", regimenFiscal = "", rfcReceptor = "", nombreReceptor = "", residenciaFiscal = "";
                string usoCFDI = "", numeroRegIdTrib = "", moneda = "", formaPago = "", tipoCambio = "", condicionesDePago = "", confirmacion = "";
                string metodoPago = "", subTotal = "", descuento = "", iva = "", ieps = "", total = "", tipoRelacion = "", cfdiRelacionado = "";
                string numeroSerieCertificado = "", fechaTimbre = "", UUID = "", selloDigital = "", selloSAT = "";
                string ImagenQr = "";
                // conceptos and doctosRel collect finished table row markup, which is inserted
                // into the template as is.
                string conceptos = "", doctosRel = "";
                                    
                string nombreArchivoPDF = Path.ChangeExtension(archivo, ".pdf");

                // One forward pass over every element. The start tag's full prefixed name picks
                // which fields to read, and elements with any other name are skipped. Because
                // matching is on the literal prefix, a file that binds these namespaces to other
                // prefixes yields empty fields.
                using(XmlReader xmlFactura = XmlReader.Create(archivo))
                {
                    while(xmlFactura.Read())
                    {
                        if(xmlFactura.IsStartElement())
                        {
                            switch(xmlFactura.Name)
                            {
                                // Where two spellings are handled, the lowercase attribute is
                                // tried first and the capitalized one only when it is absent.
                                // Example: a root with Folio="12" and no folio gives folio = "12".
                                // Attributes read under a single spelling come back null when
                                // missing.
                                case "cfdi:Comprobante":
                                    folio = (xmlFactura["folio"] == null ? xmlFactura["Folio"] : xmlFactura["folio"]);
                                    serie = (xmlFactura["serie"] == null ? xmlFactura["Serie"] : xmlFactura["serie"]);
                                    lugarExpedicion = xmlFactura["LugarExpedicion"];
                                    fecha = (xmlFactura["fecha"] == null ? xmlFactura["Fecha"] : xmlFactura["fecha"]);
                                    tipoComprobante = (xmlFactura["tipoDeComprobante"] == null ? xmlFactura["TipoDeComprobante"] : xmlFactura["tipoDeComprobante"]);
                                    moneda = xmlFactura["Moneda"];
                                    formaPago = (xmlFactura["formaDePago"] == null ? xmlFactura["FormaPago"] : xmlFactura["formaDePago"]);
                                    metodoPago = (xmlFactura["metodoDePago"] == null ? xmlFactura["MetodoPago"] : xmlFactura["metodoDePago"]);
                                    subTotal = (xmlFactura["subTotal"] == null ? xmlFactura["SubTotal"] : xmlFactura["subTotal"]);
                                    total = (xmlFactura["total"] == null ? xmlFactura["Total"] : xmlFactura["total"]);
                                    version = (xmlFactura["version"] == null ? xmlFactura["Version"] : xmlFactura["version"]);
                                    descuento = (xmlFactura["descuento"] == null ? xmlFactura["Descuento"] : xmlFactura["descuento"]);
                                    tipoCambio = xmlFactura["TipoCambio"];
                                    condicionesDePago = xmlFactura["CondicionesDePago"];
                                    confirmacion = xmlFactura["Confirmacion"];
                                    break;
                                case "cfdi:CfdiRelacionados":
                                    tipoRelacion = xmlFactura["TipoRelacion"];
                                    break;
                                // Each CfdiRelacionado overwrites the previous one, so with
                                // several related documents only the last UUID read reaches the
                                // PDF.
                                case "cfdi:CfdiRelacionado":
                                    cfdiRelacionado = xmlFactura["UUID"];
                                    break;
                                case "cfdi:Emisor":
                                    rfcEmisor = (xmlFactura["rfc"] == null ? xmlFactura["Rfc"] : xmlFactura["rfc"]);
                                    nombreEmisor = (xmlFactura["nombre"] == null ? xmlFactura["Nombre"] : xmlFactura["nombre"]);
                                    regimenFiscal = xmlFactura["RegimenFiscal"];
                                    break;
                                case "cfdi:Receptor":
                                    rfcReceptor = (xmlFactura["rfc"] == null ? xmlFactura["Rfc"] : xmlFactura["rfc"]);
                                    nombreReceptor = (xmlFactura["nombre"] == null ? xmlFactura["Nombre"] : xmlFactura["nombre"]);
                                    usoCFDI = xmlFactura["UsoCFDI"];
                                    residenciaFiscal = xmlFactura["ResidenciaFiscal"];
                                    numeroRegIdTrib = xmlFactura["NumRegIdTrib"];
                                    break;
                                // Read after cfdi:Emisor, so when this element is present its
                                // Regimen replaces the RegimenFiscal attribute taken from the
                                // issuer.
                                case "cfdi:RegimenFiscal":
                                    regimenFiscal = xmlFactura["Regimen"];
                                    break;
                                // Each concept becomes one nine-cell table row, appended in
                                // document order. Missing product, identification and unit codes
                                // become empty cells and a missing discount becomes "0". The unit
                                // price, discount and amount cells get a "$" prefix span.
                                case "cfdi:Concepto":
                                    conceptos += "<tr>";
                                    string cveProd = (xmlFactura["ClaveProdServ"] == null ? "" : xmlFactura["ClaveProdServ"]);
                                    string noIdentificacion = (xmlFactura["NoIdentificacion"] == null ? "" : xmlFactura["NoIdentificacion"]);
                                    string cantidad = (xmlFactura["cantidad"] == null ? xmlFactura["Cantidad"] : xmlFactura["cantidad"]);
                                    string cveUnidad = (xmlFactura["ClaveUnidad"] == null ? "" : xmlFactura["ClaveUnidad"]);
                                    string unidad = (xmlFactura["unidad"] == null ? xmlFactura["Unidad"] : xmlFactura["unidad"]);
                                    string descripcion = (xmlFactura["descripcion"] == null ? xmlFactura["Descripcion"] : xmlFactura["descripcion"]);

                                    // Without this, the Escape calls below would turn each "<br>"
                                    // into text that shows up literally in the cell.
                                    descripcion = descripcion.Replace("<br>", " ");

                                    string valorUnitario = (xmlFactura["valorUnitario"] == null ? xmlFactura["ValorUnitario"] : xmlFactura["valorUnitario"]);
                                    string xmlDescuento = (xmlFactura["Descuento"] == null ? "0" : xmlFactura["Descuento"]);
                                    string importe = (xmlFactura["importe"] == null ? xmlFactura["Importe"] : xmlFactura["importe"]);

                                    conceptos += "<td><span>" + SecurityElement.Escape(cveProd) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(noIdentificacion) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(cantidad) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(cveUnidad) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(unidad) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(descripcion) + "</span></td>";
                                    conceptos += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(valorUnitario) + "</span></td>";
                                    conceptos += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(xmlDescuento) + "</span></td>";
                                    conceptos += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(importe) + "</span></td>";
                                    conceptos += "</tr>";
                                    break;
                                // Every cfdi:Impuestos start tag overwrites both totals, so the
                                // values come from the last such element in document order. One
                                // that lacks these attributes sets both to null.
                                case "cfdi:Impuestos":
                                    iva = (xmlFactura["totalImpuestosTrasladados"] == null ? xmlFactura["TotalImpuestosTrasladados"] : xmlFactura["totalImpuestosTrasladados"]);
                                    ieps = (xmlFactura["totalImpuestosRetenidos"] == null ? xmlFactura["TotalImpuestosRetenidos"] : xmlFactura["totalImpuestosRetenidos"]);
                                    break;
                                // The UUID read here is also used in the QR text.
                                case "tfd:TimbreFiscalDigital":
                                    UUID = xmlFactura["UUID"];
                                    fechaTimbre = xmlFactura["FechaTimbrado"];
                                    numeroSerieCertificado = (xmlFactura["noCertificadoSAT"] == null ? xmlFactura["NoCertificadoSAT"] : xmlFactura["noCertificadoSAT"]);
                                    selloDigital = (xmlFactura["selloCFD"] == null ? xmlFactura["SelloCFD"] : xmlFactura["selloCFD"]);
                                    selloSAT = (xmlFactura["selloSAT"] == null ? xmlFactura["SelloSAT"] : xmlFactura["selloSAT"]);
                                    break;
                                // Each related document of a payment becomes one nine-cell row.
                                // Any missing attribute becomes an empty cell instead of null.
                                case "pago10:DoctoRelacionado":
                                    string S_Serie = (xmlFactura["Serie"] == null ? "" : xmlFactura["Serie"]);
                                    string S_Folio = (xmlFactura["Folio"] == null ? "" : xmlFactura["Folio"]);
                                    string S_NumeroParcialidad = (xmlFactura["NumParcialidad"] == null ? "" : xmlFactura["NumParcialidad"]);
                                    string S_ImporteSaldoAnt = (xmlFactura["ImpSaldoAnt"] == null ? "" : xmlFactura["ImpSaldoAnt"]);
                                    string S_ImportePagado = (xmlFactura["ImpPagado"] == null ? "" : xmlFactura["ImpPagado"]);
                                    string S_ImporteSaldoInsoluto = (xmlFactura["ImpSaldoInsoluto"] == null ? "" : xmlFactura["ImpSaldoInsoluto"]);
                                    string S_MetodoPago = (xmlFactura["MetodoDePagoDR"] == null ? "" : xmlFactura["MetodoDePagoDR"]);
                                    string S_Moneda = (xmlFactura["MonedaDR"] == null ? "" : xmlFactura["MonedaDR"]);
                                    string S_UUID_CFDIRelacionado = (xmlFactura["IdDocumento"] == null ? "" : xmlFactura["IdDocumento"]);

                                    doctosRel += "<tr>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(S_Serie) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(S_Folio) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(S_NumeroParcialidad) + "</span></td>";
                                    doctosRel += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(S_ImporteSaldoAnt) + "</span></td>";
                                    doctosRel += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(S_ImportePagado) + "</span></td>";
                                    doctosRel += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(S_ImporteSaldoInsoluto) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(S_MetodoPago) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(S_Moneda) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(S_UUID_CFDIRelacionado) + "</span></td>";
                                    doctosRel += "</tr>";
                                    break;
                            }
                        }
                    }
                    xmlFactura.Close();
                }

                // The QR text carries the issuer RFC, receiver RFC, total and UUID as query
                // parameters, without URL encoding. A null value prints as nothing. Example: total
                // "116.00" and UUID "X" end the text with "&tt=116.00&id=X".
                String qr_url = $"?re={rfcEmisor}&rr={rfcReceptor}&tt={total}&id={UUID}";
                // The image goes into the chosen top folder under one fixed name, so each call
                // overwrites the previous file's QR. The template receives this path and the
                // renderer loads the image from it, so the file has to exist until the PDF has
                // been produced.
                ImagenQr = Path.Combine(txtPath.Text.Trim(), "img.png");

                // Error correction level Q at 20 pixels per module. The using blocks dispose the
                // bitmap and generator objects once the PNG is saved.
                using(QRCodeGenerator qrGenerator = new QRCodeGenerator())
                using(QRCodeData qrCodeData = qrGenerator.CreateQrCode(qr_url, QRCodeGenerator.ECCLevel.Q))
                using(QRCode qrCode = new QRCode(qrCodeData))
                using(Bitmap qrCodeImage = qrCode.GetGraphic(20))
                {
                    qrCodeImage.Save(ImagenQr, System.Drawing.Imaging.ImageFormat.Png);
                }
                
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                // The template is looked up by this exact manifest name. If no resource has this
                // name, the stream is null, the StreamReader constructor throws, and the outer
                // catch reports the error for every file.
                string resource = "Conjunto_Herramientas.Formato.html";
                string valor = string.Empty;

                using(Stream stream = currentAssembly.GetManifestResourceStream(resource))
                {
                    using(var reader = new StreamReader(stream))
                    {
                        valor = reader.ReadToEnd();
                    }
                }

                // Order matters here. TotalValor is a substring of SubTotalValor and of both
                // TotalImpuestos placeholders, so those must be replaced first or their text would
                // be broken. A null value removes its placeholder, so a missing attribute prints
                // as blank. The values are escaped for the XHTML, as are the rows above.
                valor = valor.Replace("VersionValor", SecurityElement.Escape(version));
                valor = valor.Replace("SerieValor", SecurityElement.Escape(serie));
                valor = valor.Replace("FolioValor", SecurityElement.Escape(folio));
                valor = valor.Replace("FechaValor1", SecurityElement.Escape(fecha));
                valor = valor.Replace("LugarExpedicionValor", SecurityElement.Escape(lugarExpedicion));
                valor = valor.Replace("TipoDeComprobanteValor", SecurityElement.Escape(tipoComprobante));
                // The logo and QR paths go in as they are, without escaping.
                valor = valor.Replace("ImagenLogotipo", logoTipo);
                valor = valor.Replace("RFCEmisorValor", SecurityElement.Escape(rfcEmisor));
                valor = valor.Replace("NombreEmisorValor", SecurityElement.Escape(nombreEmisor));
                valor = valor.Replace("RegimenFiscalValor", SecurityElement.Escape(regimenFiscal));
                valor = valor.Replace("RFCReceptorValor", SecurityElement.Escape(rfcReceptor));
                valor = valor.Replace("NombreReceptorValor", SecurityElement.Escape(nombreReceptor));
                valor = valor.Replace("ResidenciaFiscalValor", SecurityElement.Escape(residenciaFiscal));
                valor = valor.Replace("UsoCFDIValor", SecurityElement.Escape(usoCFDI));
                valor = valor.Replace("NumRegIdTribValor", SecurityElement.Escape(numeroRegIdTrib));
                valor = valor.Replace("MonedaValor", SecurityElement.Escape(moneda));
                valor = valor.Replace("FormaPagoValor", SecurityElement.Escape(formaPago));
                valor = valor.Replace("TipoDeCambioValor", SecurityElement.Escape(tipoCambio));
                valor = valor.Replace("CondicionesDePagoValor", SecurityElement.Escape(condicionesDePago));
                valor = valor.Replace("ClaveConfirmacionValor", SecurityElement.Escape(confirmacion));
                valor = valor.Replace("MetodoDePagoValor", SecurityElement.Escape(metodoPago));
                valor = valor.Replace("SubTotalValor", SecurityElement.Escape(subTotal));
                // A discount that is missing or empty prints as "0".
                valor = valor.Replace("DescuentoValor", SecurityElement.Escape((String.IsNullOrEmpty(descuento) ? "0" : descuento)));
                valor = valor.Replace("TotalImpuestosTrasladadosValor", SecurityElement.Escape(iva));
                valor = valor.Replace("TotalImpuestosRetenidosValor", SecurityElement.Escape(ieps));
                valor = valor.Replace("TotalValor", SecurityElement.Escape(total));
                valor = valor.Replace("CFDIRelacionadoValor", SecurityElement.Escape(cfdiRelacionado));
                valor = valor.Replace("TipoRelacionValor", SecurityElement.Escape(tipoRelacion));
                valor = valor.Replace("ImagenQR", ImagenQr);
                valor = valor.Replace("NumeroDeSerieDelCertificadoValor", SecurityElement.Escape(numeroSerieCertificado));
                valor = valor.Replace("FechaValor2", SecurityElement.Escape(fechaTimbre));
                valor = valor.Replace("UUIDValor", SecurityElement.Escape(UUID));
                valor = valor.Replace("SelloDigitalValor", SecurityElement.Escape(selloDigital));
                valor = valor.Replace("SelloSATValor", SecurityElement.Escape(selloSAT));
                // The row strings go in unescaped because their cell values were already escaped
                // when the rows were built.
                valor = valor.Replace("ConceptosValor", conceptos);
                valor = valor.Replace("DoctosRelValor", doctosRel);

                // When there is no logo, the image tag is replaced by a non-breaking space. This
                // works only if the template's tag, once ImagenLogotipo has become empty, matches
                // this string character for character. Otherwise the empty image tag stays in the
                // output.
                if(String.IsNullOrEmpty(logoTipo))
                    valor = valor.Replace("<img alt='' src='' style='width:225px; height: 120px;' />", "&nbsp;");

                // Save as PDF
                using(MemoryStream ms = new MemoryStream())
                {
                    // A4 page with 10-point left, right and top margins and no bottom margin.
                    iTextSharp.text.Document pdfDoc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 10f, 10f, 10f, 0f);
                    iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(pdfDoc, ms);
                    
                    pdfDoc.Open();
                    using(StringReader sr = new StringReader(valor))
                    {
                        // XMLWorker parses the filled template as XHTML and lays it out into
                        // pdfDoc. Markup that is not well-formed fails here, and the outer catch
                        // reports it.
                        iTextSharp.tool.xml.XMLWorkerHelper.GetInstance().ParseXHtml(writer, pdfDoc, sr);
                    }
                    // The whole document is finished in memory before any file is created, which
                    // is how a failure leaves no PDF behind.
                    pdfDoc.Close();
                    byte[] bytes = ms.ToArray();
                    File.WriteAllBytes(nombreArchivoPDF, bytes);
                }

                // A failed delete is ignored so it cannot turn a successfully written PDF into an
                // error report. The next call overwrites the image anyway.
                try
                {
                    /*Delete the image of the 2d barcode*/
                    File.Delete(ImagenQr);
                }
                catch { }
            }
            catch(Exception ee)
            {
                // The error is shown for this file, and the batch continues with the next one.
                MessageBox.Show("Hubo un error al intentar generar el PDF de " + archivo + ". Error: " + ee.Message);
            }
        }

        /// <summary>
        /// Chooses the logo image. Only an OK result changes txtLogotipo, and every later crearPDF
        /// call reads the path from there.
        /// </summary>
        private void btnLogotipo_Click(object sender, EventArgs e)
        {
            OpenFileDialog archivo = new OpenFileDialog();
            archivo.Title = "Seleccione su logotipo";
            archivo.Filter = "Imagenes (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";

            if(archivo.ShowDialog() == DialogResult.OK)
                txtLogotipo.Text = archivo.FileName;
        }

        /// <summary>
        /// Clearing the path makes crearPDF remove the logo image tag for files processed
        /// afterwards.
        /// </summary>
        private void btnRemoverImagen_Click(object sender, EventArgs e)
        {
            txtLogotipo.Text = "";
        }

        private void chkLogo_CheckStateChanged(object sender, EventArgs e)
        {
            txtLogotipo.Text = "";

            if(chkLogo.Checked)
                panelLogotipo.Visible = true;
            else
                panelLogotipo.Visible = false;
        }

        /// <summary>
        /// The logo path is cleared on every toggle, so unchecking discards a chosen logo and
        /// checking again starts with none. The logo group is visible only while the box is
        /// checked.
        /// </summary>
        private void chkLogo_CheckedChanged(object sender, EventArgs e)
        {
            txtLogotipo.Text = "";

            if(chkLogo.Checked)
                panelLogotipo.Visible = true;
            else
                panelLogotipo.Visible = false;
        }

    }
}
