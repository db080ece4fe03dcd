/*
 * Builds an unsigned payment-receipt CFDI 3.3 XML and renders a payroll receipt to PDF or a
 * printer, as two methods of the partial Controller class. GeneraXML_Pago reads certificate data
 * and then builds the Comprobante tree with the payment complement under the pago10 prefix. It
 * writes that tree to a temporary file so an XSLT can produce the cadena original, signs that
 * string, puts the seal back into the tree and saves the result. GeneraPDF_Nomina fills a dsNomina
 * dataset through CargaFactura and then CargaNomina, binds it to a Crystal Reports template, and
 * exports, prints or opens the output depending on VizualizaPDF. Both methods log each step to
 * CFDIg.ArchivoLog and report failure as a returned string starting with "ERROR" instead of
 * throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Web;
using System.Diagnostics;
using CrystalDecisions.ReportSource;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.Security.Cryptography.X509Certificates;

namespace CFDI_v33
{
    public partial class Controller
    {


        /// <summary>
        /// Returns "OK" after saving the sealed XML to CFDIg.ArchXmlSinTimbre, or "ERROR " plus the
        /// exception message. Any exception inside the try leads to that error string, including a
        /// null string field whose Length is read. The sealing at the end has to run after every
        /// node is appended, because the cadena original is computed from the finished tree.
        /// </summary>
        public string GeneraXML_Pago(
                                    Structuras.CFDI_InfoGral CFDIg,
                                    Structuras.CFDI_Conceptos[] CFDId,
                                    Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados,
                                    Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones,
                                    Structuras.CFDI_Pagos CFDI_Pagos,
                                    Structuras.CFDI_Pago[] CFDI_Pago,
                                    Structuras.CFDI_PagoDocumentoRelacionado[] CFDI_PagoDocumentoRelacionado
                                    )
        
        {
            // A single Utilerias instance serves logging, attribute writing, file output, cadena
            // original generation and sealing for the whole call.
            Utilerias oUtils = new Utilerias();

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    Inicia rutina de GeneraXML en la dll CFDI_v33  ");

            try
            {
                // sError and sWarnning receive values from both Sello calls, but nothing below
                // reads them, so a sealing problem reported only through them does not change the
                // returned "OK".
                string sSello = "";
                string sCertificado = "";
                string sError = "0";
                string sWarnning = "";
                string NoCertificado = "";

                /////////////////////////////////////////////
                //Obtiene el Certificado y NoCertificado
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se obtiene el Certificado y No de Certificado ");
                // This first Sello call signs a fixed placeholder text, so the seal it returns is
                // not the final one. The call is used for NoCertificado and the certificate text,
                // which must be in the tree before the cadena original is produced.
                oUtils.Sello("SoloSeCorreEstaRtnParaObtenerDatosDelCertificado",
                    CFDIg.ArchivoCer, CFDIg.ArchivoKey, CFDIg.Contrasena, CFDIg.ArchivoLog,
                  out sSello, out NoCertificado, out sCertificado, out sError, out sWarnning);

                //Elimina del certificado los caracteres que por alguna rason si se colocan en el xml 
                //no permite generar el sello del CFD
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Quita del certificado los caracteres con codigo ascci 10 y 13  ");
                string CertificadoNew = "";
                // Strips carriage returns (13) and line feeds (10) so the certificate becomes a
                // single line, e.g. "AB\r\nCD" becomes "ABCD". Per the comment above, leaving them
                // in the Certificado attribute stops the seal from being generated.
                foreach (char c in sCertificado)
                {
                    if (((int)c) != 13 && ((int)c) != 10)
                        CertificadoNew += c.ToString();
                }
                sCertificado = CertificadoNew;

                ///////////////////////////////////////////
                //Generacion del XML del CFDI v3.3
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Declaración de variables del proceso  ");

                // The cfdi namespace and its XSD location are paired in xsi:schemaLocation below;
                // every CFDI element is created in this namespace with the "cfdi" prefix.
                string cfdi = "http://www.sat.gob.mx/cfd/3";
                string schemaLocation = "http://www.sat.gob.mx/sitio_internet/cfd/3/cfdv33.xsd";
                string sPrefijo = "cfdi";

                // The payment complement namespace and schema; Pagos, Pago and DoctoRelacionado
                // are created in it with the "pago10" prefix.
                string pag = "http://www.sat.gob.mx/Pagos";
                string schemaLocationPag = "http://www.sat.gob.mx/sitio_internet/cfd/Pagos/Pagos10.xsd";
                string sPrefijoPag = "pago10";



                //---Declaración  del XML y nodos que se van a usar  
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Declaración del XML y nodis que se van a usar ");

                // DocumentElement is still null here, so InsertBefore with a null reference node
                // appends the UTF-8 declaration as the document's first child, ahead of the
                // Comprobante appended at the end.
                var cXml = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = cXml.CreateXmlDeclaration("1.0", "UTF-8", null);
                XmlElement root = cXml.DocumentElement;
                cXml.InsertBefore(xmldecl, root);


                //******************************************
                //   Se agregan todos los nodos al XML 
                //******************************************

                /////////////////////////////////////////
                //Se define el nodo Comprobante
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Comprobante  ");

                // Every namespace declaration the document uses is set on the root, and
                // schemaLocation lists namespace and XSD pairs separated by spaces: cfdi, its xsd,
                // Pagos, its xsd.
                XmlNode nodeComprobante = cXml.CreateNode(XmlNodeType.Element, "Comprobante", cfdi);
                nodeComprobante.Prefix = sPrefijo;
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "xmlns:" + sPrefijo, cfdi, "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "xmlns:" + sPrefijoPag, pag, "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "xsi:schemaLocation", cfdi + " " + schemaLocation + " " + pag + " " + schemaLocationPag, "");

                oUtils.AgregaAtributo("S", "N", ref cXml, ref nodeComprobante, "Version", CFDIg.Version, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "Serie", CFDIg.Serie, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "Folio", CFDIg.Folio, "");
                oUtils.AgregaAtributo("S", "D", ref cXml, ref nodeComprobante, "Fecha", CFDIg.Fecha, "");

                // SubTotal and Total are written with the "{0:0}" format, which keeps no decimals
                // and rounds, e.g. 1234.56 becomes "1235" and 0 becomes "0".
                double dSubtotal = CFDIg.Subtotal;
                double dTotal = CFDIg.Total;

                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "SubTotal", string.Format("{0:0}", dSubtotal), "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "Total", string.Format("{0:0}", dTotal), "");

                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "Moneda", CFDIg.Moneda, "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "LugarExpedicion", CFDIg.LugarExpedicion, "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeComprobante, "TipoDeComprobante", CFDIg.TipoDeComprobante, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "NoCertificado", NoCertificado, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "Certificado", sCertificado, "");
                // Sello receives the placeholder seal from the first Sello call at this point; the
                // attribute is set again near the end with the seal computed over the cadena
                // original.
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "Sello", sSello, "");

                //Se define el nodo CFDI Relacionado
                if (CFDIg.CfdiRelacionado_TipoRelacion.Length > 0)
                {

                    // This block runs only when TipoRelacion is non-empty. UUID1 is then always
                    // written, even if empty, while UUID2 and UUID3 are added only when their
                    // Length is above zero, giving one to three CfdiRelacionado children.
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionados  ");
                    XmlNode nodeCfdiRelacionados = cXml.CreateNode(XmlNodeType.Element, "CfdiRelacionados", cfdi);
                    nodeCfdiRelacionados.Prefix = sPrefijo;
                    oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeCfdiRelacionados, "TipoRelacion", CFDIg.CfdiRelacionado_TipoRelacion, "");

                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionado 1 ");
                    XmlNode cfdiRel = cXml.CreateNode(XmlNodeType.Element, "CfdiRelacionado", cfdi);
                    cfdiRel.Prefix = sPrefijo;
                    oUtils.AgregaAtributo("N", "C", ref cXml, ref cfdiRel, "UUID", CFDIg.CfdiRelacionado_UUID1, "");

                    nodeCfdiRelacionados.AppendChild(cfdiRel);

                    // A second CfdiRelacionado element is created into the same variable; the
                    // first is already appended, so it is not lost.
                    if (CFDIg.CfdiRelacionado_UUID2.Length > 0)
                    {
                        oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionado  ");
                        cfdiRel = cXml.CreateNode(XmlNodeType.Element, "CfdiRelacionado", cfdi);
                        cfdiRel.Prefix = sPrefijo;
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref cfdiRel, "UUID", CFDIg.CfdiRelacionado_UUID2, "");

                        nodeCfdiRelacionados.AppendChild(cfdiRel);
                    }

                    if (CFDIg.CfdiRelacionado_UUID3.Length > 0)
                    {
                        oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionado  3");
                        cfdiRel = cXml.CreateNode(XmlNodeType.Element, "CfdiRelacionado", cfdi);
                        cfdiRel.Prefix = sPrefijo;
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref cfdiRel, "UUID", CFDIg.CfdiRelacionado_UUID3, "");

                        nodeCfdiRelacionados.AppendChild(cfdiRel);
                    }


                    // CfdiRelacionados is appended before Emisor, Receptor, Conceptos and
                    // Complemento, and the XML keeps the order in which children are appended.
                    nodeComprobante.AppendChild(nodeCfdiRelacionados);

                }
                // Se define el nodo Emisor
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Emisor  ");

                // Emisor and Receptor are both appended to Comprobante in this order, right after
                // the optional CfdiRelacionados.
                XmlNode nodeEmisor = cXml.CreateNode(XmlNodeType.Element, "Emisor", cfdi);
                nodeEmisor.Prefix = sPrefijo;
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeEmisor, "Rfc", CFDIg.Emisor_RFC, "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeEmisor, "Nombre", CFDIg.Emisor_Nombre, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeEmisor, "RegimenFiscal", CFDIg.Emisor_RegimenFiscal, "");
                nodeComprobante.AppendChild(nodeEmisor);

                // Se define el nodo Receptor
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Receptor  ");

                XmlNode nodeReceptor = cXml.CreateNode(XmlNodeType.Element, "Receptor", cfdi);
                nodeReceptor.Prefix = sPrefijo;
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeReceptor, "Rfc", CFDIg.Receptor_RFC, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeReceptor, "Nombre", CFDIg.Receptor_Nombre, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeReceptor, "ResidenciaFiscal", CFDIg.Receptor_ResidenciaFiscal, "");
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeReceptor, "NumRegIdTrib", CFDIg.Receptor_NumRegIdTrib, "");
                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeReceptor, "UsoCFDI", CFDIg.Receptor_UsoCFDI, "");
                nodeComprobante.AppendChild(nodeReceptor);

                // Se define el nodo Conceptos
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Concepto  ");

                // The Conceptos element is always appended, even if no item passes the filter
                // below, in which case it has no children.
                XmlNode nodeConceptos = cXml.CreateNode(XmlNodeType.Element, "Conceptos", cfdi);
                nodeConceptos.Prefix = sPrefijo;

                //Nodos de conceptos Detalle
                for (int i = 0; i < CFDId.Length; i++)
                {
                    // Only items with Cantidad above zero become Concepto elements, so unused
                    // array slots with zero or negative quantity are skipped.
                    if (CFDId[i].Cantidad > 0)
                    {
                        XmlNode nodeConcepto = cXml.CreateNode(XmlNodeType.Element, "Concepto", cfdi);
                        nodeConcepto.Prefix = sPrefijo;

                        // Cantidad, ValorUnitario and Importe all use "{0:0}", which rounds to
                        // whole numbers, e.g. a ValorUnitario of 0.4 becomes "0".
                        string ValorUnitario = string.Format("{0:0}", CFDId[i].ValorUnitario);
                        oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeConcepto, "ClaveProdServ", CFDId[i].ClaveProdServ, "");
                        oUtils.AgregaAtributo("S", "N", ref cXml, ref nodeConcepto, "Cantidad", string.Format("{0:0}", CFDId[i].Cantidad), "");
                        oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeConcepto, "ClaveUnidad", CFDId[i].ClaveUnidad, "");
                        oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeConcepto, "Descripcion", CFDId[i].Descripcion, "");
                        oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeConcepto, "ValorUnitario", ValorUnitario, "");
                        oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeConcepto, "Importe", string.Format("{0:0}", CFDId[i].Importe), "");

                        nodeConceptos.AppendChild(nodeConcepto);
                    }

                }

                nodeComprobante.AppendChild(nodeConceptos);

                // siComplemento starts false and is set to true after the payment loop with no
                // condition, so Complemento holding Pagos is always appended.
                bool siComplemento = false;

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Complemento  ");
                XmlNode nodeComplemento = cXml.CreateNode(XmlNodeType.Element, "Complemento", cfdi);
                nodeComplemento.Prefix = sPrefijo;

                //Pagos
                siComplemento = false;
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Pagos  ");
                // Pagos carries its own Version from CFDI_Pagos, separate from the Comprobante
                // Version in CFDIg.
                XmlNode nodePagos = cXml.CreateNode(XmlNodeType.Element, "Pagos", pag);
                nodePagos.Prefix = sPrefijoPag;
                oUtils.AgregaAtributo("S", "N", ref cXml, ref nodePagos, "Version", CFDI_Pagos.Version, "");

                // Each entry with IDPago above zero becomes a Pago element; entries with zero or
                // negative IDPago are skipped together with any related documents that share that
                // ID.
                for (int p = 0; p < CFDI_Pago.Length; p++)
                {
                    if (CFDI_Pago[p].IDPago > 0)
                    {
                        XmlNode xmlPago = cXml.CreateNode(XmlNodeType.Element, "Pago", pag);
                        xmlPago.Prefix = sPrefijoPag;
                        oUtils.AgregaAtributo("S", "D", ref cXml, ref xmlPago, "FechaPago", CFDI_Pago[p].FechaPago, "");

                        oUtils.AgregaAtributo("S", "C", ref cXml, ref xmlPago, "FormaDePagoP", CFDI_Pago[p].FormaDePagoP, "");
                        oUtils.AgregaAtributo("S", "C", ref cXml, ref xmlPago, "MonedaP", CFDI_Pago[p].MonedaP, "");
                        // TipoCambioP is written only when MonedaP is not the literal "MXN". The
                        // comparison is exact and case-sensitive, so "mxn" also gets an exchange
                        // rate; "{0:0.00}" turns 19.5 into "19.50".
                        if (CFDI_Pago[p].MonedaP != "MXN")
                        {
                            oUtils.AgregaAtributo("N", "$", ref cXml, ref xmlPago, "TipoCambioP", string.Format("{0:0.00}", CFDI_Pago[p].TipoCambioP), "");
                        }
                        // Monto is formatted to two decimals, e.g. 1500 becomes "1500.00". Number
                        // formatting here uses the current culture's decimal separator.
                        oUtils.AgregaAtributo("S", "$", ref cXml, ref xmlPago, "Monto", string.Format("{0:0.00}", CFDI_Pago[p].Monto), "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "NumOperacion", CFDI_Pago[p].NumOperacion, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "RfcEmisorCtaOrd", CFDI_Pago[p].RfcEmisorCtaOrd, "");
                        // NomBancoOrdExt is added only when RfcEmisorCtaOrd equals that exact
                        // fixed RFC string; any other value leaves the attribute out.
                        if (CFDI_Pago[p].RfcEmisorCtaOrd == "XEXX010101000")
                        {
                            oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "NomBancoOrdExt", CFDI_Pago[p].NomBancoOrdExt, "");
                        }
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "CtaOrdenante", CFDI_Pago[p].CtaOrdenante, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "RfcEmisorCtaBen", CFDI_Pago[p].RfcEmisorCtaBen, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "CtaBeneficiario", CFDI_Pago[p].CtaBeneficiario, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "TipoCadPago", CFDI_Pago[p].TipoCadPago, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "CertPago", CFDI_Pago[p].CertPago, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "CadPago", CFDI_Pago[p].CadPago, "");
                        oUtils.AgregaAtributo("N", "C", ref cXml, ref xmlPago, "SelloPago", CFDI_Pago[p].SelloPago, "");




                        // This pass over the whole related-document array, repeated for each
                        // included Pago, attaches every document whose IDPago matches. Documents
                        // are thus grouped by IDPago with no sorting needed, and a document
                        // matching no included Pago appears nowhere.
                        for (int d = 0; d < CFDI_PagoDocumentoRelacionado.Length; d++)
                        {
                            // If two included Pago entries share the same IDPago, each of them
                            // gets a copy of the matching documents.
                            if (CFDI_Pago[p].IDPago == CFDI_PagoDocumentoRelacionado[d].IDPago)
                            {
                                XmlNode nodeDocRelacionado = cXml.CreateNode(XmlNodeType.Element, "DoctoRelacionado", pag);
                                nodeDocRelacionado.Prefix = sPrefijoPag;
                                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeDocRelacionado, "IdDocumento", CFDI_PagoDocumentoRelacionado[d].IdDocumento, "");
                                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeDocRelacionado, "Serie", CFDI_PagoDocumentoRelacionado[d].Serie, "");
                                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeDocRelacionado, "Folio", CFDI_PagoDocumentoRelacionado[d].Folio, "");
                                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeDocRelacionado, "MonedaDR", CFDI_PagoDocumentoRelacionado[d].MonedaDR, "");
                                // TipoCambioDR is written only when the document currency differs
                                // from the payment currency, using six decimals, e.g. 0.05 becomes
                                // "0.050000".
                                if (CFDI_PagoDocumentoRelacionado[d].MonedaDR != CFDI_Pago[p].MonedaP)
                                {
                                    oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeDocRelacionado, "TipoCambioDR", string.Format("{0:0.000000}", CFDI_PagoDocumentoRelacionado[d].TipoCambioDR), "");
                                }
                                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeDocRelacionado, "MetodoDePagoDR", CFDI_PagoDocumentoRelacionado[d].MetodoDePagoDR, "");
                                // NumParcialidad is rounded to a whole number, while the three
                                // balance amounts keep two decimals, e.g. ImpSaldoAnt 1000,
                                // ImpPagado 400, ImpSaldoInsoluto 600 become "1000.00", "400.00"
                                // and "600.00".
                                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeDocRelacionado, "NumParcialidad", string.Format("{0:0}", CFDI_PagoDocumentoRelacionado[d].NumParcialidad), "");
                                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeDocRelacionado, "ImpSaldoAnt", string.Format("{0:0.00}", CFDI_PagoDocumentoRelacionado[d].ImpSaldoAnt), "");
                                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeDocRelacionado, "ImpPagado", string.Format("{0:0.00}", CFDI_PagoDocumentoRelacionado[d].ImpPagado), "");
                                oUtils.AgregaAtributo("S", "C", ref cXml, ref nodeDocRelacionado, "ImpSaldoInsoluto", string.Format("{0:0.00}", CFDI_PagoDocumentoRelacionado[d].ImpSaldoInsoluto), "");

                                xmlPago.AppendChild(nodeDocRelacionado);
                            }
                        }


                        nodePagos.AppendChild(xmlPago);
                    }
                }
                siComplemento = true;


                // Complemento goes in after Conceptos, so it is the last child of Comprobante.
                if (siComplemento)
                {

                    nodeComplemento.AppendChild(nodePagos);
                    nodeComprobante.AppendChild(nodeComplemento);
                }

                // Appending Comprobante to the document after it is fully built makes it the
                // document element that follows the XML declaration.
                cXml.AppendChild(nodeComprobante);

                //Toma el XmlReader y lo convierte a cadena
                string CadenaXML = cXml.InnerXml;
                // Every occurrence of the text "schemaLocation" in the serialized XML is rewritten
                // to "xsi:schemaLocation", so the string written out may differ from the in-memory
                // tree.
                CadenaXML = CadenaXML.Replace("schemaLocation", "xsi:schemaLocation");


                // Despues de generar el XML se debe generar la Cadena Original y con esa base
                // obtener el sello del CFD 
                // El xml se  guarda en un XML CFDI_Tmp_CO  para utilizar el XSLT.
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Sellado de la Cadena Original  ");
                // The XML is written as UTF-8 to ArchXmlTmpCO because GeneraCadenaOriginal works
                // from a file, applying the ArchivoXslt transform and using RutaArchTmpCO.
                oUtils.EscribeArchivoUTF8(CFDIg.ArchXmlTmpCO, CadenaXML);
                // The cadena original comes from the XML as it stands here, with the certificate
                // data and placeholder seal already set; any attribute changed after this point is
                // not covered by the seal.
                string cadenaOriginal = oUtils.GeneraCadenaOriginal(CFDIg.ArchXmlTmpCO, CFDIg.ArchivoXslt, CFDIg.RutaArchTmpCO);
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, cadenaOriginal);

                // This second Sello call signs the real cadena original with the .cer, .key and
                // password, and overwrites sSello, NoCertificado and sCertificado with its
                // outputs.
                oUtils.Sello(cadenaOriginal, CFDIg.ArchivoCer, CFDIg.ArchivoKey, CFDIg.Contrasena, CFDIg.ArchivoLog,
                           out sSello, out NoCertificado, out sCertificado, out sError, out sWarnning);

                // The final certificate number, seal and certificate are stored in the CFDIg
                // fields.
                CFDIg.NoCertificado = NoCertificado;
                CFDIg.Sello = sSello;
                CFDIg.Certificado = sCertificado;

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Agrega el atributo Sello al nodo de comprobante  " + sSello);
                // The tree still holds the placeholder seal, and this call sets the Sello
                // attribute on Comprobante again with the seal just computed.
                oUtils.AgregaAtributo("N", "C", ref cXml, ref nodeComprobante, "Sello", sSello, "");

                // The XML is serialized, gets the same schemaLocation text rewrite, and is parsed
                // back through InnerXml, so the saved file reflects the rewritten text and not the
                // tree built above.
                CadenaXML = cXml.InnerXml;
                CadenaXML = CadenaXML.Replace("schemaLocation", "xsi:schemaLocation");

                cXml.InnerXml = CadenaXML;
                // Save writes the sealed but unstamped CFDI to ArchXmlSinTimbre, overwriting any
                // existing file at that path.
                cXml.Save(CFDIg.ArchXmlSinTimbre);

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    Termina rutina de GeneraXML en la dll CFDI_v33  ");


            }

            catch (Exception ex)
            {


                // The log lines here carry no exception detail; the message reaches the caller
                // only through the returned string.
                string err = "ERROR " + ex.Message;
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    ERROR ----------------------------------------------  ");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    ERROR en la Rrutina de GeneraXML en la dll CFDI_v33  ");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    ERROR ----------------------------------------------  ");
                return err;
            }

            // "OK" is returned only when every step inside the try finished without an exception.
            return "OK";
           
        }


        /// <summary>
        /// Returns "OK", "ERROR No se encontro el archivo ..." when the PDF to open is missing, or
        /// "ERROR GeneraPDF_Nomina: (caso)" plus the exception message. The tax arrays, payroll
        /// data, deductions, perceptions and incapacities are handed to CargaFactura and
        /// CargaNomina to fill the report dataset.
        /// </summary>
        public string GeneraPDF_Nomina(
            Structuras.CFDI_InfoGral CFDIg,
            Structuras.CFDI_Conceptos[] CFDId,
            Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados,
            Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones,
            Structuras.CFDI_Nomina Nomina,
            Structuras.CFDI_Nomina_Deduccion[] Deducciones,
            Structuras.CFDI_Nomina_Percepcion[] Percepciones,
            Structuras.CFDI_Nomina_Incapacidades[] Incapacidades
            ) {

            // caso is set to a new step code before each risky call inside the try, so the error
            // string and log show the last step reached before an exception.
            string caso = "";


            Utilerias oUtils = new Utilerias();

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    Inicia rutina de Genera NOMINA PDF en la dll CFDI_v33  ");

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoCer        " + CFDIg.ArchivoCer);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoKey        " + CFDIg.ArchivoKey);
            // The password is logged as a fixed mask, never its value; every other path setting is
            // logged as given.
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - Contrasena        " + "********");

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoXslt       " + CFDIg.ArchivoXslt);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchXmlSinTimbre  " + CFDIg.ArchXmlSinTimbre);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoLog        " + CFDIg.ArchivoLog);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchXmlTmpCO      " + CFDIg.ArchXmlTmpCO);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - RutaArchTmpCO     " + CFDIg.RutaArchTmpCO);


            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - PACNombre         " + CFDIg.PACNombre);

            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - VizualizaPDF      " + CFDIg.VizualizaPDF);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoPDF        " + CFDIg.ArchivoPDF);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoCBB        " + CFDIg.ArchivoCBB);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoRPT        " + CFDIg.ArchivoRPT);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoLogo1      " + CFDIg.ArchivoLogo1);
            oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     - ArchivoLogo2      " + CFDIg.ArchivoLogo2);




            try
            {

                //   Se crea la instancia para poder utilizar el dataset de Nomina
                dsNomina datasetNomina = new dsNomina();

                //        *****************************************************
                //***Primero Llena los datos del dataset de la factura de manera 
                //             particular por cada cliente  
                //*****************************************************


                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "      Carga Datos generales del CFD CargaFactura  ");
                // CargaFactura fills the general CFDI tables of the dataset before CargaNomina
                // adds the payroll complement, and both run before the report is bound to the
                // dataset.
                CargaFactura(ref datasetNomina,
                                                CFDIg,
                                                CFDId,
                                                Impuestos_Traslados,
                                                Impuestos_Retenciones
                                                );

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "      Carga Datos del complemento de Nomina del CFD CargaFactura  ");
               CargaNomina(ref datasetNomina,
                                                CFDIg,
                                                Nomina,
                                                Deducciones,
                                                Percepciones,
                                                Incapacidades
                                                );


                //          ****************************************
                //            Imprime exporta el reporte RPS
                //          ****************************************

                //Declaramos la variable del reporte

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  Imprime y Exporta a PDF  ");

                // ReportDocument loads the template at ArchivoRPT and takes the filled dataset as
                // its data source; export and printing both depend on this binding.
                caso = "360";
                ReportDocument CrReport = new ReportDocument();
                caso = "370";
                CrReport.Load(CFDIg.ArchivoRPT);
                caso = "380";
                CrReport.SetDataSource(datasetNomina);
                caso = "390";

                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    CFDIg.VizualizaPDF " + CFDIg.VizualizaPDF.ToString());
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    CFDIg.ArchivoPDF   " + CFDIg.ArchivoPDF.ToString());
                // Both "SI" and "NO" export to a PDF file at ArchivoPDF; only "SI" later opens it.
                // The comparisons are exact, so any other value, in another case for example,
                // skips export.
                if (CFDIg.VizualizaPDF == "SI" || CFDIg.VizualizaPDF == "NO")
                {
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    EXPORTA A PDF");

                    caso = "400";
                    DiskFileDestinationOptions oDisk = new DiskFileDestinationOptions();
                    caso = "410";
                    PdfRtfWordFormatOptions oPDF = new PdfRtfWordFormatOptions();
                    caso = "420";

                    oDisk.DiskFileName = CFDIg.ArchivoPDF;
                    caso = "430";
                    // The report's own ExportOptions object is configured in place: disk file
                    // destination, PDF format, the disk options carrying the path, and PDF format
                    // options.
                    ExportOptions oOpciones = CrReport.ExportOptions;
                    caso = "440";
                    oOpciones.ExportDestinationType = ExportDestinationType.DiskFile;
                    caso = "450";
                    oOpciones.ExportFormatType = ExportFormatType.PortableDocFormat;
                    caso = "460";
                    oOpciones.DestinationOptions = oDisk;
                    caso = "470";
                    oOpciones.FormatOptions = oPDF;
                    caso = "480";
                    // Export writes the PDF to ArchivoPDF, overwriting an existing file.
                    CrReport.Export();
                    caso = "490";
                }
                // With "IMPRESORA", ArchivoPDF is used as the printer name instead of a file path,
                // and nothing is exported to disk.
                if (CFDIg.VizualizaPDF == "IMPRESORA")
                {
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    ENVIA A LA IMPRESORA " + CFDIg.ArchivoPDF);
                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "    NUMERO DE COPIAS " + CFDIg.Copias.ToString());
                    PrintLayoutSettings settings = new PrintLayoutSettings();

                    System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();

                    //Asignamos a la impresora la cantidad de copias que deseamos imprimir  
                    printerSettings.PrinterName = CFDIg.ArchivoPDF;
                    // Copias sets the number of copies sent to the printer.
                    printerSettings.Copies = CFDIg.Copias;

                    // The page settings are taken from the chosen printer, and the report page
                    // size is decoupled from the printer paper size and printed one-sided.
                    PageSettings pageSetting = new PageSettings(printerSettings);
                    CrReport.PrintOptions.DissociatePageSizeAndPrinterPaperSize = true;
                    CrReport.PrintOptions.PrinterDuplex = PrinterDuplex.Simplex;

                    // Imprimimos
                    CrReport.PrintToPrinter(printerSettings, pageSetting, false, settings);

                }
                // The report is closed on every path that reaches this line, whichever output
                // branch ran; a VizualizaPDF value matching no branch just loads, binds and closes
                // it.
                CrReport.Close();

                caso = "500";
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  CrReport.Close();  ");

                caso = "510";

                // Only "SI" checks for the exported file and opens it. "NO" and "IMPRESORA" return
                // "OK" right after Close.
                if (CFDIg.VizualizaPDF == "SI")
                {
                    caso = "520";

                    oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  TERMINA PDF la representacion Impresa el CFD");
                    // The existence check stops Process.Start from being handed a path where no
                    // PDF was written.
                    System.IO.FileInfo oArchivo = new System.IO.FileInfo(CFDIg.ArchivoPDF);
                    caso = "530";
                    if (oArchivo.Exists)
                    {
                        caso = "540";
                        oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  System.Diagnostics.Process.Start(CFDIg.ArchivoPDF);  " + CFDIg.ArchivoPDF);
                        // Process.Start opens the PDF with the program the system associates with
                        // the file.
                        System.Diagnostics.Process.Start(CFDIg.ArchivoPDF);

                    }
                    else
                    {
                        // A missing PDF returns its own error string, different from the
                        // caso-tagged exception message.
                        caso = "550";
                        oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR No se encontro el archivo " + CFDIg.ArchivoPDF);
                        return "ERROR No se encontro el archivo " + CFDIg.ArchivoPDF;
                    }
                }

            }
            catch (Exception ex)
            {
                // Each error line repeats the caso code so the log shows which step failed.
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR GeneraPDF_Nomina: (" + caso + ") ----------------------------------------");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR GeneraPDF_Nomina: (" + caso + ")" + ex.Message);
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "ERROR GeneraPDF_Nomina: (" + caso + ") ----------------------------------------");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  ");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  ");
                oUtils.EscribeArchivoLog(CFDIg.ArchivoLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  ");
                // The returned text joins the step code and the exception message, e.g. "ERROR
                // GeneraPDF_Nomina: (380)" followed by the message.
                return "ERROR GeneraPDF_Nomina: (" + caso + ")" + ex.Message;
            }



            // "OK" is also returned when VizualizaPDF matched none of the branches, so no file and
            // no print output were produced.
            return "OK";
  

        }



    }




}
