/*
 * Builds the printed form of a CFDI payment receipt and the dataset behind it.
 * GeneraPDF_RecepcionPago logs its inputs and fills a dsRecepcionPago dataset through calls named
 * CargaFactura and CargaPago. It then binds that dataset to the Crystal Reports template in
 * ArchivoRPT and, depending on VizualizaPDF, exports a PDF, sends the report to a printer, or does
 * neither. The CargaFactura shown here saves a QR image for the SAT verification page to
 * ArchivoCBB, fills one FacturaG header row of a dsNomina dataset, and adds FacturaD rows for the
 * concepts. GeneraPDF_RecepcionPago returns "OK" or a text starting with "ERROR", while the shown
 * CargaFactura returns "OK" or throws.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Web.Services;
using System.Data;
using System.Drawing;
using System.Diagnostics;

using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using System.Data.SqlClient;
using System.Drawing.Printing;
 

namespace CFDI_v33
{
    public partial class Controller
    {
        /// <summary>
        /// Returns "OK" on success, or an "ERROR ..." string and never throws, because every step
        /// after the input logging runs inside one try. The VizualizaPDF value picks the output
        /// mode: "SI" exports and then opens the PDF, "NO" only exports, and "IMPRESORA" prints.
        /// Any other value, including lowercase forms, neither exports nor prints; the report is
        /// loaded and closed and "OK" comes back.
        /// </summary>
        public string GeneraPDF_RecepcionPago(
                       Structuras.CFDI_InfoGral CFDIg,
                       Structuras.CFDI_Conceptos[] CFDId,
                       Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados,
                       Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones,
                       Structuras.CFDI_Pagos CFDI_Pagos,
                       Structuras.CFDI_Pago[] CFDI_Pago,
                       Structuras.CFDI_PagoDocumentoRelacionado[] CFDI_PagoDocumentoRelacionado
                        )
        {
            // Breadcrumb for the catch block: each risky step first stores a code here, so the
            // error text shows the last step reached. For example, a bad template path fails
            // inside Load with Posicion "370", giving "ERROR GeneraPDF_Pago: (370)" plus the
            // message. A failure while the dataset is being loaded still shows "()", because no
            // code has been set yet at that point.
            string Posicion = "";
            // The same Utilerias instance writes every log line in this method, and each line goes
            // to the file named by CFDIg.ArchivoLog.
            Utilerias oUtils = new Utilerias();
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "    Inicia rutina de Genera PAGO PDF en la dll CFDI_v33  ");

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoCer        " + CFDIg.ArchivoCer);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoKey        " + CFDIg.ArchivoKey);
            // The password is masked: the log shows eight asterisks when one is present and an
            // empty value otherwise.
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - Contrasena        " + (string.IsNullOrEmpty(CFDIg.Contrasena) ? "" : "********"));
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoXslt       " + CFDIg.ArchivoXslt);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchXmlSinTimbre  " + CFDIg.ArchXmlSinTimbre);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoLog        " + CFDIg.ArchivoLog);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchXmlTmpCO      " + CFDIg.ArchXmlTmpCO);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - RutaArchTmpCO     " + CFDIg.RutaArchTmpCO);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - PACNombre         " + CFDIg.PACNombre);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - VizualizaPDF      " + CFDIg.VizualizaPDF);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoPDF        " + CFDIg.ArchivoPDF);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoCBB        " + CFDIg.ArchivoCBB);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoRPT        " + CFDIg.ArchivoRPT);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoLogo1      " + CFDIg.ArchivoLogo1);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "     - ArchivoLogo2      " + CFDIg.ArchivoLogo2);


            
            // Everything from building the dataset to opening the PDF sits inside this try. An
            // exception thrown by the loading calls or by the report engine turns into a returned
            // error string rather than reaching the caller.
            try
            {
                // A new, empty dataset for each call, so rows from an earlier receipt never appear
                // in this report.
                dsRecepcionPago ds = new dsRecepcionPago();


                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "      Carga Datos generales del CFD CargaFactura  ");
                // The general invoice data is loaded first and the payment complement second, both
                // into the same dataset, before the report is bound to it.
                CargaFactura(ref ds, CFDIg, CFDId, Impuestos_Traslados, Impuestos_Retenciones);
               
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "      Carga Datos del complemento de PAGO del CFD CargaPago  ");
                CargaPago(ref ds, CFDIg, CFDI_Pagos, CFDI_Pago, CFDI_PagoDocumentoRelacionado);

                oUtils.EscribeArchivoLog( CFDIg.ArchivoLog , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  Imprime y Exporta a PDF  ");
                

                Posicion = "360";
                // The report object exists only inside this call. It is closed at the end of the
                // normal path, after exporting or printing.
                ReportDocument CrReport = new ReportDocument();
                Posicion = "370";
                CrReport.Load(CFDIg.ArchivoRPT);
                Posicion = "380";
                // SetDataSource comes after both loading calls, so the report reads the dataset
                // only once it is fully populated.
                CrReport.SetDataSource(ds);
                Posicion = "390";

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    CFDIg.VizualizaPDF " + CFDIg.VizualizaPDF.ToString());
                // ArchivoPDF is dereferenced here. A null value throws at this point and the error
                // is reported with position "390".
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    CFDIg.ArchivoPDF   " + CFDIg.ArchivoPDF.ToString());

                // "SI" and "NO" both export to disk. The two differ only later, where "SI" also
                // opens the file.
                if (CFDIg.VizualizaPDF == "SI" || CFDIg.VizualizaPDF == "NO" )
            {
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    EXPORTA A PDF");
                    Posicion = "400";
                    ExportOptions CrExportOptions;
                    // The destination options carry the output file path, and the format options
                    // object is an empty PDF/RTF/Word options set.
                    DiskFileDestinationOptions CrDiskFileDestinationOptions = new DiskFileDestinationOptions();
                    Posicion = "410";
                    PdfRtfWordFormatOptions CrFormatTypeOptions = new PdfRtfWordFormatOptions();
                Posicion = "420";
                CrDiskFileDestinationOptions.DiskFileName = CFDIg.ArchivoPDF;
                Posicion = "430";
                // ExportOptions is taken from the report and then changed in place, so the
                // settings below apply to the Export call that follows.
                CrExportOptions = CrReport.ExportOptions;
                Posicion = "440";
                CrExportOptions.ExportDestinationType = ExportDestinationType.DiskFile;
                Posicion = "450";
                CrExportOptions.ExportFormatType = ExportFormatType.PortableDocFormat;
                Posicion = "460";
                CrExportOptions.DestinationOptions = CrDiskFileDestinationOptions;
                Posicion = "470";
                CrExportOptions.FormatOptions = CrFormatTypeOptions;
                    Posicion = "480";
                // Writes the PDF to CFDIg.ArchivoPDF. Errors such as a missing folder or a locked
                // file are reported with position "480".
                CrReport.Export();
                    Posicion = "490";
            }


                // Printer mode is independent of the export block above. ArchivoPDF is read as the
                // printer name here, and Copias gives the number of copies.
                if (CFDIg.VizualizaPDF == "IMPRESORA")
                {
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    ENVIA A LA IMPRESORA " + CFDIg.ArchivoPDF);
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    NUMERO DE COPIAS " + CFDIg.Copias.ToString());
                    // The PrintDocument created here is not used again in this method.
                    PrintDocument pd = new PrintDocument();

                    PrintLayoutSettings CPrintLayoutSettings = new PrintLayoutSettings();

                    System.Drawing.Printing.PrinterSettings currentPrinterSettings = new System.Drawing.Printing.PrinterSettings();
                    
                    currentPrinterSettings.PrinterName = CFDIg.ArchivoPDF;
                    currentPrinterSettings.Copies = CFDIg.Copias;

                    // The page settings are built from the same printer settings, so they match
                    // the paper of the chosen printer.
                    System.Drawing.Printing.PageSettings ps = new System.Drawing.Printing.PageSettings(currentPrinterSettings);
                    // Lets the page size in the report template differ from the printer's paper
                    // size, and prints on one side of each sheet.
                    CrReport.PrintOptions.DissociatePageSizeAndPrinterPaperSize = true;
                    CrReport.PrintOptions.PrinterDuplex = PrinterDuplex.Simplex;
                    // Prints with collation off, so the copies are grouped page by page rather
                    // than as whole sets.
                    CrReport.PrintToPrinter(currentPrinterSettings, ps, false, CPrintLayoutSettings);
                }








                // Closed before the PDF is opened. It is reached only when no step above has
                // thrown.
                CrReport.Close();
                Posicion = "500";
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  CrReport.Close();  ");
                Posicion = "510";
                // Only "SI" opens the file, and it is checked for existence first, because the
                // export may run without creating the expected path.
                if (CFDIg.VizualizaPDF == "SI")
                {
                    Posicion = "520";
                    oUtils.EscribeArchivoLog( CFDIg.ArchivoLog , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  TERMINA PDF la representacion Impresa el CFD");

                    FileInfo fi = new FileInfo(CFDIg.ArchivoPDF);
                    Posicion = "530";
                    if (fi.Exists)
                    {
                        Posicion = "540";
                        oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  System.Diagnostics.Process.Start(CFDIg.ArchivoPDF);  " + CFDIg.ArchivoPDF);
                        // Process.Start on a file path opens it with the application the system
                        // associates with that file type.
                        Process.Start( CFDIg.ArchivoPDF);
                    }
                    else
                    {
                        Posicion = "550";
                        oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR No se encontro el archivo " + CFDIg.ArchivoPDF);
                        // A missing PDF is returned as an error string without throwing, and the
                        // catch below is skipped.
                        return "ERROR No se encontro el archivo " + CFDIg.ArchivoPDF;
                    }



                }


            }
            catch (Exception E)
            {
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR GeneraPDF_Pago: (" + Posicion + ") ----------------------------------------");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR GeneraPDF_Pago: (" + Posicion + ")" + E.Message);
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR GeneraPDF_Pago: (" + Posicion + ") ----------------------------------------");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " );
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  ");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  ");
                // The returned text has the same format as the log line: the step code in
                // parentheses followed directly by the exception message.
                return "ERROR GeneraPDF_Pago: (" + Posicion + ")" + E.Message;
            }
            return "OK";
        }
        /// <summary>
        /// Fills the dsNomina dataset passed by ref. It adds one FacturaG header row and one
        /// FacturaD row for each concept with a positive quantity. It has no try block of its own,
        /// so a null array, a null RFC or UUID, or an unreadable image throws to the caller.
        /// Calling it twice on the same dataset adds a second header row.
        /// </summary>
        public string CargaFactura(
            ref dsNomina ds_Nomina ,
            Structuras.CFDI_InfoGral CFDIg,
            Structuras.CFDI_Conceptos[] CFDId,
            Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados,
            Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones
            )
        {

            Utilerias oUtils = new Utilerias();

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Genera el CBBQR.  ");
          
            // The QR text is this verification page address followed by the query parameters id
            // (UUID), re (issuer RFC), rr (receiver RFC), tt (total) and fe (end of the seal).
            string myUrl = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx";
            string emisorRFC = CFDIg.Emisor_RFC.Trim();
            string receptorRFC = CFDIg.Receptor_RFC.Trim();
            // The total is formatted with two decimals in the current culture. For example, 1160
            // becomes "1160.00" and 99.999 rounds to "100.00".
            string Total = String.Format("{0:0.00}", CFDIg.Total );
            string UUID = CFDIg.DatosTimbrado_UUID.Trim();
            string ultimos8Sello = "";
            try
            {
                // Takes the last 8 characters of the seal, so for a 344-character seal it reads
                // from index 336. A null seal or a seal shorter than 8 characters throws, and the
                // catch puts the fixed text "NO HAY SELLO" into the QR instead.
                ultimos8Sello = CFDIg.Sello.Substring( CFDIg.Sello.Length - 8 , 8  );
            }
            catch
            {
                ultimos8Sello = "NO HAY SELLO" ;
            }
            
            
            // Total is already a formatted string. The RFC and UUID values are trimmed, but they
            // are inserted without any URL escaping.
            string qrString = myUrl + "?&id=" + UUID + "&re=" + emisorRFC + "&rr=" + receptorRFC
                                   + "&tt=" + Total + "&fe=" + ultimos8Sello; //Tantos últimos caracteres del sello digital del emisor.
            
           
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Genera el Archivo BMP del Codigo  QR  ");

            // The QR image is saved to ArchivoCBB and read back from the same path further down to
            // fill the CBBQR column.
            String Destino = CFDIg.ArchivoCBB; 

            //Verificamos si existe el archivo 
            if (File.Exists(Destino))
            {
                //Eliminamos el archivo
                try
                {
                    // A failed delete is ignored, and the save below then writes to the same path.
                    File.Delete(Destino);
                }
                catch (Exception)
                {

                }

            }
            
            // White background and opaque black modules. Each color is converted to an ARGB
            // integer and back before it is handed to the encoder.
            int qrbackcolor = System.Drawing.Color.FromArgb(255, 255, 255, 255).ToArgb();
            int qrforecolor = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();
            ThoughtWorks.QRCode.Codec.QRCodeEncoder qrCodeEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
            qrCodeEncoder.QRCodeEncodeMode  = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
            // Each QR module is drawn 9 pixels wide, so the image size grows with the number of
            // modules the encoder needs for the text. Error correction level M can recover roughly
            // 15 percent of damaged modules.
            qrCodeEncoder.QRCodeScale = 9; //(9 pixels)
            qrCodeEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
            qrCodeEncoder.QRCodeVersion = 0;
            qrCodeEncoder.QRCodeBackgroundColor = System.Drawing.Color.FromArgb(qrbackcolor);
            qrCodeEncoder.QRCodeForegroundColor = System.Drawing.Color.FromArgb(qrforecolor);
            // The text is encoded as ASCII bytes, so any character outside ASCII, such as Ñ in an
            // RFC, becomes '?'. The using block disposes the bitmap as soon as it has been saved.
            using (Bitmap qr = qrCodeEncoder.Encode(qrString , System.Text.Encoding.ASCII)) qr.Save( Destino );
                       
            // NewRow creates a row with the table's schema, but the row is not part of the table
            // until Rows.Add further down, after all columns are set.
            DataRow dr_FacturaG = ds_Nomina.FacturaG.NewRow();


            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Asigna los Datos al renglon de FacturaG  ");
            dr_FacturaG["tipoDeComprobante"]    = CFDIg.TipoDeComprobante;
            dr_FacturaG["version"]              = CFDIg.Version;
            dr_FacturaG["serie"]                = CFDIg.Serie;
            dr_FacturaG["folio"]                = CFDIg.Folio;
            dr_FacturaG["fecha"]                = CFDIg.Fecha;
            dr_FacturaG["formaDePago"]          = CFDIg.FormaPago;
            dr_FacturaG["metodoDePago"]         = CFDIg.MetodoPago;
            dr_FacturaG["condicionesDePago"]    = CFDIg.CondicionesDePago;

            dr_FacturaG["Moneda"] = CFDIg.Moneda;
            dr_FacturaG["TipoCambio"] = CFDIg.TipoCambio;

            dr_FacturaG["subTotal"]             = CFDIg.Subtotal;
            dr_FacturaG["descuento"]            = CFDIg.Descuento;

            // Default tax labels and rates for the report. The loops below replace the rates only
            // when a matching transfer tax is present, so with no transfers both rates stay 0.
            dr_FacturaG["impuesto"] = "IVA"; 
            dr_FacturaG["tasa"] = 0d; 
            dr_FacturaG["LeyendaIEPS"] = "IEPS"; 
            dr_FacturaG["PIEPST"] = 0d;

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Calcula el TOTAL de los Impuestos Trasladdos y Retenidos   ");

            // Running totals per tax code. Codes other than those tested below are ignored, and
            // empty arrays leave every total at 0.
            double ImpTrasTotalIVA = 0;
            double ImpTrasTotalIEPS = 0;
            double ImpRetTotalIVA = 0;
            double ImpRetTotalISR = 0;

            for (int i = 0; i < Impuestos_Traslados.Length; i++)
            {
                // For each "002" (IVA) transfer the amount is added to the total, but the rate is
                // overwritten, so the last entry wins. For example, transfers of 160 and 16 give
                // an importe of 176 and the rate of the second entry.
                if ( Impuestos_Traslados[i].Impuesto == "002" )
                {
                    dr_FacturaG["tasa"] = Impuestos_Traslados[i].TasaOCuota ;
                    ImpTrasTotalIVA += Impuestos_Traslados[i].Importe;
                }

                // Same rule for "003" (IEPS): amounts are summed into IIEPST and the rate of the
                // last entry goes to PIEPST.
                if (Impuestos_Traslados[i].Impuesto == "003")
                {
                    dr_FacturaG["PIEPST"] = Impuestos_Traslados[i].TasaOCuota;
                    ImpTrasTotalIEPS += Impuestos_Traslados[i].Importe;
                }
            }
            for (int i = 0; i <  Impuestos_Retenciones.Length; i++)
            {
                // Withholdings are only summed, "002" into RIVA and "001" into RISR, and no rate
                // is recorded for them.
                if( Impuestos_Retenciones[i].Impuesto == "002" )
                {
                    ImpRetTotalIVA += Impuestos_Retenciones[i].Importe;
                }
                if( Impuestos_Retenciones[i].Impuesto == "001" )
                {
                    ImpRetTotalISR += Impuestos_Retenciones[i].Importe;
                }

            }

            dr_FacturaG["importe"]  = ImpTrasTotalIVA;
            dr_FacturaG["IIEPST"]   = ImpTrasTotalIEPS;
            dr_FacturaG["RISR"]     = ImpRetTotalISR;
            dr_FacturaG["RIVA"]     = ImpRetTotalIVA;

            // The total comes directly from CFDIg.Total. The sums computed above fill only the
            // separate tax columns and are not checked against it.
            dr_FacturaG["total"]                = CFDIg.Total;
            
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Datos de Sello Certificado UUID ");

            dr_FacturaG["Regimen"] = CFDIg.Emisor_RegimenFiscal ;

            dr_FacturaG["motivoDescuento"] = "";
            dr_FacturaG["NumCtaPago"] = "";
            // The issuer seal is stored twice, in both "sello" and "selloCFD".
            dr_FacturaG["sello"]                = CFDIg.Sello;
            dr_FacturaG["noCertificado"]        = CFDIg.NoCertificado;
            dr_FacturaG["certificado"] = CFDIg.Certificado;

            dr_FacturaG["versiont"]   = CFDIg.DatosTimbrado_versiont ;   
            dr_FacturaG["noCertificadoSAT"]   = CFDIg.DatosTimbrado_noCertificadoSAT ;   
            dr_FacturaG["FechaTimbrado"]   = CFDIg.DatosTimbrado_FechaTimbrado ;   
            dr_FacturaG["UUID"]   = CFDIg.DatosTimbrado_UUID ;
            
            dr_FacturaG["selloCFD"]            = CFDIg.Sello ;
            dr_FacturaG["selloSAT"]            = CFDIg.DatosTimbrado_selloSAT;
            dr_FacturaG["CadenaOriginalSAT"]   = CFDIg.DatosTimbrado_CadenaTimbrado;
            
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Datos de Emisor ");

            dr_FacturaG["erfc"] = CFDIg.Emisor_RFC ;
            dr_FacturaG["enombre"] = CFDIg.Emisor_Nombre ;

            dr_FacturaG["ecalle"]         =  CFDIg.DatosComerciales_ecalle;
            dr_FacturaG["enoExterior"]    =  CFDIg.DatosComerciales_enoExterior;
            dr_FacturaG["enoInterior"]    =  CFDIg.DatosComerciales_enoInterior;
            dr_FacturaG["ereferencia"]    =  CFDIg.DatosComerciales_ereferencia;
            
            dr_FacturaG["ecolonia"]       =  CFDIg.DatosComerciales_ecolonia;
            dr_FacturaG["elocalidad"]     =  CFDIg.DatosComerciales_elocalidad;
            dr_FacturaG["emunicipio"]     =  CFDIg.DatosComerciales_emunicipio;
            dr_FacturaG["eestado"]         =  CFDIg.DatosComerciales_eestado;
            dr_FacturaG["epais"]          =  CFDIg.DatosComerciales_epais;
            dr_FacturaG["ecodigoPostal"]  =  CFDIg.DatosComerciales_ecodigoPostal;
            // An empty or null issuer phone is stored as "". The receiver phone below is copied
            // without this check.
            if (string.IsNullOrEmpty(CFDIg.DatosComerciales_eTelefono))  dr_FacturaG["eTelefono"] = "" ; else dr_FacturaG["eTelefono"] = CFDIg.DatosComerciales_eTelefono;
           
            
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Datos de XEmisor ");
            
             // The x-prefixed address columns repeat the issuer's commercial address field by
             // field.
             dr_FacturaG["xcalle"]        = CFDIg.DatosComerciales_ecalle ;
             dr_FacturaG["xnoExterior"]   = CFDIg.DatosComerciales_enoExterior ;
             dr_FacturaG["xnoInterior"]   = CFDIg.DatosComerciales_enoInterior ;
             dr_FacturaG["xreferencia"]   = CFDIg.DatosComerciales_ereferencia ;
             
             dr_FacturaG["xcolonia"]      = CFDIg.DatosComerciales_ecolonia ;
             dr_FacturaG["xlocalidad"]    = CFDIg.DatosComerciales_elocalidad ;
             dr_FacturaG["xmunicipio"]    = CFDIg.DatosComerciales_emunicipio ;
             dr_FacturaG["xestado"]       = CFDIg.DatosComerciales_eestado;
             
             dr_FacturaG["xpais"]         = CFDIg.DatosComerciales_epais ;
             dr_FacturaG["xcodigoPostal"] = CFDIg.DatosComerciales_ecodigoPostal ;
            

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Datos de Receptor ");
            
             dr_FacturaG["rrfc"] = CFDIg.Receptor_RFC ;
             dr_FacturaG["rnombre"] = CFDIg.Receptor_Nombre ;
             
             dr_FacturaG["rcalle"]        = CFDIg.DatosComerciales_rcalle ;
             dr_FacturaG["rnoExterior"]   = CFDIg.DatosComerciales_rnoExterior ;
             dr_FacturaG["rnoInterior"]   = CFDIg.DatosComerciales_rnoInterior ;
             dr_FacturaG["rreferencia"]   = CFDIg.DatosComerciales_rreferencia;
             

             dr_FacturaG["rcolonia"]      = CFDIg.DatosComerciales_rcolonia ;
             dr_FacturaG["rlocalidad"]    = CFDIg.DatosComerciales_rlocalidad ;
             dr_FacturaG["rmunicipio"]    = CFDIg.DatosComerciales_rmunicipio ;
             dr_FacturaG["restado"]       = CFDIg.DatosComerciales_restado ;
             

             dr_FacturaG["rpais"]         = CFDIg.DatosComerciales_rpais ;
             dr_FacturaG["rcodigoPostal"] = CFDIg.DatosComerciales_rcodigoPostal ;
             dr_FacturaG["rTelefono"]     = CFDIg.DatosComerciales_rTelefono ;
             
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog  , DateTime.Now.ToString() + "         Datos Comerciales ");
            
            
            dr_FacturaG["CveCliente"]   = CFDIg.DatosComerciales_CveCliente;
            dr_FacturaG["Vendedor"]     = CFDIg.DatosComerciales_Vendedor;
            dr_FacturaG["Embarque"]     = CFDIg.DatosComerciales_Embarque;
            dr_FacturaG["Proveedo"]     = CFDIg.DatosComerciales_Proveedo;
            dr_FacturaG["OrdenCompra"]  = CFDIg.DatosComerciales_OrdenCompra;
            
            dr_FacturaG["PedidoVenta"]  = CFDIg.DatosComerciales_PedidoVenta;
            dr_FacturaG["RemisionSal"]  = CFDIg.DatosComerciales_RemisionSal;
            dr_FacturaG["Observaciones"]= CFDIg.DatosComerciales_Observaciones;
            dr_FacturaG["Nota1"]        = CFDIg.DatosComerciales_Nota1;
            dr_FacturaG["Nota2"]        = CFDIg.DatosComerciales_Nota2;
            
            dr_FacturaG["Nota3"]        = CFDIg.DatosComerciales_Nota3;
            
            dr_FacturaG["LeyendaSAT1"]  = CFDIg.DatosComerciales_LeyendaSAT1;
            dr_FacturaG["LeyendaSAT2"]  = CFDIg.DatosComerciales_LeyendaSAT2;
            dr_FacturaG["LeyendaSAT3"]  = CFDIg.DatosComerciales_LeyendaSAT3;
            // This overwrites the CadenaOriginalSAT value set earlier from the stamping data with
            // the value from DatosComerciales.
            dr_FacturaG["CadenaOriginalSAT"]    = CFDIg.DatosComerciales_CadenaOriginalSAT;
            dr_FacturaG["ImporteConLetra"]      = CFDIg.DatosComerciales_ImporteConLetra;
            dr_FacturaG["EncaCFD"]  = CFDIg.DatosComerciales_EncaCFD;
            
            dr_FacturaG["EncaTitulo1"]  = CFDIg.DatosComerciales_EncaTitulo1;
            dr_FacturaG["EncaTitulo2"]  = CFDIg.DatosComerciales_EncaTitulo2;
            dr_FacturaG["EncaTitulo3"]  = CFDIg.DatosComerciales_EncaTitulo3;

            dr_FacturaG["Logotipo1"]    = CFDIg.DatosComerciales_Logotipo1;
            dr_FacturaG["Logotipo2"]    = CFDIg.DatosComerciales_Logotipo2;
            // This column is replaced a few lines below by the bytes of the QR image read back
            // from ArchivoCBB.
            dr_FacturaG["CBBQR"]        = CFDIg.DatosComerciales_CBBQR;
            
            dr_FacturaG["FFO"]        = "";
            dr_FacturaG["SerieFFO"]   = "";
            dr_FacturaG["FechaFFO"]   = "";
            dr_FacturaG["TotalFFO"]   = 0d;

            
            ///* Para guardar los Archivos codigo QR y logotipos en la tabal de Factura 
            /// Se asiganana a las variables de tipo datarow como dato BLOB 
            ///*/
           
            using (Image imagen = Image.FromFile(Destino)) dr_FacturaG["CBBQR"] = oUtils.ImageToByte(imagen);
            // Logotipo1 gets the image bytes only when that file exists. Otherwise it keeps the
            // DatosComerciales_Logotipo1 value assigned above, and Logotipo2 always keeps its
            // assigned value.
            if (File.Exists(CFDIg.ArchivoLogo1)) using (Image logo = Image.FromFile(CFDIg.ArchivoLogo1)) dr_FacturaG["Logotipo1"] = oUtils.ImageToByte(logo);
            



            

            // The header row joins the FacturaG table only after every column is set, so a failure
            // above leaves no partial header row.
            ds_Nomina.FacturaG.Rows.Add( dr_FacturaG ) ;


            // Pasamos a llemar el dataset de la tabla de facturaD
            
            for (int t = 0; t < CFDId.Length ; t++)
            {
                // Concepts with a quantity of zero or less are skipped, so FacturaD can have fewer
                // rows than CFDId has entries.
                if (CFDId[t].Cantidad > 0)
                {
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos Concepto " + t.ToString());
                    // Each detail row repeats the invoice serie and folio, which ties it to the
                    // header row.
                    DataRow  dr_FacturaD = ds_Nomina.FacturaD.NewRow();
                    dr_FacturaD["serie"]                    = CFDIg.Serie;
                    dr_FacturaD["folio"]                    = CFDIg.Folio;
                    dr_FacturaD["noIdentificacion"]         = CFDId[t].NoIdentificacion;
                    dr_FacturaD["ClaveProdServ"]            = CFDId[t].ClaveProdServ;
                    dr_FacturaD["cantidad"]                 = CFDId[t].Cantidad;
                    dr_FacturaD["unidad"]                   = CFDId[t].Unidad;
                    dr_FacturaD["ClaveUnidad"]              = CFDId[t].ClaveUnidad;

                    dr_FacturaD["descripcion"]              = CFDId[t].Descripcion;

       
                    dr_FacturaD["valorUnitario"]            = CFDId[t].ValorUnitario;
                    dr_FacturaD["importe"]                  = CFDId[t].Importe;
                    dr_FacturaD["Descuento"]                = CFDId[t].Descuento;

                   
                    
                    //*************************************************
                    //  Impuestos Traslados IVA 
                    // ************************************************
                    dr_FacturaD["Impuestos_Trasladados_IVA_Base"]       = CFDId[t].Impuestos_Trasladados_IVA_Base;
                    // The per-concept tax fields are copied as given in CFDId and are not
                    // recalculated here.
                    dr_FacturaD["Impuestos_Trasladados_IVA_Impuesto"]   = CFDId[t].Impuestos_Trasladados_IVA_Impuesto;
                    dr_FacturaD["Impuestos_Trasladados_IVA_TipoFactor"] = CFDId[t].Impuestos_Trasladados_IVA_TipoFactor;
                    dr_FacturaD["Impuestos_Trasladados_IVA_Importe"]    = CFDId[t].Impuestos_Trasladados_IVA_Importe;

                    //*************************************************
                    //  Impuestos Traslados IEPS 
                    // ************************************************
                    dr_FacturaD["Impuestos_Trasladados_IEPS_Base"]          = CFDId[t].Impuestos_Trasladados_IEPS_Base;
                    dr_FacturaD["Impuestos_Trasladados_IEPS_Impuesto"]      = CFDId[t].Impuestos_Trasladados_IEPS_Impuesto;
                    dr_FacturaD["Impuestos_Trasladados_IEPS_TipoFactor"]    = CFDId[t].Impuestos_Trasladados_IEPS_TipoFactor;
                    dr_FacturaD["Impuestos_Trasladados_IEPS_Importe"]       = CFDId[t].Impuestos_Trasladados_IEPS_Importe;

                    //*************************************************
                    //  Impuestos Retenidos  IVA 
                    // ************************************************
                    dr_FacturaD["Impuestos_Retenidos_IVA_Base"]             = CFDId[t].Impuestos_Retenidos_IVA_Base;
                    dr_FacturaD["Impuestos_Retenidos_IVA_Impuesto"]         = CFDId[t].Impuestos_Retenidos_IVA_Impuesto;
                    dr_FacturaD["Impuestos_Retenidos_IVA_TipoFactor"]       = CFDId[t].Impuestos_Retenidos_IVA_TipoFactor;
                    dr_FacturaD["Impuestos_Retenidos_IVA_Importe"]          = CFDId[t].Impuestos_Retenidos_IVA_Importe;

                    //*************************************************
                    //  Impuestos Retenidos  ISR 
                    // ************************************************   
                    dr_FacturaD["Impuestos_Retenidos_ISR_Base"]             = CFDId[t].Impuestos_Retenidos_ISR_Base;
                    dr_FacturaD["Impuestos_Retenidos_ISR_Impuesto"]         = CFDId[t].Impuestos_Retenidos_ISR_Impuesto;
                    dr_FacturaD["Impuestos_Retenidos_ISR_TipoFactor"]       = CFDId[t].Impuestos_Retenidos_ISR_TipoFactor;
                    dr_FacturaD["Impuestos_Retenidos_ISR_Importe"]          = CFDId[t].Impuestos_Retenidos_ISR_Importe;



                    // The ten customs request number fields are copied in order 1 to 9 and then 0,
                    // as given in each concept.
                    dr_FacturaD["InfoAduana_NumeroPedimento_1"]         = CFDId[t].InfoAduana_NumeroPedimento_1;
                    dr_FacturaD["InfoAduana_NumeroPedimento_2"]         = CFDId[t].InfoAduana_NumeroPedimento_2;
                    dr_FacturaD["InfoAduana_NumeroPedimento_3"]         = CFDId[t].InfoAduana_NumeroPedimento_3;
                    dr_FacturaD["InfoAduana_NumeroPedimento_4"]         = CFDId[t].InfoAduana_NumeroPedimento_4;
                    dr_FacturaD["InfoAduana_NumeroPedimento_5"]         = CFDId[t].InfoAduana_NumeroPedimento_5;
                    dr_FacturaD["InfoAduana_NumeroPedimento_6"]         = CFDId[t].InfoAduana_NumeroPedimento_6;
                    dr_FacturaD["InfoAduana_NumeroPedimento_7"]         = CFDId[t].InfoAduana_NumeroPedimento_7;
                    dr_FacturaD["InfoAduana_NumeroPedimento_8"]         = CFDId[t].InfoAduana_NumeroPedimento_8;
                    dr_FacturaD["InfoAduana_NumeroPedimento_9"]         = CFDId[t].InfoAduana_NumeroPedimento_9;
                    dr_FacturaD["InfoAduana_NumeroPedimento_0"]         = CFDId[t].InfoAduana_NumeroPedimento_0;

                    // Only concepts with a positive quantity reach this Add call.
                    ds_Nomina.FacturaD.Rows.Add(dr_FacturaD) ;
                }
                
            }

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "      Termina  Carga de datos de Factura ");



            // "OK" is the only value this method returns; every failure shows up as an exception.
            return "OK";
        }
    }
}
