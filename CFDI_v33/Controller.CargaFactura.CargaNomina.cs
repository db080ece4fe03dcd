/*
 * Turns the data of a stamped CFDI, held in flat structures, into rows of typed DataSets.
 * CargaFactura first builds a QR code from the stamp's UUID, the two RFCs, the total and the end
 * of the seal, and saves it as an image at CFDIg.ArchivoCBB. It then fills one FacturaG header row
 * with tax totals, stamp, issuer, receiver and commercial data, reads the QR and logo images back
 * as bytes, and adds one FacturaD row per concept. CargaNomina fills one _Nomina row with up to
 * three incapacity slots, then pairs perceptions and deductions by array position into NominaPyD
 * rows. Both methods add rows to the DataSet passed by ref and return "OK" when they finish; a
 * failure surfaces as an exception.
 */
using System;
using ThoughtWorks.QRCode.Codec;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text;
using CFDI_v33;

namespace CFDI_v33
{
    public partial class Controller
    {
        /// <summary>
        /// Builds the invoice rows and logs each step to CFDIg.ArchivoLog with a timestamp. The QR
        /// image must be written to disk before the header row is finished, because the row reads
        /// it back from the same path. Trim on a null Emisor_RFC, Receptor_RFC or
        /// DatosTimbrado_UUID throws before any file or row is written.
        /// </summary>
        public string CargaFactura(ref dsRecepcionPago ds_RecepcionPago, Structuras.CFDI_InfoGral CFDIg, Structuras.CFDI_Conceptos[] CFDId, Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados, Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones)
        {
            // **********  Carga Codigo BBQR  ************************
            Utilerias Utileria = new Utilerias();

            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Genera el CBBQR.  ");
            string server = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx";
            string epreRFC = CFDIg.Emisor_RFC.Trim();
            string rreRFC = CFDIg.Receptor_RFC.Trim();
            // The "0.00" format always gives two decimals and rounds, so a Total of 1234.5 becomes
            // "1234.50" and 1234.567 becomes "1234.57". string.Format uses the current culture, so
            // the decimal separator follows that culture.
            string montoTotal = string.Format("{0:0.00}", CFDIg.Total);
            string folioFiscalUUID = CFDIg.DatosTimbrado_UUID.Trim();
            string ultimos8Sello = "";
            try
            {
                // Takes the last eight characters of the seal; for a 344-character seal the start
                // index is 336. A seal shorter than eight characters gives a negative start and a
                // null seal gives a null reference; both throw and are caught, and the text "NO
                // HAY SELLO" is used instead.
                ultimos8Sello = CFDIg.Sello.Substring(CFDIg.Sello.Length - 8, 8);
            }
            catch { ultimos8Sello = "NO HAY SELLO"; }
            // The QR payload is the verification address followed by the parameters id, re, rr, tt
            // and fe, in that order, holding the UUID, issuer RFC, receiver RFC, formatted total
            // and last eight seal characters. The values are joined as they are, with no escaping.
            string data = server + "?&id=" + folioFiscalUUID + "&re=" + epreRFC + "&rr=" + rreRFC + "&tt=" + montoTotal + "&fe=" + ultimos8Sello;
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Genera el Archivo BMP del Codigo  QR  ");

            string Filename = CFDIg.ArchivoCBB;
            // Removes an existing image at the target path so that the code is regenerated for
            // each call. A failed delete is ignored, and Save later writes to the same path.
            if (File.Exists(Filename))
            {
                try
                {
                    File.Delete(Filename);
                }
                catch(Exception)
                {}
            }
            // Opaque white background and opaque black foreground. Converting to an ARGB int and
            // back through FromArgb gives the same two colors.
            int int_BackgroundColor = System.Drawing.Color.FromArgb(255, 255, 255, 255).ToArgb();
            int int_ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0, 0).ToArgb();

            QRCodeEncoder qRCodeEncoder = new QRCodeEncoder();
            // Byte mode can encode any character of the payload. QR alphanumeric mode allows only
            // digits, capital letters and a few symbols, so it cannot hold the lowercase letters
            // of the address.
            qRCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            // Each QR module is drawn as a 9 by 9 pixel square, so the bitmap size is nine times
            // the module count of the version the encoder picks.
            qRCodeEncoder.QRCodeScale = 9; ;
            // Level M of the QR standard lets a reader recover roughly 15% of damaged codewords.
            qRCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            qRCodeEncoder.QRCodeVersion = 0; // Auto-Encode version
            qRCodeEncoder.QRCodeBackgroundColor = System.Drawing.Color.FromArgb(int_BackgroundColor);
            qRCodeEncoder.QRCodeForegroundColor = System.Drawing.Color.FromArgb(int_ForegroundColor);
            // ASCII encoding turns any character outside ASCII, such as an Ñ in an RFC, into '?'
            // in the encoded bytes. The using block disposes the bitmap right after Save, so the
            // file is not held open by it.
            using (System.Drawing.Bitmap qr = qRCodeEncoder.Encode(data, System.Text.Encoding.ASCII)) qr.Save(Filename);
            // ****    COLOCA LA INFO EN FACTURAG        **********
            System.Data.DataRow dataRow_FacturaG = ds_RecepcionPago.FacturaG.NewRow();
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Asigna los Datos al renglon de FacturaG  ");
            dataRow_FacturaG["tipoDeComprobante"] = CFDIg.TipoDeComprobante;
            dataRow_FacturaG["version"] = CFDIg.Version;
            dataRow_FacturaG["serie"] = CFDIg.Serie;
            dataRow_FacturaG["folio"] = CFDIg.Folio;
            dataRow_FacturaG["fecha"] = CFDIg.Fecha;
            dataRow_FacturaG["formaDePago"] = CFDIg.FormaPago;
            dataRow_FacturaG["metodoDePago"] = CFDIg.MetodoPago;
            dataRow_FacturaG["condicionesDePago"] = CFDIg.CondicionesDePago;
            dataRow_FacturaG["Moneda"] = CFDIg.Moneda;
            dataRow_FacturaG["TipoCambio"] = CFDIg.TipoCambio;
            dataRow_FacturaG["subTotal"] = CFDIg.Subtotal;
            dataRow_FacturaG["descuento"] = CFDIg.Descuento;
            // Default values for the IVA and IEPS rate columns. The transferred-tax loop below
            // overwrites them only when an entry with the matching tax code is present.
            dataRow_FacturaG["impuesto"] = "IVA";
            dataRow_FacturaG["tasa"] = 0d;
            dataRow_FacturaG["LeyendaIEPS"] = "IEPS";
            dataRow_FacturaG["PIEPST"] = 0d;
            // totaliza impuestos trasnferidos 
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Calcula el TOTAL de los Impuestos Trasladdos y Retenidos   ");
            // These accumulators start at zero, so empty tax arrays give zero in all four total
            // columns.
            double Impuestos_Trasladados_IVA = 0;
            double Impuestos_Trasladados_IEPS = 0;
            double Impuestos_Retenidos_IVA = 0;
            double Impuestos_Retenidos_ISR = 0;

            // Entries with tax code 002 are summed into the IVA total and entries with code 003
            // into the IEPS total; any other code is ignored. The rate column keeps the TasaOCuota
            // of the last matching entry. For example, two 002 entries with Importe 16 and 8 and
            // rates 0.16 and 0.08 give importe 24 and tasa 0.08.
            for (int ci2 = 0; ci2 < Impuestos_Traslados.Length; ci2++)
            {
                if (Impuestos_Traslados[ci2].Impuesto == "002")
                {
                    dataRow_FacturaG["tasa"] = Impuestos_Traslados[ci2].TasaOCuota;
                    Impuestos_Trasladados_IVA = Impuestos_Trasladados_IVA + Impuestos_Traslados[ci2].Importe;
                }
                if (Impuestos_Traslados[ci2].Impuesto == "003")
                {
                    dataRow_FacturaG["PIEPST"] = Impuestos_Traslados[ci2].TasaOCuota;
                    Impuestos_Trasladados_IEPS = Impuestos_Trasladados_IEPS + Impuestos_Traslados[ci2].Importe;
                }
            }// for
            // Retained taxes: code 002 adds to retained IVA and code 001 adds to retained ISR;
            // other codes are ignored. No rate is stored for retentions.
            for (int ci3 = 0; ci3 < Impuestos_Retenciones.Length; ci3++)
            {
                if (Impuestos_Retenciones[ci3].Impuesto == "002")
                {
                    Impuestos_Retenidos_IVA = Impuestos_Retenidos_IVA + Impuestos_Retenciones[ci3].Importe;
                }
                if (Impuestos_Retenciones[ci3].Impuesto == "001")
                {
                    Impuestos_Retenidos_ISR = Impuestos_Retenidos_ISR + Impuestos_Retenciones[ci3].Importe;
                }
            }//for

            // The tax columns take the sums computed above and not any total held in CFDIg, while
            // "total" comes straight from CFDIg.Total. Nothing here checks that the two agree.
            dataRow_FacturaG["importe"] = Impuestos_Trasladados_IVA;
            dataRow_FacturaG["IIEPST"] = Impuestos_Trasladados_IEPS;
            dataRow_FacturaG["RISR"] = Impuestos_Retenidos_ISR;
            dataRow_FacturaG["RIVA"] = Impuestos_Retenidos_IVA;
            dataRow_FacturaG["total"] = CFDIg.Total;
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos de Sello Certificado UUID ");
            dataRow_FacturaG["Regimen"] = CFDIg.Emisor_RegimenFiscal;
            dataRow_FacturaG["motivoDescuento"] = "";
            dataRow_FacturaG["NumCtaPago"] = "";
            // The emitter's seal goes into both "sello" and "selloCFD".
            dataRow_FacturaG["sello"] = CFDIg.Sello;
            dataRow_FacturaG["noCertificado"] = CFDIg.NoCertificado;
            dataRow_FacturaG["certificado"] = CFDIg.Certificado;
            dataRow_FacturaG["versiont"] = CFDIg.DatosTimbrado_versiont;
            dataRow_FacturaG["noCertificadoSAT"] = CFDIg.DatosTimbrado_noCertificadoSAT;
            dataRow_FacturaG["FechaTimbrado"] = CFDIg.DatosTimbrado_FechaTimbrado;
            dataRow_FacturaG["UUID"] = CFDIg.DatosTimbrado_UUID;
            dataRow_FacturaG["selloCFD"] = CFDIg.Sello;
            dataRow_FacturaG["selloSAT"] = CFDIg.DatosTimbrado_selloSAT;
            dataRow_FacturaG["CadenaOriginalSAT"] = CFDIg.DatosTimbrado_CadenaTimbrado;
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos de Emisor ");
            dataRow_FacturaG["erfc"] = CFDIg.Emisor_RFC;
            dataRow_FacturaG["enombre"] = CFDIg.Emisor_Nombre;
            dataRow_FacturaG["ecalle"] = CFDIg.DatosComerciales_ecalle;
            dataRow_FacturaG["enoExterior"] = CFDIg.DatosComerciales_enoExterior;
            dataRow_FacturaG["enoInterior"] = CFDIg.DatosComerciales_enoInterior;
            dataRow_FacturaG["ereferencia"] = CFDIg.DatosComerciales_ereferencia;
            dataRow_FacturaG["ecolonia"] = CFDIg.DatosComerciales_ecolonia;
            dataRow_FacturaG["elocalidad"] = CFDIg.DatosComerciales_elocalidad;
            dataRow_FacturaG["emunicipio"] = CFDIg.DatosComerciales_emunicipio;
            dataRow_FacturaG["eestado"] = CFDIg.DatosComerciales_eestado;
            dataRow_FacturaG["epais"] = CFDIg.DatosComerciales_epais;
            dataRow_FacturaG["ecodigoPostal"] = CFDIg.DatosComerciales_ecodigoPostal;
            // A null or empty issuer phone is stored as an empty string. The other address fields,
            // and rTelefono further down, are assigned as they are.
            if (string.IsNullOrEmpty(CFDIg.DatosComerciales_eTelefono)) dataRow_FacturaG["eTelefono"] = ""; else dataRow_FacturaG["eTelefono"] = CFDIg.DatosComerciales_eTelefono;
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos de XEmisor ");
            // The x-prefixed address columns repeat the issuer's e-prefixed address values field
            // by field.
            dataRow_FacturaG["xcalle"] = CFDIg.DatosComerciales_ecalle;
            dataRow_FacturaG["xnoExterior"] = CFDIg.DatosComerciales_enoExterior;
            dataRow_FacturaG["xnoInterior"] = CFDIg.DatosComerciales_enoInterior;
            dataRow_FacturaG["xreferencia"] = CFDIg.DatosComerciales_ereferencia;
            dataRow_FacturaG["xcolonia"] = CFDIg.DatosComerciales_ecolonia;
            dataRow_FacturaG["xlocalidad"] = CFDIg.DatosComerciales_elocalidad;
            dataRow_FacturaG["xmunicipio"] = CFDIg.DatosComerciales_emunicipio;
            dataRow_FacturaG["xestado"] = CFDIg.DatosComerciales_eestado;
            dataRow_FacturaG["xpais"] = CFDIg.DatosComerciales_epais;
            dataRow_FacturaG["xcodigoPostal"] = CFDIg.DatosComerciales_ecodigoPostal;

            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos de Receptor ");
            dataRow_FacturaG["rrfc"] = CFDIg.Receptor_RFC;
            dataRow_FacturaG["rnombre"] = CFDIg.Receptor_Nombre;
            dataRow_FacturaG["rcalle"] = CFDIg.DatosComerciales_rcalle;
            dataRow_FacturaG["rnoExterior"] = CFDIg.DatosComerciales_rnoExterior;
            dataRow_FacturaG["rnoInterior"] = CFDIg.DatosComerciales_rnoInterior;
            dataRow_FacturaG["rreferencia"] = CFDIg.DatosComerciales_rreferencia;
            dataRow_FacturaG["rcolonia"] = CFDIg.DatosComerciales_rcolonia;
            dataRow_FacturaG["rlocalidad"] = CFDIg.DatosComerciales_rlocalidad;
            dataRow_FacturaG["rmunicipio"] = CFDIg.DatosComerciales_rmunicipio;
            dataRow_FacturaG["restado"] = CFDIg.DatosComerciales_restado;
            dataRow_FacturaG["rpais"] = CFDIg.DatosComerciales_rpais;
            dataRow_FacturaG["rcodigoPostal"] = CFDIg.DatosComerciales_rcodigoPostal;
            dataRow_FacturaG["rTelefono"] = CFDIg.DatosComerciales_rTelefono;

            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos Comerciales ");
            dataRow_FacturaG["CveCliente"] = CFDIg.DatosComerciales_CveCliente;
            dataRow_FacturaG["Vendedor"] = CFDIg.DatosComerciales_Vendedor;
            dataRow_FacturaG["Embarque"] = CFDIg.DatosComerciales_Embarque;
            dataRow_FacturaG["Proveedo"] = CFDIg.DatosComerciales_Proveedo;
            dataRow_FacturaG["OrdenCompra"] = CFDIg.DatosComerciales_OrdenCompra;
            dataRow_FacturaG["PedidoVenta"] = CFDIg.DatosComerciales_PedidoVenta;
            dataRow_FacturaG["RemisionSal"] = CFDIg.DatosComerciales_RemisionSal;
            dataRow_FacturaG["Observaciones"] = CFDIg.DatosComerciales_Observaciones;
            dataRow_FacturaG["Nota1"] = CFDIg.DatosComerciales_Nota1;
            dataRow_FacturaG["Nota2"] = CFDIg.DatosComerciales_Nota2;
            dataRow_FacturaG["Nota3"] = CFDIg.DatosComerciales_Nota3;
            dataRow_FacturaG["LeyendaSAT1"] = CFDIg.DatosComerciales_LeyendaSAT1;
            dataRow_FacturaG["LeyendaSAT2"] = CFDIg.DatosComerciales_LeyendaSAT2;
            dataRow_FacturaG["LeyendaSAT3"] = CFDIg.DatosComerciales_LeyendaSAT3;
            dataRow_FacturaG["ImporteConLetra"] = CFDIg.DatosComerciales_ImporteConLetra;
            dataRow_FacturaG["EncaCFD"] = CFDIg.DatosComerciales_EncaCFD;
            dataRow_FacturaG["EncaTitulo1"] = CFDIg.DatosComerciales_EncaTitulo1;
            dataRow_FacturaG["EncaTitulo2"] = CFDIg.DatosComerciales_EncaTitulo2;
            dataRow_FacturaG["EncaTitulo3"] = CFDIg.DatosComerciales_EncaTitulo3;
            dataRow_FacturaG["Logotipo1"] = CFDIg.DatosComerciales_Logotipo1;
            dataRow_FacturaG["Logotipo2"] = CFDIg.DatosComerciales_Logotipo2;
            // Provisional value. The block after the commercial fields overwrites CBBQR with the
            // bytes of the QR file written above.
            dataRow_FacturaG["CBBQR"] = CFDIg.DatosComerciales_CBBQR;
            // The FFO columns are always blank, with a zero TotalFFO.
            dataRow_FacturaG["FFO"] = "";
            dataRow_FacturaG["SerieFFO"] = "";
            dataRow_FacturaG["FechaFFO"] = "";
            dataRow_FacturaG["TotalFFO"] = 0d;
            dataRow_FacturaG["eCorreo"] = CFDIg.DatosComerciales_eCorreo;
            dataRow_FacturaG["ePaginaWeb"] = CFDIg.DatosComerciales_ePaginaWeb;
            dataRow_FacturaG["UsoCFDI"] = CFDIg.Receptor_UsoCFDI;

            // This reads back the file written above, so the Save must succeed before this point,
            // or FromFile throws. Image.FromFile keeps the file open until the image is disposed,
            // so it is disposed once its bytes are taken.
            using (System.Drawing.Image imagen = System.Drawing.Image.FromFile(Filename)) dataRow_FacturaG["CBBQR"] = Utileria.ImageToByte(imagen);
            // The logo replaces DatosComerciales_Logotipo1 only when its file exists; otherwise
            // the value assigned earlier stays. Image.FromFile throws if the file exists but is
            // not a readable image, and the row is then never added.
            if (File.Exists(CFDIg.ArchivoLogo1)) using (System.Drawing.Image logo = System.Drawing.Image.FromFile(CFDIg.ArchivoLogo1)) dataRow_FacturaG["Logotipo1"] = Utileria.ImageToByte(logo);

            // The header row is added only after every column is set, so FacturaG never holds a
            // half-filled row from this method.
            ds_RecepcionPago.FacturaG.Rows.Add(dataRow_FacturaG);

            //********** COLOCA RENGLONES EN FACTURAD  *********
            for (int ci = 0; ci < CFDId.Length; ci++)
            {
                // Concepts whose Cantidad is zero or negative get no FacturaD row. Each detail row
                // repeats the header's serie and folio, which tie it to the FacturaG row.
                if (CFDId[ci].Cantidad > 0)
                {
                    Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "         Datos Concepto " + ci.ToString());
                    System.Data.DataRow dataRow_FacturaD = ds_RecepcionPago.FacturaD.NewRow();
                    dataRow_FacturaD["serie"] = CFDIg.Serie;
                    dataRow_FacturaD["folio"] = CFDIg.Folio;
                    dataRow_FacturaD["noIdentificacion"] = CFDId[ci].NoIdentificacion;
                    dataRow_FacturaD["ClaveProdServ"] = CFDId[ci].ClaveProdServ;
                    dataRow_FacturaD["cantidad"] = CFDId[ci].Cantidad;
                    dataRow_FacturaD["unidad"] = CFDId[ci].Unidad;
                    dataRow_FacturaD["ClaveUnidad"] = CFDId[ci].ClaveUnidad;
                    dataRow_FacturaD["descripcion"] = CFDId[ci].Descripcion;
                    dataRow_FacturaD["valorUnitario"] = CFDId[ci].ValorUnitario;
                    dataRow_FacturaD["importe"] = CFDId[ci].Importe;
                    dataRow_FacturaD["Descuento"] = CFDId[ci].Descuento;
                    dataRow_FacturaD["Impuestos_Trasladados_IVA_Base"] = CFDId[ci].Impuestos_Trasladados_IVA_Base;
                    dataRow_FacturaD["Impuestos_Trasladados_IVA_Impuesto"] = CFDId[ci].Impuestos_Trasladados_IVA_Impuesto;
                    dataRow_FacturaD["Impuestos_Trasladados_IVA_TipoFactor"] = CFDId[ci].Impuestos_Trasladados_IVA_TipoFactor;
                    dataRow_FacturaD["Impuestos_Trasladados_IVA_Importe"] = CFDId[ci].Impuestos_Trasladados_IVA_Importe;
                    dataRow_FacturaD["Impuestos_Trasladados_IEPS_Base"] = CFDId[ci].Impuestos_Trasladados_IEPS_Base;
                    dataRow_FacturaD["Impuestos_Trasladados_IEPS_Impuesto"] = CFDId[ci].Impuestos_Trasladados_IEPS_Impuesto;
                    dataRow_FacturaD["Impuestos_Trasladados_IEPS_TipoFactor"] = CFDId[ci].Impuestos_Trasladados_IEPS_TipoFactor;
                    dataRow_FacturaD["Impuestos_Trasladados_IEPS_Importe"] = CFDId[ci].Impuestos_Trasladados_IEPS_Importe;
                    dataRow_FacturaD["Impuestos_Retenidos_IVA_Base"] = CFDId[ci].Impuestos_Retenidos_IVA_Base;
                    dataRow_FacturaD["Impuestos_Retenidos_IVA_Impuesto"] = CFDId[ci].Impuestos_Retenidos_IVA_Impuesto;
                    dataRow_FacturaD["Impuestos_Retenidos_IVA_TipoFactor"] = CFDId[ci].Impuestos_Retenidos_IVA_TipoFactor;
                    dataRow_FacturaD["Impuestos_Retenidos_IVA_Importe"] = CFDId[ci].Impuestos_Retenidos_IVA_Importe;
                    dataRow_FacturaD["Impuestos_Retenidos_ISR_Base"] = CFDId[ci].Impuestos_Retenidos_ISR_Base;
                    dataRow_FacturaD["Impuestos_Retenidos_ISR_Impuesto"] = CFDId[ci].Impuestos_Retenidos_ISR_Impuesto;
                    dataRow_FacturaD["Impuestos_Retenidos_ISR_TipoFactor"] = CFDId[ci].Impuestos_Retenidos_ISR_TipoFactor;
                    dataRow_FacturaD["Impuestos_Retenidos_ISR_Importe"] = CFDId[ci].Impuestos_Retenidos_ISR_Importe;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_1"] = CFDId[ci].InfoAduana_NumeroPedimento_1;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_2"] = CFDId[ci].InfoAduana_NumeroPedimento_2;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_3"] = CFDId[ci].InfoAduana_NumeroPedimento_3;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_4"] = CFDId[ci].InfoAduana_NumeroPedimento_4;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_5"] = CFDId[ci].InfoAduana_NumeroPedimento_5;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_6"] = CFDId[ci].InfoAduana_NumeroPedimento_6;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_7"] = CFDId[ci].InfoAduana_NumeroPedimento_7;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_8"] = CFDId[ci].InfoAduana_NumeroPedimento_8;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_9"] = CFDId[ci].InfoAduana_NumeroPedimento_9;
                    dataRow_FacturaD["InfoAduana_NumeroPedimento_0"] = CFDId[ci].InfoAduana_NumeroPedimento_0;
                    ds_RecepcionPago.FacturaD.Rows.Add(dataRow_FacturaD);
                }
            }//for
            Utileria.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString() + "      Termina  Carga de datos de Factura " );
            // Returns "OK" whenever the method reaches its end; no other string is returned.
            return "OK";

        }
        /// <summary>
        /// Builds the payroll rows. Only serie and folio are taken from CFDIg, and this method
        /// writes no log and no QR image. A null array among the three lists throws when its Length
        /// is read.
        /// </summary>
        public string CargaNomina(ref dsNomina ds_Nomina, Structuras.CFDI_InfoGral CFDIg, Structuras.CFDI_Nomina Nomina, Structuras.CFDI_Nomina_Deduccion[] Deducciones, Structuras.CFDI_Nomina_Percepcion[] Percepciones, Structuras.CFDI_Nomina_Incapacidades[] Incapacidades)
        {
            // One _Nomina row per call, filled field by field from the Nomina structure.
            System.Data.DataRow dataRow_Nomina=ds_Nomina._Nomina.NewRow();
            dataRow_Nomina["Version"] = Nomina.Version;
            dataRow_Nomina["TipoNomina"] = Nomina.TipoNomina;
            dataRow_Nomina["FechaPago"] = Nomina.FechaPago;
            dataRow_Nomina["FechaInicialPago"] = Nomina.FechaInicialPago;
            dataRow_Nomina["FechaFinalPago"] = Nomina.FechaFinalPago;
            dataRow_Nomina["NumDiasPagados"] = Nomina.NumDiasPagados;
            dataRow_Nomina["TotalPercepciones"] = Nomina.TotalPercepciones;
            dataRow_Nomina["TotalDeducciones"] = Nomina.TotalDeducciones;
            dataRow_Nomina["TotalOtrosPagos"] = Nomina.TotalOtrosPagos;
            dataRow_Nomina["Emisor_CURP"] = Nomina.Emisor_CURP;
            dataRow_Nomina["Emisor_RegistroPatronal"] = Nomina.Emisor_RegistroPatronal;
            dataRow_Nomina["Emisor_RfcPatronOrigen"] = Nomina.Emisor_RfcPatronOrigen;
            dataRow_Nomina["Emisor_RegimenFiscal"] = Nomina.Emisor_RegimenFiscal;
            dataRow_Nomina["Receptor_CURP"] = Nomina.Receptor_CURP;
            dataRow_Nomina["Receptor_NumSeguridadSocial"] = Nomina.Receptor_NumSeguridadSocial;
            dataRow_Nomina["Receptor_FechaInicioRelLaboral"] = Nomina.Receptor_FechaInicioRelLaboral;
            dataRow_Nomina["eceptor_Antiguedad"] = Nomina.Receptor_Antiguedad;
            dataRow_Nomina["Receptor_TipoContrato"] = Nomina.Receptor_TipoContrato;
            dataRow_Nomina["Receptor_Sindicalizado"] = Nomina.Receptor_Sindicalizado;
            dataRow_Nomina["Receptor_TipoJornada"] = Nomina.Receptor_TipoJornada;
            dataRow_Nomina["Receptor_TipoRegimen"] = Nomina.Receptor_TipoRegimen;
            dataRow_Nomina["Receptor_NumEmpleado"] = Nomina.Receptor_NumEmpleado;
            dataRow_Nomina["Receptor_Departamento"] = Nomina.Receptor_Departamento;
            dataRow_Nomina["Receptor_Puesto"] = Nomina.Receptor_Puesto;
            dataRow_Nomina["Receptor_RiesgoPuesto"] = Nomina.Receptor_RiesgoPuesto;
            dataRow_Nomina["Receptor_PeriodicidadPago"] = Nomina.Receptor_PeriodicidadPago;
            dataRow_Nomina["Receptor_Banco"] = Nomina.Receptor_Banco;
            dataRow_Nomina["Receptor_CuentaBancaria"] = Nomina.Receptor_CuentaBancaria;
            dataRow_Nomina["Receptor_SalarioBaseCotApor"] = Nomina.Receptor_SalarioBaseCotApor;
            dataRow_Nomina["Receptor_SalarioDiarioIntegrado"] = Nomina.Receptor_SalarioDiarioIntegrado;
            dataRow_Nomina["Receptor_ClaveEntFed"] = Nomina.Receptor_ClaveEntFed;
            dataRow_Nomina["Receptor_SubContratacion_RfcLabora"] = Nomina.Receptor_SubContratacion_RfcLabora;
            dataRow_Nomina["Receptor_SubContratacion_PorcentajeTiempo"] = Nomina.Receptor_SubContratacion_PorcentajeTiempo;
            dataRow_Nomina["Percepciones_TotalSueldos"] = Nomina.Percepciones_TotalSueldos;
            dataRow_Nomina["Percepciones_TotalSeparacionIndemnizacion"] = Nomina.Percepciones_TotalSeparacionIndemnizacion;
            dataRow_Nomina["Percepciones_TotalJubilacionPensionRetiro"] = Nomina.Percepciones_TotalJubilacionPensionRetiro;
            dataRow_Nomina["Percepciones_TotalGravado"] = Nomina.Percepciones_TotalGravado;
            dataRow_Nomina["Percepciones_TotalExento"] = Nomina.Percepciones_TotalExento;
            dataRow_Nomina["Deducciones_TotalOtrasDeducciones"] = Nomina.Deducciones_TotalOtrasDeducciones;
            dataRow_Nomina["Deducciones_TotalImpuestosRetenidos"] = Nomina.Deducciones_TotalImpuestosRetenidos;
            dataRow_Nomina["JubilacionPensionRetiro_TotalUnaExhibicion"] = Nomina.JubilacionPensionRetiro_TotalUnaExhibicion;
            dataRow_Nomina["JubilacionPensionRetiro_TotalParcialidad"] = Nomina.JubilacionPensionRetiro_TotalParcialidad;
            dataRow_Nomina["ubilacionPensionRetiro_MontoDiario"] = Nomina.JubilacionPensionRetiro_MontoDiario;
            dataRow_Nomina["JubilacionPensionRetiro_IngresoAcumulable"] = Nomina.JubilacionPensionRetiro_IngresoAcumulable;
            dataRow_Nomina["JubilacionPensionRetiro_IngresoNoAcumulable"] = Nomina.JubilacionPensionRetiro_IngresoNoAcumulable;
            dataRow_Nomina["SeparacionIndemnizacion_TotalPagado"] = Nomina.SeparacionIndemnizacion_TotalPagado;
            dataRow_Nomina["SeparacionIndemnizacion_NumAñosServicio"] = Nomina.SeparacionIndemnizacion_NumAñosServicio;
            dataRow_Nomina["SeparacionIndemnizacion_UltimoSueldoMensOrd"] = Nomina.SeparacionIndemnizacion_UltimoSueldoMensOrd;
            dataRow_Nomina["SeparacionIndemnizacion_IngresoAcumulable"] = Nomina.SeparacionIndemnizacion_IngresoAcumulable;
            dataRow_Nomina["SeparacionIndemnizacion_IngresoNoAcumulable"] = Nomina.SeparacionIndemnizacion_IngresoNoAcumulable;
            dataRow_Nomina["HorasExtra_D_Dias"] = Nomina.HorasExtra_D_Dias;
            dataRow_Nomina["HorasExtra_D_TipoHoras"] = Nomina.HorasExtra_D_TipoHoras;
            dataRow_Nomina["HorasExtra_D_HorasExtra"] = Nomina.HorasExtra_D_HorasExtra;
            dataRow_Nomina["HorasExtra_D_ImportePagado"] = Nomina.HorasExtra_D_ImportePagado;
            dataRow_Nomina["HorasExtra_T_Dias"] = Nomina.HorasExtra_T_Dias;
            dataRow_Nomina["HorasExtra_T_TipoHoras"] = Nomina.HorasExtra_T_TipoHoras;
            dataRow_Nomina["HorasExtra_T_HorasExtra"] = Nomina.HorasExtra_T_HorasExtra;
            dataRow_Nomina["HorasExtra_T_ImportePagado"] = Nomina.HorasExtra_T_ImportePagado;
            dataRow_Nomina["AccionesOTitulos_ValorMercado"] = Nomina.AccionesOTitulos_ValorMercado;
            dataRow_Nomina["AccionesOTitulos_PrecioAlOtorgarse"] = Nomina.AccionesOTitulos_PrecioAlOtorgarse;
            // ********     Incapacidades (solo 3 apuntadores   *********
            dataRow_Nomina["DiasIncapacidad1"] = "0";
            dataRow_Nomina["TipoIncapacidad1"] = "";
            dataRow_Nomina["Descuento1"] = "0.00";
            dataRow_Nomina["DiasIncapacidad2"] = "0";
            dataRow_Nomina["TipoIncapacidad2"] = "";
            dataRow_Nomina["Descuento2"] = "0.00";
            dataRow_Nomina["DiasIncapacidad3"] = "0";
            dataRow_Nomina["TipoIncapacidad3"] = "";
            dataRow_Nomina["Descuento3"] = "0.00";
            // Array positions 0, 1 and 2 map to slots 1, 2 and 3; any entry at position 3 or later
            // is ignored. An entry with DiasIncapacidad of zero or less leaves its own slot at the
            // defaults and does not move later entries up. For example, days of 0, 3 and 2 give
            // slot 1 at default, slot 2 with 3 days and slot 3 with 2 days.
            for (int iin = 0; iin < Incapacidades.Length; iin++)
            {
                if (Incapacidades[iin].DiasIncapacidad > 0)
                {
                    if (iin == 0)
                    {
                        dataRow_Nomina["DiasIncapacidad1"] = Incapacidades[iin].DiasIncapacidad;
                        dataRow_Nomina["TipoIncapacidad1"] = Incapacidades[iin].TipoIncapacidad;
                        dataRow_Nomina["Descuento1"] = Incapacidades[iin].Descuento;
                    }
                    if (iin == 1)
                    {
                        dataRow_Nomina["DiasIncapacidad2"] = Incapacidades[iin].DiasIncapacidad;
                        dataRow_Nomina["TipoIncapacidad2"] = Incapacidades[iin].TipoIncapacidad;
                        dataRow_Nomina["Descuento2"] = Incapacidades[iin].Descuento;
                    }
                    if (iin == 2)
                    {
                        dataRow_Nomina["DiasIncapacidad3"] = Incapacidades[iin].DiasIncapacidad;
                        dataRow_Nomina["TipoIncapacidad3"] = Incapacidades[iin].TipoIncapacidad;
                        dataRow_Nomina["Descuento3"] = Incapacidades[iin].Descuento;
                    }

                }
            }// for incapacidades 
            // The _Nomina row is complete at this point. The NominaPyD rows added next are
            // separate rows that share serie and folio.
            ds_Nomina._Nomina.Rows.Add(dataRow_Nomina);

            // Percepciones y deducciones 
            for (int ici = 0; ici < Math.Max(Percepciones.Length, Deducciones.Length); ici++)
            {
                // Flags for this index: 1 means the entry at this position qualifies for output.
                // Both flags reset on each pass.
                int Graba_Percepcion = 0;
                int Graba_Deduccion = 0;
                // Perceptions of type 016, 017 or 018 never produce a row, whatever their amounts.
                if (ici < Percepciones.Length && (Percepciones[ici].TipoPercepcion != "016") && (Percepciones[ici].TipoPercepcion != "017") && (Percepciones[ici].TipoPercepcion != "018"))
                {
                    string xp50 = "";
                    // Takes the first 11 characters in upper case, so "Otros pagos por subsidio"
                    // gives "OTROS PAGOS". A concept shorter than 11 characters leaves the prefix
                    // empty, and a null Concept throws here.
                    if (Percepciones[ici].Concepto.Length >= 11) xp50 = Percepciones[ici].Concepto.Substring(0, 11).ToUpper();
                    // A perception is written when gravado plus exento is above zero, or when its
                    // concept starts with "OTROS PAGOS" in any letter case even if the amount is
                    // zero. For example, 0 gravado and 0 exento with concept "Sueldo" is skipped.
                    if (Percepciones[ici].ImporteGravado + Percepciones[ici].ImporteExento > 0 || xp50 == "OTROS PAGOS")
                    {
                        Graba_Percepcion = 1;
                    }
                }
                // Percepciones and Deducciones are paired by array position into one NominaPyD
                // row. The loop runs over the longer of the two arrays, so these bound checks keep
                // the shorter one from throwing.
                if (ici < Deducciones.Length)
                {
                    // Only deductions with a positive Importe are written.
                    if (Deducciones[ici].Importe > 0)
                    {
                        Graba_Deduccion = 1;
                    }
                }
                // When both sides qualify they share one row. The perception and deduction are
                // joined only by their position in the arrays, and their contents may be
                // unrelated. If neither side qualifies, no row is added for this index.
                if (Graba_Percepcion == 1 && Graba_Deduccion == 1)
                {
                    System.Data.DataRow xNomina1 = ds_Nomina.NominaPyD.NewRow();
                    xNomina1["serie"] = CFDIg.Serie;
                    xNomina1["folio"] = CFDIg.Folio;
                    xNomina1["TipoPercepcion"] = Percepciones[ici].TipoPercepcion;
                    xNomina1["ClaveP"] = Percepciones[ici].Clave;
                    xNomina1["ConceptoP"] = Percepciones[ici].Concepto;
                    xNomina1["ImporteGravado"] = Percepciones[ici].ImporteGravado;
                    xNomina1["ImporteExento"] = Percepciones[ici].ImporteExento;
                    xNomina1["TipoDeduccion"] = Deducciones[ici].TipoDeduccion;
                    xNomina1["ClaveD"] = Deducciones[ici].Clave;
                    xNomina1["ConceptoD"] = Deducciones[ici].Concepto;
                    xNomina1["Importe"] = Deducciones[ici].Importe;
                    ds_Nomina.NominaPyD.Rows.Add(xNomina1);
                }
                // Perception only: the deduction columns get empty text and an Importe of "0.00".
                if (Graba_Percepcion == 1 && Graba_Deduccion == 0)
                {
                    System.Data.DataRow xNomina1 = ds_Nomina.NominaPyD.NewRow();
                    xNomina1["serie"] = CFDIg.Serie;
                    xNomina1["folio"] = CFDIg.Folio;
                    xNomina1["TipoPercepcion"] = Percepciones[ici].TipoPercepcion;
                    xNomina1["ClaveP"] = Percepciones[ici].Clave;
                    xNomina1["ConceptoP"] = Percepciones[ici].Concepto;
                    xNomina1["ImporteGravado"] = Percepciones[ici].ImporteGravado;
                    xNomina1["ImporteExento"] = Percepciones[ici].ImporteExento;
                    xNomina1["TipoDeduccion"] = "";
                    xNomina1["ClaveD"] = "";
                    xNomina1["ConceptoD"] = "";
                    xNomina1["Importe"] = "0.00";
                    ds_Nomina.NominaPyD.Rows.Add(xNomina1);
                }
                // Deduction only: the perception columns get empty text and zero amounts written
                // as "0.00".
                if (Graba_Percepcion == 0 && Graba_Deduccion == 1)
                {
                    System.Data.DataRow xNomina1 = ds_Nomina.NominaPyD.NewRow();
                    xNomina1["serie"] = CFDIg.Serie;
                    xNomina1["folio"] = CFDIg.Folio;
                    xNomina1["TipoPercepcion"] = "";
                    xNomina1["ClaveP"] = "";
                    xNomina1["ConceptoP"] = "";
                    xNomina1["ImporteGravado"] = "0.00";
                    xNomina1["ImporteExento"] = "0.00";
                    xNomina1["TipoDeduccion"] = Deducciones[ici].TipoDeduccion;
                    xNomina1["ClaveD"] = Deducciones[ici].Clave;
                    xNomina1["ConceptoD"] = Deducciones[ici].Concepto;
                    xNomina1["Importe"] = Deducciones[ici].Importe;
                    ds_Nomina.NominaPyD.Rows.Add(xNomina1);
                }
            } //for            
            // Returns "OK" after all rows are added; an error during the loops surfaces as an
            // exception and not as another return value.
            return "OK";

        }



    }//Class




}
