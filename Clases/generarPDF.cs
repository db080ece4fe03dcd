/*
 * Turns a CFDI invoice XML file into a PDF placed next to it. crearPDF reads the XML once with a
 * forward-only reader. It collects header, issuer, receiver, tax, stamp and related-CFDI
 * attributes into local strings, and builds HTML table rows for each concept and each
 * payment-related document. It then saves a QR image in a folder under the application base
 * directory, fills the placeholders of an embedded HTML template with the escaped values and the
 * image path, and renders that XHTML to an A4 PDF with iTextSharp's XML Worker. The QR image is
 * deleted afterwards, and the method returns the PDF path, or null if any step throws.
 */
using System;
using System.IO;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
using System.Xml;
using QRCoder;
using System.Drawing;
using System.Security;

namespace Clases
{
    /// <summary>
    /// Holds no per-instance state. The only shared state is the static folder path, and every call
    /// writes its QR image under the same file name there.
    /// </summary>
    public class generarPDF
    {

        /// <summary>
        /// Folder for the temporary QR image, resolved once from the application base directory.
        /// crearCarpeta creates it on demand.
        /// </summary>
        static String ruta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuracion", "QR");
        /// <summary>
        /// Takes the path of a CFDI XML file and returns the same path with a .pdf extension, for
        /// example "facturas/a.xml" gives "facturas/a.pdf". Any exception inside the outer try
        /// turns into a null return, so callers must check for null and will not see an exception.
        /// </summary>
        public string crearPDF(string archivo)
        {
            // Declared outside the try so the catch block can remove the QR image. It stays empty
            // until the image path is built, so a failure while reading the XML deletes nothing.
            string qrPath = "";
            try
            {
               
                // The folder must exist before the QR bitmap is saved into it.
                crearCarpeta();

                // Every local starts as an empty string, so a value whose element never appears
                // prints as empty. An element that is present but lacks the attribute leaves null
                // instead.
                String version = "";
                String serie = "";
                String folio = "";
                String lugarExpedicion = "";
                String fecha1 = "";
                String tipoDeComprobante = "";

                String rfc = "";
                String nombreEmisor = "";
                String regimenFiscal = "";

                String rfcReceptor = "";
                String nombreReceptor = "";
                String residenciaFiscal = "";

                String usoCFDI = "";
                String numRegIdTrib = "";

                String moneda = "";
                String formaPago = "";
                String tipoCambio = "";
                String condicionesDePago = "";
                String clave = "";
                String metodoDePago = "";
                String subTotal = "";
                String descuento = "";
                String totalImpuestosTrasladados = "";
                String totalImpuestosRetenidos = "";
                String total = "";
                String TipoRelacion = "";

                String CFDIRelacionado = "";
                String noCertificadoSAT = "";
                String fecha2 = "";

                String UUID = "";
                String selloDigital = "";
                String selloSAT = "";
                String conceptos = "";
                String doctosRel = "";

                // The reader moves forward only, so each value must be captured while the reader
                // sits on its start element. Attributes are read through the reader's indexer,
                // which yields null for an attribute that is absent.
                using (XmlReader xmlR = XmlReader.Create(@archivo))
                {
                    while (xmlR.Read())
                    {
                        // Only start elements carry the attributes used here, so end tags, text
                        // and whitespace nodes are passed over.
                        if (xmlR.IsStartElement())
                        {


                            // Matching uses the qualified name including its prefix, so the XML
                            // must use the cfdi, tfd and pago10 prefixes literally. The same
                            // elements under any other prefix fall through to the default case.
                            switch (xmlR.Name)
                            {
                                case "cfdi:Comprobante":

                                    // Each lookup tries the lowercase attribute name first and
                                    // falls back to the capitalized one, so both spellings are
                                    // accepted. For example, a Comprobante with only Folio="15"
                                    // gives folio "15".
                                    folio = xmlR["folio"] == null ? xmlR["Folio"] : xmlR["folio"];
                                    serie = xmlR["serie"] == null ? xmlR["Serie"] : xmlR["serie"];
                                    lugarExpedicion = xmlR["LugarExpedicion"];
                                    fecha1 = (xmlR["fecha"] == null ? xmlR["Fecha"] : xmlR["fecha"]);
                                    tipoDeComprobante = (xmlR["tipoDeComprobante"] == null ? xmlR["TipoDeComprobante"] : xmlR["tipoDeComprobante"]);
                                    moneda = xmlR["Moneda"];
                                    formaPago = (xmlR["formaDePago"] == null ? xmlR["FormaPago"] : xmlR["formaDePago"]);
                                    metodoDePago = (xmlR["metodoDePago"] == null ? xmlR["MetodoPago"] : xmlR["metodoDePago"]);
                                    subTotal = (xmlR["subTotal"] == null ? xmlR["SubTotal"] : xmlR["subTotal"]);
                                    total = (xmlR["total"] == null ? xmlR["Total"] : xmlR["total"]);
                                    version = (xmlR["version"] == null ? xmlR["Version"] : xmlR["version"]);
                                    descuento = (xmlR["descuento"] == null ? xmlR["Descuento"] : xmlR["descuento"]);
                                    tipoCambio = xmlR["TipoCambio"];
                                    condicionesDePago = xmlR["CondicionesDePago"];
                                    // The Confirmacion attribute is kept as clave and later fills
                                    // the ClaveConfirmacionValor placeholder.
                                    clave = xmlR["Confirmacion"];


                                    break;
                                // Each CfdiRelacionados element overwrites the relation type, so
                                // the last one in document order is kept.
                                case "cfdi:CfdiRelacionados":
                                    TipoRelacion = xmlR["TipoRelacion"];
                                    break;
                                // Each related CFDI overwrites the previous UUID, so when there
                                // are several, only the last in document order reaches the PDF.
                                case "cfdi:CfdiRelacionado":
                                    CFDIRelacionado = xmlR["UUID"];
                                    break;

                                case "cfdi:Emisor":
                                    rfc = (xmlR["rfc"] == null ? xmlR["Rfc"] : xmlR["rfc"]);
                                    nombreEmisor = (xmlR["nombre"] == null ? xmlR["Nombre"] : xmlR["nombre"]);
                                    regimenFiscal = xmlR["RegimenFiscal"];
                                    break;

                                case "cfdi:Receptor":
                                    rfcReceptor = (xmlR["rfc"] == null ? xmlR["Rfc"] : xmlR["rfc"]);
                                    nombreReceptor = (xmlR["nombre"] == null ? xmlR["Nombre"] : xmlR["nombre"]);
                                    usoCFDI = xmlR["UsoCFDI"];
                                    residenciaFiscal = xmlR["ResidenciaFiscal"];
                                    numRegIdTrib = xmlR["NumRegIdTrib"];

                                    break;

                                // When this element comes after cfdi:Emisor, its Regimen attribute
                                // replaces the regime taken from the issuer.
                                case "cfdi:RegimenFiscal":
                                    regimenFiscal = xmlR["Regimen"];
                                    break;

                                // Each concept appends one complete nine-cell table row to
                                // conceptos. The rows go into the template without further
                                // escaping, so every cell value is escaped here.
                                case "cfdi:Concepto":

                                    conceptos += "<tr>";

                                    // Optional codes default to an empty cell. Quantity, unit,
                                    // description, unit value and amount use the lowercase or
                                    // capitalized spelling and stay null if both are missing.
                                    string ClaveProdServ = (xmlR["ClaveProdServ"] == null ? "" : xmlR["ClaveProdServ"]);
                                    string NoIdentificacion = (xmlR["NoIdentificacion"] == null ? "" : xmlR["NoIdentificacion"]);
                                    string cantidad1 = (xmlR["cantidad"] == null ? xmlR["Cantidad"] : xmlR["cantidad"]);
                                    string ClaveUnidad = (xmlR["ClaveUnidad"] == null ? "" : xmlR["ClaveUnidad"]);
                                    string unidad = (xmlR["unidad"] == null ? xmlR["Unidad"] : xmlR["unidad"]);
                                    string descripcion = (xmlR["descripcion"] == null ? xmlR["Descripcion"] : xmlR["descripcion"]);
                                    // Literal <br> markers become spaces before escaping, so they
                                    // do not show up as escaped text in the cell. A concept with
                                    // no description attribute in either spelling makes this call
                                    // throw, and the method then returns null.
                                    descripcion = descripcion.Replace("<br>", " ");
                                    string valorUnitario = (xmlR["valorUnitario"] == null ? xmlR["ValorUnitario"] : xmlR["valorUnitario"]);
                                    // A concept without a discount shows 0 in that cell instead of
                                    // leaving it empty.
                                    string descuento1 = (xmlR["Descuento"] == null ? "0" : xmlR["Descuento"]); ;
                                    // The XML reader has already unescaped the attribute values,
                                    // so they are escaped again for the XHTML rows.
                                    string importe = (xmlR["importe"] == null ? xmlR["Importe"] : xmlR["importe"]);

                                    conceptos += "<td><span>" + SecurityElement.Escape(ClaveProdServ) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(NoIdentificacion) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(cantidad1) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(ClaveUnidad) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(unidad) + "</span></td>";
                                    conceptos += "<td><span>" + SecurityElement.Escape(descripcion) + "</span></td>";
                                    conceptos += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(valorUnitario) + "</span></td>";
                                    conceptos += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(descuento1) + "</span></td>";
                                    conceptos += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(importe) + "</span></td>";

                                    conceptos += "</tr>";

                                    break;

                                // Each cfdi:Impuestos element overwrites both totals, so when the
                                // element occurs more than once, the last one in document order
                                // supplies the values. One without these attributes leaves them
                                // null.
                                case "cfdi:Impuestos":
                                    totalImpuestosTrasladados = (xmlR["totalImpuestosTrasladados"] == null ? xmlR["TotalImpuestosTrasladados"] : xmlR["totalImpuestosTrasladados"]);
                                    totalImpuestosRetenidos = (xmlR["totalImpuestosRetenidos"] == null ? xmlR["TotalImpuestosRetenidos"] : xmlR["totalImpuestosRetenidos"]);
                                    break;

                                // The stamp supplies the UUID used both in the QR text and in the
                                // template, the stamping date for FechaValor2, the SAT certificate
                                // number and the two seals.
                                case "tfd:TimbreFiscalDigital":
                                    UUID = xmlR["UUID"];
                                    fecha2 = xmlR["FechaTimbrado"];
                                    noCertificadoSAT = (xmlR["noCertificadoSAT"] == null ? xmlR["NoCertificadoSAT"] : xmlR["noCertificadoSAT"]);
                                    selloDigital = (xmlR["selloCFD"] == null ? xmlR["SelloCFD"] : xmlR["selloCFD"]);
                                    selloSAT = (xmlR["selloSAT"] == null ? xmlR["SelloSAT"] : xmlR["selloSAT"]);
                                    break;


                                    
                                // Each related document of a payment complement adds a nine-cell
                                // row to doctosRel. Any missing attribute becomes an empty cell,
                                // and the three amounts get the dollar prefix span.
                                case "pago10:DoctoRelacionado":

                                    doctosRel += "<tr>";

                                    // These locals share names with the header variables only in
                                    // case, and they hold this row's values alone.
                                    string Serie = (xmlR["Serie"] == null ? "" : xmlR["Serie"]);
                                    string Folio = (xmlR["Folio"] == null ? "" : xmlR["Folio"]);
                                    string NumParcialidad = (xmlR["NumParcialidad"] == null ? "" : xmlR["NumParcialidad"]);
                                    string ImpSaldoAnt = (xmlR["ImpSaldoAnt"] == null ? "" : xmlR["ImpSaldoAnt"]);
                                    string ImpPagado = (xmlR["ImpPagado"] == null ? "" : xmlR["ImpPagado"]);
                                    string ImpSaldoInsoluto = (xmlR["ImpSaldoInsoluto"] == null ? "" : xmlR["ImpSaldoInsoluto"]);
                                    string MetodoDePagoDR = (xmlR["MetodoDePagoDR"] == null ? "" : xmlR["MetodoDePagoDR"]);
                                    string MonedaDR = (xmlR["MonedaDR"] == null ? "" : xmlR["MonedaDR"]);
                                    string IdDocumento = (xmlR["IdDocumento"] == null ? "" : xmlR["IdDocumento"]);

                                    doctosRel += "<td><span>" + SecurityElement.Escape(Serie) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(Folio) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(NumParcialidad) + "</span></td>";
                                    doctosRel += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(ImpSaldoAnt) + "</span></td>";
                                    doctosRel += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(ImpPagado) + "</span></td>";
                                    doctosRel += "<td><span data-prefix>$</span><span>" + SecurityElement.Escape(ImpSaldoInsoluto) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(MetodoDePagoDR) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(MonedaDR) + "</span></td>";
                                    doctosRel += "<td><span>" + SecurityElement.Escape(IdDocumento) + "</span></td>";
                                                                        
                                    doctosRel += "</tr>";

                                    break;

                                default:
                                    break;
                            }

                        }


                    }
                    // The reader is closed before the QR and PDF work starts, which releases the
                    // XML file while the rest of the method runs.
                    xmlR.Close();


                }



                // Joins issuer RFC, receiver RFC, total and UUID as query parameters. For example,
                // issuer A, receiver B, total 100.00 and UUID U give "?re=A&rr=B&tt=100.00&id=U".
                // Values go in exactly as read, without URL encoding.
                string qr_url = "?re=" + rfc + "&rr=" + rfcReceptor + "&tt=" + total + "&id=" + UUID;
                // The image is saved as a PNG at error-correction level Q, with 20 pixels per
                // module, always under the same name in the shared folder. The template receives
                // this absolute path through the ImagenQR placeholder.
                qrPath = Path.Combine(ruta, "img.png");

                //Create image
                using (QRCodeGenerator generadorQr1 = new QRCodeGenerator())
                using (QRCodeData codigoQr1 = generadorQr1.CreateQrCode(qr_url, QRCodeGenerator.ECCLevel.Q))
                using (QRCode codigoQR1 = new QRCode(codigoQr1))
                using (Bitmap imagenQR1 = codigoQR1.GetGraphic(20))
                {
                    //Save the image
                    imagenQR1.Save(qrPath, System.Drawing.Imaging.ImageFormat.Png);
                }


                // The PDF takes the XML's name with the extension ".pdf", next to it.
                string SalidaPDF = Path.ChangeExtension(archivo, ".pdf");

                //GENERA PDF DE LA FACTURA
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // The template is an embedded resource named after the default namespace and the
                // file name. If no resource has this name, GetManifestResourceStream returns null,
                // the StreamReader constructor throws, and the method returns null.
                var resourceName = "Clases.formato.html";

                var htmlContent = string.Empty;
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    htmlContent = reader.ReadToEnd();
                }

                // Placeholders are replaced by plain substring matching in the order written.
                // SubTotalValor must be replaced before TotalValor, because "SubTotalValor"
                // contains "TotalValor" and would otherwise become "Sub" followed by the total.
                // Header values are escaped here, while conceptos and doctosRel go in as they are,
                // since their cells were escaped while they were built. A missing or empty
                // discount prints as 0.
                htmlContent = htmlContent.
                      Replace("VersionValor", SecurityElement.Escape(version)).
                      Replace("SerieValor", SecurityElement.Escape(serie)).
                      Replace("FolioValor", SecurityElement.Escape(folio)).
                      Replace("FechaValor1", SecurityElement.Escape(fecha1)).
                      Replace("LugarExpedicionValor", SecurityElement.Escape(lugarExpedicion)).
                      Replace("TipoDeComprobanteValor", SecurityElement.Escape(tipoDeComprobante)).
                      Replace("RFCEmisorValor", SecurityElement.Escape(rfc)).
                      Replace("NombreEmisorValor", SecurityElement.Escape(nombreEmisor)).
                      Replace("RegimenFiscalValor", SecurityElement.Escape(regimenFiscal)).
                      Replace("RFCReceptorValor", SecurityElement.Escape(rfcReceptor)).
                      Replace("NombreReceptorValor", SecurityElement.Escape(nombreReceptor)).
                      Replace("ResidenciaFiscalValor", SecurityElement.Escape(residenciaFiscal)).
                      Replace("UsoCFDIValor", SecurityElement.Escape(usoCFDI)).
                      Replace("NumRegIdTribValor", SecurityElement.Escape(numRegIdTrib)).
                      Replace("MonedaValor", SecurityElement.Escape(moneda)).
                      Replace("FormaPagoValor", SecurityElement.Escape(formaPago)).
                      Replace("TipoDeCambioValor", SecurityElement.Escape(tipoCambio)).
                      Replace("CondicionesDePagoValor", SecurityElement.Escape(condicionesDePago)).
                      Replace("ClaveConfirmacionValor", SecurityElement.Escape(clave)).
                      Replace("MetodoDePagoValor", SecurityElement.Escape(metodoDePago)).
                      Replace("SubTotalValor", SecurityElement.Escape(subTotal)).
                      Replace("DescuentoValor", SecurityElement.Escape(String.IsNullOrEmpty(descuento) ? "0" : descuento)).
                      Replace("TotalImpuestosTrasladadosValor", SecurityElement.Escape(totalImpuestosTrasladados)).
                      Replace("TotalImpuestosRetenidosValor", SecurityElement.Escape(totalImpuestosRetenidos)).
                      Replace("TotalValor", SecurityElement.Escape(total)).
                      Replace("TipoRelacionValor", SecurityElement.Escape(TipoRelacion)).
                      Replace("CFDIRelacionadoValor", SecurityElement.Escape(CFDIRelacionado)).
                      Replace("ImagenQR", qrPath).
                      Replace("NumeroDeSerieDelCertificadoValor", SecurityElement.Escape(noCertificadoSAT)).
                      Replace("FechaValor2", SecurityElement.Escape(fecha2)).
                      Replace("UUIDValor", SecurityElement.Escape(UUID)).
                      Replace("SelloDigitalValor", SecurityElement.Escape(selloDigital)).
                      Replace("SelloSATValor", SecurityElement.Escape(selloSAT)).
                      Replace("ConceptosValor", conceptos).
                      Replace("DoctosRelValor", doctosRel);
            

                // The PDF is built in memory and saved to disk only once it is complete, so a
                // rendering failure writes nothing to SalidaPDF.
                using (MemoryStream stream = new System.IO.MemoryStream())
                {
                    // A4 page with 10-point margins on the left, right and top, and no bottom
                    // margin.
                    Document pdfDoc = new Document(PageSize.A4, 10f, 10f, 10f, 0f);
                    PdfWriter writer = PdfWriter.GetInstance(pdfDoc, stream);
                    pdfDoc.Open();
                    using (StringReader sr = new StringReader(htmlContent))
                    {
                        // The XML Worker needs well-formed XHTML; the inserted values are
                        // escaped above.
                        XMLWorkerHelper.GetInstance().ParseXHtml(writer, pdfDoc, sr);
                    }
                    // Closing the document finishes the PDF structure in the stream, so reading
                    // ToArray before this would give an incomplete file.
                    pdfDoc.Close();
                    File.WriteAllBytes(SalidaPDF, stream.ToArray());
                }
              
                // The QR image is needed only while the XHTML is rendered, so it is removed once
                // the PDF exists. A failed delete is ignored and does not change the result.
                try
                {
                    File.Delete(qrPath);
                }
                catch (Exception)
                {
                    //no pasa nada
                }
                


                // Reached only after the PDF bytes have been written to disk.
                return SalidaPDF;
            }
            catch (Exception)
            {
                // qrPath is still empty if the failure happened before the image path was built.
                // File.Delete does not throw for a path with no file, so a failure after the path
                // is set but before the save is also handled.
                if (!string.IsNullOrEmpty(qrPath))
                    File.Delete(qrPath);

                // A null return is the only failure signal, and the exception itself is discarded.
                return null;
            }
        }

        /// <summary>
        /// Creates the QR folder if it does not exist yet. Directory.CreateDirectory also creates
        /// any missing parent folder, such as Configuracion.
        /// </summary>
        private void crearCarpeta()
        {
            if (!Directory.Exists(ruta))
                Directory.CreateDirectory(ruta);
        }
    }
}
