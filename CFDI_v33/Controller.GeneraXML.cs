/*
 * Builds a Mexican CFDI 3.3 invoice XML from the general record, the line items and the two global
 * tax arrays, then signs it and saves it. A first call to Sello reads the certificate data, which
 * is written into the root Comprobante element. Child elements are then built and attached in a
 * fixed order, and the root is added to the document last. The serialized text goes to a temporary
 * file, from which an XSLT turns out the original string; when that succeeds, a second Sello call
 * seals it. The method returns "OK", or text starting with "ERROR".
 */
using System;
using System.Xml;
using Chilkat;

namespace CFDI_v33
{
    public partial class Controller
    {
        /// <summary>
        /// Returns "OK" after the unsigned document is saved to CFDIg.ArchXmlSinTimbre. An
        /// exception inside the try block returns "ERROR " plus its message. When the
        /// original-string step reports an error and the PAC name is not "CONTPAQ", that error text
        /// is returned unchanged. Every step writes a timestamped line to CFDIg.ArchivoLog.
        /// </summary>
        public string GeneraXML(
            Structuras.CFDI_InfoGral CFDIg,
            Structuras.CFDI_Conceptos[] CFDId,
            Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados,
            Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones
            )
        {
            // U1 is created before the try block so the catch block can still write to the log. An
            // exception thrown by this first log call is outside the try, so it reaches the caller
            // instead of being turned into an "ERROR" string.
            Utilerias U1 = new Utilerias();
            U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    Inicia rutina de GeneraXML en la dll CFDI_v33  ");

            try
            {
                // These initial values are never read. Each variable is passed as an out argument,
                // so Sello must assign it before it returns, and that replaces whatever was set
                // here.
                string CadenaCertificado = "";
                string Certificado = "";
                string NoCertificado = "0";
                string FechaFinalCer = "";
 
                string Cadena2Sello = "";

                DateTime fechaExpedicion = DateTime.Now;
                DateTime fechaemision = DateTime.Now;

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se obtiene el Certificado y No de Certificado " );
                // The literal first argument stands in for the string to seal. This call is made
                // only for its outputs: the certificate text, its number and a seal value. The
                // seal goes into the provisional Sello attribute below and is replaced only if
                // sealing the real original string succeeds later.
                U1.Sello("SoloSeCorreEstaRtnParaObtenerDatosDelCertificado",
                         CFDIg.ArchivoCer,
                         CFDIg.ArchivoKey,
                         CFDIg.Contrasena,
                         CFDIg.ArchivoLog,
                         out CadenaCertificado,
                         out NoCertificado,
                         out Certificado,
                         out FechaFinalCer,
                         out Cadena2Sello);

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Quita del certificado los caracteres con codigo ascci 10 y 13  " );
                string CertificadoBis = "";
                int longitud2 = Certificado.Length;

                // Rebuilds the certificate text one character at a time and leaves out carriage
                // returns and line feeds, so that it fits on one attribute line. The 1-based index
                // i reads character i-1; for example "AB\r\nCD" becomes "ABCD". An empty
                // certificate skips the loop and stays empty.
                for (int i = 1; i <= longitud2; i++)
                {
                    if (Certificado.Substring(i - 1, 1) != "\r" && Certificado.Substring(i - 1, 1) != "\n")
                    {
                        CertificadoBis = CertificadoBis + Certificado.Substring(i - 1, 1);
                    }
                }
                Certificado = CertificadoBis;



                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Declaración de variables del proceso  ");

                // Every cfdi element below is created in this namespace and gets this prefix. The
                // implocal values are used only for the local-tax namespace declaration and the
                // Complemento content.
                string URL_Compronbante = "http://www.sat.gob.mx/cfd/3";
                string URL_Comprobante_xsd = "http://www.sat.gob.mx/sitio_internet/cfd/3/cfdv33.xsd";
                string URL_Compronbante_prefix = "cfdi";

                string IMPUESTOS_LOCALES_URL = "http://www.sat.gob.mx/implocal";
                string IMPUESTOS_LOCALES_URL_XSD_LOC = "http://www.sat.gob.mx/sitio_internet/cfd/implocal/implocal.xsd";
                string IMPUESTOS_LOCALES_PREFIX = "implocal";

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Declaración del XML y nodis que se van a usar " );
                System.Xml.XmlDocument Documento_XML = new System.Xml.XmlDocument();
               
                // DocumentElement is still null at this point. InsertBefore with a null reference
                // node appends, so the declaration becomes the first child, and the root added at
                // the end of the method follows it.
                XmlDeclaration declaration = Documento_XML.CreateXmlDeclaration("1.0", "UTF-8", "");
                XmlElement ERoot = Documento_XML.DocumentElement;
                Documento_XML.InsertBefore(declaration, ERoot);


                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Comprobante  " );
                System.Xml.XmlNode Nodo_Comprobante;
                // The root is kept outside the document until all its children are attached.
                // Attributes and children are added to the detached node, and the document gets it
                // in a single AppendChild near the end.
                Nodo_Comprobante = Documento_XML.CreateNode(XmlNodeType.Element, "Comprobante", URL_Compronbante);
                Nodo_Comprobante.Prefix = URL_Compronbante_prefix;

                // The prefix bindings are added as ordinary xmlns attributes so that they appear
                // on the root when it is serialized, including the xsi binding that the
                // schemaLocation attribute needs.
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "xmlns:" + URL_Compronbante_prefix, URL_Compronbante, "");
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "");

                // The local-tax namespace and the second schemaLocation pair are added only when
                // a slot of the retained or transferred local taxes is positive. This must match
                // the condition that builds the Complemento further down. If it does not, the
                // document declares a namespace with no content, or carries content whose
                // namespace and schema are undeclared.
                if (CFDIg.ImpLocales_ImporteRetenido1 + CFDIg.ImpLocales_ImporteTraslado1 + CFDIg.ImpLocales_ImporteRetenido2 + CFDIg.ImpLocales_ImporteTraslado2 > 0)
                {
                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "xmlns:" + IMPUESTOS_LOCALES_PREFIX, IMPUESTOS_LOCALES_URL, "");
                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "xsi:schemaLocation", URL_Compronbante + " " + URL_Comprobante_xsd + " " + IMPUESTOS_LOCALES_URL + " " + IMPUESTOS_LOCALES_URL_XSD_LOC, "");
                }
                else
                {
                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "xsi:schemaLocation", URL_Compronbante + " " + URL_Comprobante_xsd, "");
                }

                // Money amounts use the "0.00" pattern, which rounds to two decimals and always
                // prints both digits; for example, a Subtotal of 1234.5 becomes "1234.50" and a
                // Total of 100 becomes "100.00".
                U1.AgregaAtributo("S", "N", ref Documento_XML, ref Nodo_Comprobante, "Version", CFDIg.Version, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "Serie", CFDIg.Serie, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "Folio", CFDIg.Folio, "");
                U1.AgregaAtributo("S", "D", ref Documento_XML, ref Nodo_Comprobante, "Fecha", CFDIg.Fecha, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "CondicionesDePago", CFDIg.CondicionesDePago, "");
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "MetodoPago", CFDIg.MetodoPago, "");
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "FormaPago", CFDIg.FormaPago, "");
                U1.AgregaAtributo("S", "$", ref Documento_XML, ref Nodo_Comprobante, "SubTotal", String.Format("{0:0.00}", CFDIg.Subtotal), "");
                U1.AgregaAtributo("N", "$", ref Documento_XML, ref Nodo_Comprobante, "Descuento", String.Format("{0:0.00}", CFDIg.Descuento), "");
                U1.AgregaAtributo("S", "$", ref Documento_XML, ref Nodo_Comprobante, "Total", String.Format("{0:0.00}", CFDIg.Total), "");

                // TipoCambio is written only for currencies other than "MXN". The comparison is
                // exact and case-sensitive, so "mxn" or " MXN" would still add it. A rate of
                // 19.8765 is written as "19.88".
                if (CFDIg.Moneda != "MXN")
                {
                    U1.AgregaAtributo("N", "$", ref Documento_XML, ref Nodo_Comprobante, "TipoCambio", String.Format("{0:0.00}", CFDIg.TipoCambio), "");
                }

                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "Moneda", CFDIg.Moneda, "");

                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "LugarExpedicion", CFDIg.LugarExpedicion, "");
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Comprobante, "TipoDeComprobante", CFDIg.TipoDeComprobante, "");

                // NoCertificado and Certificado come from the first Sello call. Certificado has
                // already had its line breaks removed by the loop above.
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "NoCertificado", NoCertificado, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "Certificado", Certificado, "");

                // This Sello value comes from sealing the placeholder text. It stays in the saved
                // file when the original-string step returns an error and the PAC is "CONTPAQ",
                // because the second Sello call is then skipped.
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "Sello", CadenaCertificado, "");

                System.Xml.XmlNode NodoCFDI_Relacionado = null;
                System.Xml.XmlNode NodoCFDI_Relacionado2 = null;

                // CfdiRelacionados is built only when a relation type is given. In that case UUID1
                // is always written, even when it is empty, and UUID2 and UUID3 are added only
                // when they are non-empty. Reading Length on a null string throws, and the catch
                // block turns that into an ERROR result.
                if (CFDIg.CfdiRelacionado_TipoRelacion.Length > 0)
                {
                    U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionados  ");
                    NodoCFDI_Relacionado = Documento_XML.CreateNode(XmlNodeType.Element, "CfdiRelacionados", URL_Compronbante);
                    NodoCFDI_Relacionado.Prefix = URL_Compronbante_prefix;
                    U1.AgregaAtributo("N", "C", ref Documento_XML, ref NodoCFDI_Relacionado, "TipoRelacion", CFDIg.CfdiRelacionado_TipoRelacion, "");
                    U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionado 1 ");
                    // The same variable is reused for each CfdiRelacionado. Every CreateNode call
                    // makes a new node, and nodes already appended stay in the tree after the
                    // variable is reassigned.
                    NodoCFDI_Relacionado2 = Documento_XML.CreateNode(XmlNodeType.Element, "CfdiRelacionado", URL_Compronbante);
                    NodoCFDI_Relacionado2.Prefix = URL_Compronbante_prefix;
                    U1.AgregaAtributo("N", "C", ref Documento_XML, ref NodoCFDI_Relacionado2, "UUID", CFDIg.CfdiRelacionado_UUID1, "");
                    NodoCFDI_Relacionado.AppendChild(NodoCFDI_Relacionado2);
                    if (CFDIg.CfdiRelacionado_UUID2.Length > 0)
                    {
                        U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionado  ");
                        NodoCFDI_Relacionado2 = Documento_XML.CreateNode(XmlNodeType.Element, "CfdiRelacionado", URL_Compronbante);
                        NodoCFDI_Relacionado2.Prefix = URL_Compronbante_prefix;
                        U1.AgregaAtributo("N", "C", ref Documento_XML, ref NodoCFDI_Relacionado2, "UUID", CFDIg.CfdiRelacionado_UUID2, "");
                        NodoCFDI_Relacionado.AppendChild(NodoCFDI_Relacionado2);
                    }
                    if (CFDIg.CfdiRelacionado_UUID3.Length > 0)
                    {
                        U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo CFDI Relacionado  3");
                        NodoCFDI_Relacionado2 = Documento_XML.CreateNode(XmlNodeType.Element, "CfdiRelacionado", URL_Compronbante);
                        NodoCFDI_Relacionado2.Prefix = URL_Compronbante_prefix;
                        U1.AgregaAtributo("N", "C", ref Documento_XML, ref NodoCFDI_Relacionado2, "UUID", CFDIg.CfdiRelacionado_UUID3, "");
                        NodoCFDI_Relacionado.AppendChild(NodoCFDI_Relacionado2);
                    }
                    // The relations group is attached before Emisor, so it comes first among the
                    // root's children. The serialized child order follows the order of the
                    // AppendChild calls.
                    Nodo_Comprobante.AppendChild(NodoCFDI_Relacionado);
                }


                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Emisor  " );

                System.Xml.XmlNode Nodo_Emisor;
                // Emisor, Receptor, Conceptos, Impuestos and Complemento are appended in this
                // sequence. Moving any of these AppendChild calls changes the element order in the
                // output.
                Nodo_Emisor = Documento_XML.CreateNode(XmlNodeType.Element, "Emisor", URL_Compronbante);
                Nodo_Emisor.Prefix = URL_Compronbante_prefix;
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Emisor, "Rfc", CFDIg.Emisor_RFC, "");
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Emisor, "Nombre", CFDIg.Emisor_Nombre, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Emisor, "RegimenFiscal", CFDIg.Emisor_RegimenFiscal, "");
                Nodo_Comprobante.AppendChild(Nodo_Emisor);

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Receptor  " );
                System.Xml.XmlNode Nodo_Receptor;
                Nodo_Receptor = Documento_XML.CreateNode(XmlNodeType.Element, "Receptor", URL_Compronbante);
                Nodo_Receptor.Prefix = URL_Compronbante_prefix;
                // The receiver's Rfc and UsoCFDI are passed with "S" as the first argument, and
                // the optional-looking fields are passed with "N", the same split used for the
                // other elements.
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Receptor, "Rfc", CFDIg.Receptor_RFC, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Receptor, "Nombre", CFDIg.Receptor_Nombre, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Receptor, "ResidenciaFiscal", CFDIg.Receptor_ResidenciaFiscal, "");
                U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Receptor, "NumRegIdTrib", CFDIg.Receptor_NumRegIdTrib, "");
                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Receptor, "UsoCFDI", CFDIg.Receptor_UsoCFDI, "");
                Nodo_Comprobante.AppendChild(Nodo_Receptor);

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Concepto  " );

                System.Xml.XmlNode Nodo_Conceptos;
                Nodo_Conceptos = Documento_XML.CreateNode(XmlNodeType.Element, "Conceptos", URL_Compronbante);

                Nodo_Conceptos.Prefix = URL_Compronbante_prefix;
                System.Xml.XmlNode NodoConcepto_Item;
                System.Xml.XmlNode NodoConcepto_Item_Impuestos;
                System.Xml.XmlNode NodoConcepto_Item_Impuestos_Traslados;
                System.Xml.XmlNode NodoConcepto_Item_Impuestos_Traslado_IVA;
                System.Xml.XmlNode NodoConcepto_Item_Impuestos_Retenidos;
                System.Xml.XmlNode NodoConcepto_Item_Impuestos_Retencion;
                System.Xml.XmlNode NodoConcepto_Item_InfoAduana;

                // Only items whose Cantidad is above zero become Concepto elements. Items with
                // zero or negative quantity are skipped entirely, including their taxes and
                // customs data, and they leave no gap in the output.
                for (int i = 0; i < CFDId.Length; i++)
                {
                    if (CFDId[i].Cantidad > 0)
                    {

                        NodoConcepto_Item = Documento_XML.CreateNode(XmlNodeType.Element, "Concepto", URL_Compronbante);

                        NodoConcepto_Item.Prefix = URL_Compronbante_prefix;

                        // The unit value is rounded to two decimals; for example, 12.3456 becomes
                        // "12.35".
                        string V_Unitario = String.Format("{0:0.00}", CFDId[i].ValorUnitario);

                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item, "ClaveProdServ", CFDId[i].ClaveProdServ, "");
                        U1.AgregaAtributo("N", "C", ref Documento_XML, ref NodoConcepto_Item, "NoIdentificacion", CFDId[i].NoIdentificacion, "");
                        // Quantity uses three decimals, so 2.5 becomes "2.500" and 1 becomes
                        // "1.000".
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoConcepto_Item, "Cantidad", String.Format("{0:0.000}", CFDId[i].Cantidad), "");
                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item, "ClaveUnidad", CFDId[i].ClaveUnidad, "");
                        U1.AgregaAtributo("N", "C", ref Documento_XML, ref NodoConcepto_Item, "Unidad", CFDId[i].Unidad, "");
                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item, "Descripcion", CFDId[i].Descripcion, "");
                        U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item, "ValorUnitario", V_Unitario, "");
                        U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item, "Importe", String.Format("{0:0.00}", CFDId[i].Importe), "");
                        U1.AgregaAtributo("N", "$", ref Documento_XML, ref NodoConcepto_Item, "Descuento", String.Format("{0:0.00}", CFDId[i].Descuento), "");


                        // The item Impuestos element is created whenever the four bases add up to
                        // zero or more, so an item with all bases at 0 still gets an Impuestos
                        // element. The Traslados test inside it works the same way on the two
                        // transferred bases.
                        if (CFDId[i].Impuestos_Trasladados_IVA_Base + CFDId[i].Impuestos_Trasladados_IEPS_Base + CFDId[i].Impuestos_Retenidos_IVA_Base + CFDId[i].Impuestos_Retenidos_ISR_Base >= 0)
                        {
                            NodoConcepto_Item_Impuestos = Documento_XML.CreateNode(XmlNodeType.Element, "Impuestos", URL_Compronbante);
                            NodoConcepto_Item_Impuestos.Prefix = URL_Compronbante_prefix;



                            ////////////////////  IMPUESTOS TRASLADADOS  /////////////////////////////////////////////
                            if (CFDId[i].Impuestos_Trasladados_IVA_Base + CFDId[i].Impuestos_Trasladados_IEPS_Base >= 0)
                            {
                                NodoConcepto_Item_Impuestos_Traslados = Documento_XML.CreateNode(XmlNodeType.Element, "Traslados", URL_Compronbante);
                                NodoConcepto_Item_Impuestos_Traslados.Prefix = URL_Compronbante_prefix;

                                // The IEPS transfer is written only when its base is positive, and
                                // it is appended before the IVA transfer, so when both exist IEPS
                                // comes first within Traslados.
                                if (CFDId[i].Impuestos_Trasladados_IEPS_Base > 0)
                                {
                                    NodoConcepto_Item_Impuestos_Traslado_IVA = Documento_XML.CreateNode(XmlNodeType.Element, "Traslado", URL_Compronbante);
                                    NodoConcepto_Item_Impuestos_Traslado_IVA.Prefix = URL_Compronbante_prefix;
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "Base", String.Format("{0:0.00}", CFDId[i].Impuestos_Trasladados_IEPS_Base), "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "Impuesto", CFDId[i].Impuestos_Trasladados_IEPS_Impuesto, "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "TipoFactor", CFDId[i].Impuestos_Trasladados_IEPS_TipoFactor, "");
                                    // The inner Format returns a string, and the outer Format's
                                    // "0.00" pattern leaves a string unchanged because strings do
                                    // not implement IFormattable. The rate therefore keeps six
                                    // decimals; for example, 0.08 becomes "0.080000".
                                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "TasaOCuota", String.Format("{0:0.00}", String.Format("{0:0.000000}", CFDId[i].Impuestos_Trasladados_IEPS_TasaOCuota)), "");
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "Importe", String.Format("{0:0.00}", CFDId[i].Impuestos_Trasladados_IEPS_Importe), "");
                                    NodoConcepto_Item_Impuestos_Traslados.AppendChild(NodoConcepto_Item_Impuestos_Traslado_IVA);
                                }

                                // Unlike IEPS, the IVA transfer is written for a base of zero or
                                // more. An item with an IVA base of 0 gets a Traslado with Base
                                // "0.00", along with whatever rate and amount the item holds.
                                if (CFDId[i].Impuestos_Trasladados_IVA_Base >= 0)
                                {
                                    NodoConcepto_Item_Impuestos_Traslado_IVA = Documento_XML.CreateNode(XmlNodeType.Element, "Traslado", URL_Compronbante);
                                    NodoConcepto_Item_Impuestos_Traslado_IVA.Prefix = URL_Compronbante_prefix;
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "Base", String.Format("{0:0.00}", CFDId[i].Impuestos_Trasladados_IVA_Base), "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "Impuesto", CFDId[i].Impuestos_Trasladados_IVA_Impuesto, "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "TipoFactor", CFDId[i].Impuestos_Trasladados_IVA_TipoFactor, "");
                                    // Rates use six decimals, so 0.16 is written as "0.160000".
                                    // Bases and amounts stay at two decimals.
                                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "TasaOCuota", String.Format("{0:0.000000}", CFDId[i].Impuestos_Trasladados_IVA_TasaOCuota), "");
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Traslado_IVA, "Importe", String.Format("{0:0.00}", CFDId[i].Impuestos_Trasladados_IVA_Importe), "");
                                    NodoConcepto_Item_Impuestos_Traslados.AppendChild(NodoConcepto_Item_Impuestos_Traslado_IVA);
                                }
                                NodoConcepto_Item_Impuestos.AppendChild(NodoConcepto_Item_Impuestos_Traslados);
                            }


                            ////////////////////  IMPUESTOS RETENIDOS  /////////////////////////////////////////////
                            if (CFDId[i].Impuestos_Retenidos_IVA_Base + CFDId[i].Impuestos_Retenidos_ISR_Base > 0)
                            {
                                // Retenciones is created only when the withheld IVA and ISR bases
                                // add up to more than zero. Within it, ISR is appended before IVA,
                                // and each one appears only when its own base is positive.
                                NodoConcepto_Item_Impuestos_Retenidos = Documento_XML.CreateNode(XmlNodeType.Element, "Retenciones", URL_Compronbante);
                                NodoConcepto_Item_Impuestos_Retenidos.Prefix = URL_Compronbante_prefix;

                                if (CFDId[i].Impuestos_Retenidos_ISR_Base > 0)
                                {
                                    NodoConcepto_Item_Impuestos_Retencion = Documento_XML.CreateNode(XmlNodeType.Element, "Retencion", URL_Compronbante);
                                    NodoConcepto_Item_Impuestos_Retencion.Prefix = URL_Compronbante_prefix;
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "Base", String.Format("{0:0.00}", CFDId[i].Impuestos_Retenidos_ISR_Base), "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "Impuesto", CFDId[i].Impuestos_Retenidos_ISR_Impuesto, "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "TipoFactor", CFDId[i].Impuestos_Retenidos_ISR_TipoFactor, "");
                                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "TasaOCuota", String.Format("{0:0.000000}", CFDId[i].Impuestos_Retenidos_ISR_TasaOCuota), "");
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "Importe", String.Format("{0:0.00}", CFDId[i].Impuestos_Retenidos_ISR_Importe), "");
                                    NodoConcepto_Item_Impuestos_Retenidos.AppendChild(NodoConcepto_Item_Impuestos_Retencion);
                                }
                                if (CFDId[i].Impuestos_Retenidos_IVA_Base > 0)
                                {
                                    NodoConcepto_Item_Impuestos_Retencion = Documento_XML.CreateNode(XmlNodeType.Element, "Retencion", URL_Compronbante);
                                    NodoConcepto_Item_Impuestos_Retencion.Prefix = URL_Compronbante_prefix;
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "Base", String.Format("{0:0.00}", CFDId[i].Impuestos_Retenidos_IVA_Base), "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "Impuesto", CFDId[i].Impuestos_Retenidos_IVA_Impuesto, "");
                                    U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "TipoFactor", CFDId[i].Impuestos_Retenidos_IVA_TipoFactor, "");
                                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "TasaOCuota", String.Format("{0:0.000000}", CFDId[i].Impuestos_Retenidos_IVA_TasaOCuota), "");
                                    U1.AgregaAtributo("S", "$", ref Documento_XML, ref NodoConcepto_Item_Impuestos_Retencion, "Importe", String.Format("{0:0.00}", CFDId[i].Impuestos_Retenidos_IVA_Importe), "");
                                    NodoConcepto_Item_Impuestos_Retenidos.AppendChild(NodoConcepto_Item_Impuestos_Retencion);
                                }
                                NodoConcepto_Item_Impuestos.AppendChild(NodoConcepto_Item_Impuestos_Retenidos);
                            }
                            // The Impuestos element is attached to the item before any
                            // InformacionAduanera elements, so the customs entries follow the
                            // taxes inside each Concepto.
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_Impuestos);
                        }

                        // There are ten fixed customs slots. Each non-empty slot adds one
                        // InformacionAduanera element, in the order 1 through 9 and then 0. An
                        // empty slot is skipped, and a null slot throws on Length.
                        if (CFDId[i].InfoAduana_NumeroPedimento_1.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_1, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }

                        if (CFDId[i].InfoAduana_NumeroPedimento_2.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_2, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_3.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_3, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_4.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_4, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_5.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_5, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_6.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_6, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_7.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_7, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_8.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_8, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        if (CFDId[i].InfoAduana_NumeroPedimento_9.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_9, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        // Slot 0 is checked last, so its entry follows slot 9 in the output.
                        if (CFDId[i].InfoAduana_NumeroPedimento_0.Length > 0)
                        {
                            NodoConcepto_Item_InfoAduana = Documento_XML.CreateNode(XmlNodeType.Element, "InformacionAduanera", URL_Compronbante);
                            NodoConcepto_Item_InfoAduana.Prefix = URL_Compronbante_prefix;
                            U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoConcepto_Item_InfoAduana, "NumeroPedimento", CFDId[i].InfoAduana_NumeroPedimento_0, "");
                            NodoConcepto_Item.AppendChild(NodoConcepto_Item_InfoAduana);
                        }
                        // The finished Concepto is appended only inside the Cantidad check, after
                        // its taxes and customs elements have been attached.
                        Nodo_Conceptos.AppendChild(NodoConcepto_Item);
                    }
                }
                // Conceptos is attached even when no item passed the quantity check, which leaves
                // an empty Conceptos element.
                Nodo_Comprobante.AppendChild(Nodo_Conceptos);


                // The global Impuestos element is built whenever the two totals add up to zero or
                // more. TotalImpuestosTrasladados and the Traslados group need a transferred total
                // of zero or more, while the withheld attribute and the Retenciones group need a
                // withheld total above zero.
                if (CFDIg.Impuestos_TotalTrasladaos + CFDIg.Impuestos_TotalRetenidos >= 0)
                {
                    U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Se define el nodo Impuestos   " );
                    System.Xml.XmlNode Nodo_Impuestos;
                    System.Xml.XmlNode Nodo_Impuestos_Traslados;
                    System.Xml.XmlNode Nodo_Impuestos_Traslado_IVA;
                    System.Xml.XmlNode Nodo_Impuestos_Retenidos;
                    System.Xml.XmlNode Nodo_Impuestos_Retencion;

                    Nodo_Impuestos = Documento_XML.CreateNode(XmlNodeType.Element, "Impuestos", URL_Compronbante);
                    Nodo_Impuestos.Prefix = URL_Compronbante_prefix;

                    if (CFDIg.Impuestos_TotalTrasladaos >= 0)
                    {
                        // Both totals use two decimals; for example, a transferred total of 160 is
                        // written as "160.00".
                        U1.AgregaAtributo("S", "$", ref Documento_XML, ref Nodo_Impuestos, "TotalImpuestosTrasladados", String.Format("{0:0.00}", CFDIg.Impuestos_TotalTrasladaos), "");
                    }
                    if (CFDIg.Impuestos_TotalRetenidos > 0)
                    {
                        U1.AgregaAtributo("S", "$", ref Documento_XML, ref Nodo_Impuestos, "TotalImpuestosRetenidos", String.Format("{0:0.00}", CFDIg.Impuestos_TotalRetenidos), "");
                    }


                    if (CFDIg.Impuestos_TotalTrasladaos >= 0)
                    {
                        Nodo_Impuestos_Traslados = Documento_XML.CreateNode(XmlNodeType.Element, "Traslados", URL_Compronbante);
                        Nodo_Impuestos_Traslados.Prefix = URL_Compronbante_prefix;

                        // A global Traslado is added for each entry whose Importe is zero or more
                        // and whose Impuesto text is not empty. Unlike the item-level transfers, a
                        // global Traslado carries no Base.
                        for (int i = 0; i < Impuestos_Traslados.Length; i++)
                        {
                            if (Impuestos_Traslados[i].Importe >= 0 && Impuestos_Traslados[i].Impuesto.ToString().Length > 0)
                            {
                                Nodo_Impuestos_Traslado_IVA = Documento_XML.CreateNode(XmlNodeType.Element, "Traslado", URL_Compronbante);
                                Nodo_Impuestos_Traslado_IVA.Prefix = URL_Compronbante_prefix;
                                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Impuestos_Traslado_IVA, "Impuesto", Impuestos_Traslados[i].Impuesto, "");
                                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Impuestos_Traslado_IVA, "TipoFactor", Impuestos_Traslados[i].TipoFactor, "");
                                U1.AgregaAtributo("S", "N", ref Documento_XML, ref Nodo_Impuestos_Traslado_IVA, "TasaOCuota", String.Format("{0:0.000000}", Impuestos_Traslados[i].TasaOCuota), "");
                                U1.AgregaAtributo("S", "$", ref Documento_XML, ref Nodo_Impuestos_Traslado_IVA, "Importe", String.Format("{0:0.00}", Impuestos_Traslados[i].Importe), "");
                                Nodo_Impuestos_Traslados.AppendChild(Nodo_Impuestos_Traslado_IVA);
                            }
                        }
                        Nodo_Impuestos.AppendChild(Nodo_Impuestos_Traslados);
                    }

                    if (CFDIg.Impuestos_TotalRetenidos > 0)
                    {
                        Nodo_Impuestos_Retenidos = Documento_XML.CreateNode(XmlNodeType.Element, "Retenciones", URL_Compronbante);
                        Nodo_Impuestos_Retenidos.Prefix = URL_Compronbante_prefix;

                        for (int i = 0; i < Impuestos_Retenciones.Length; i++)
                        {
                            // A global Retencion is added only for entries with a positive
                            // Importe, and it carries only Impuesto and Importe. An entry of 0 is
                            // skipped even when the group exists.
                            if (Impuestos_Retenciones[i].Importe > 0)
                            {
                                Nodo_Impuestos_Retencion = Documento_XML.CreateNode(XmlNodeType.Element, "Retencion", URL_Compronbante);
                                Nodo_Impuestos_Retencion.Prefix = URL_Compronbante_prefix;
                                U1.AgregaAtributo("S", "C", ref Documento_XML, ref Nodo_Impuestos_Retencion, "Impuesto", Impuestos_Retenciones[i].Impuesto, "");
                                U1.AgregaAtributo("S", "$", ref Documento_XML, ref Nodo_Impuestos_Retencion, "Importe", String.Format("{0:0.00}", Impuestos_Retenciones[i].Importe), "");
                                Nodo_Impuestos_Retenidos.AppendChild(Nodo_Impuestos_Retencion);
                            }
                        }
                        Nodo_Impuestos.AppendChild(Nodo_Impuestos_Retenidos);
                    }

                    Nodo_Comprobante.AppendChild(Nodo_Impuestos);
                }


                System.Xml.XmlNode NodoComplemento = null;
                if (CFDIg.ImpLocales_ImporteRetenido1 + CFDIg.ImpLocales_ImporteTraslado1 + CFDIg.ImpLocales_ImporteRetenido2 + CFDIg.ImpLocales_ImporteTraslado2 > 0)
                {
                    System.Xml.XmlNode NodoImpuestosLocales = null;
                    System.Xml.XmlNode NodoRetencionesLocales = null;
                    System.Xml.XmlNode NodoTrasladosLocales = null;


                    // The qualified name passed here already has the cfdi prefix, and the Prefix
                    // assignment keeps that same prefix. The element is created in the cfdi
                    // namespace, while its ImpuestosLocales child uses the implocal namespace
                    // declared on the root.
                    NodoComplemento = Documento_XML.CreateNode(XmlNodeType.Element, "cfdi:Complemento", URL_Compronbante);
                    NodoComplemento.Prefix = URL_Compronbante_prefix;

                    NodoImpuestosLocales = Documento_XML.CreateNode(XmlNodeType.Element, "implocal:ImpuestosLocales", IMPUESTOS_LOCALES_URL);
                    NodoImpuestosLocales.Prefix = IMPUESTOS_LOCALES_PREFIX;


                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoImpuestosLocales, "version", "1.0", "");
                    // Both totals add the two slots before formatting. For example, retained
                    // amounts of 10.5 and 0 give TotaldeRetenciones "10.50", and transferred
                    // amounts of 0 and 0 give "0.00".
                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoImpuestosLocales, "TotaldeRetenciones", String.Format("{0:0.00}", CFDIg.ImpLocales_ImporteRetenido1 + CFDIg.ImpLocales_ImporteRetenido2), "");
                    U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoImpuestosLocales, "TotaldeTraslados", String.Format("{0:0.00}", CFDIg.ImpLocales_ImporteTraslado1 + CFDIg.ImpLocales_ImporteTraslado2), "");


                    // Each of the two retained and two transferred local slots adds its own
                    // element only when its amount is positive. Retained entries are appended
                    // before transferred ones.
                    if (CFDIg.ImpLocales_ImporteRetenido1 > 0)
                    {

                        NodoRetencionesLocales = Documento_XML.CreateNode(XmlNodeType.Element, "implocal:RetencionesLocales", IMPUESTOS_LOCALES_URL);
                        NodoRetencionesLocales.Prefix = IMPUESTOS_LOCALES_PREFIX;

                        // Slot 1 passes its name through ToString(), while slot 2 and both
                        // transferred slots pass their name values directly.
                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoRetencionesLocales, "ImpLocRetenido", CFDIg.ImpLocales_ImpLocRetenido1.ToString(), "");
                        // Local tax rates use two decimals, unlike the six-decimal rates in the
                        // federal tax elements.
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoRetencionesLocales, "TasadeRetencion", String.Format("{0:0.00}", CFDIg.ImpLocales_TasaDeRetencion1), "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoRetencionesLocales, "Importe", String.Format("{0:0.00}", CFDIg.ImpLocales_ImporteRetenido1), "");

                        NodoImpuestosLocales.AppendChild(NodoRetencionesLocales);
                    }

                    if (CFDIg.ImpLocales_ImporteRetenido2 > 0)
                    {

                        NodoRetencionesLocales = Documento_XML.CreateNode(XmlNodeType.Element, "implocal:RetencionesLocales", IMPUESTOS_LOCALES_URL);
                        NodoRetencionesLocales.Prefix = IMPUESTOS_LOCALES_PREFIX;

                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoRetencionesLocales, "ImpLocRetenido", CFDIg.ImpLocales_ImpLocRetenido2, "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoRetencionesLocales, "TasadeRetencion", String.Format("{0:0.00}", CFDIg.ImpLocales_TasaDeRetencion2), "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoRetencionesLocales, "Importe", String.Format("{0:0.00}", CFDIg.ImpLocales_ImporteRetenido2), "");

                        NodoImpuestosLocales.AppendChild(NodoRetencionesLocales);
                    }

                    if (CFDIg.ImpLocales_ImporteTraslado1 > 0)
                    {

                        NodoTrasladosLocales = Documento_XML.CreateNode(XmlNodeType.Element, "implocal:TrasladosLocales", IMPUESTOS_LOCALES_URL);
                        NodoTrasladosLocales.Prefix = IMPUESTOS_LOCALES_PREFIX;

                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoTrasladosLocales, "ImpLocTrasladado", CFDIg.ImpLocales_ImpLocTrasladado1, "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoTrasladosLocales, "TasadeTraslado", String.Format("{0:0.00}", CFDIg.ImpLocales_TasaDeTraslado1), "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoTrasladosLocales, "Importe", String.Format("{0:0.00}", CFDIg.ImpLocales_ImporteTraslado1), "");

                        NodoImpuestosLocales.AppendChild(NodoTrasladosLocales);
                    }

                    if (CFDIg.ImpLocales_ImporteTraslado2 > 0)
                    {

                        NodoTrasladosLocales = Documento_XML.CreateNode(XmlNodeType.Element, "implocal:TrasladosLocales", IMPUESTOS_LOCALES_URL);
                        NodoTrasladosLocales.Prefix = IMPUESTOS_LOCALES_PREFIX;

                        U1.AgregaAtributo("S", "C", ref Documento_XML, ref NodoTrasladosLocales, "ImpLocTrasladado", CFDIg.ImpLocales_ImpLocTrasladado2, "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoTrasladosLocales, "TasadeTraslado", String.Format("{0:0.00}", CFDIg.ImpLocales_TasaDeTraslado2), "");
                        U1.AgregaAtributo("S", "N", ref Documento_XML, ref NodoTrasladosLocales, "Importe", String.Format("{0:0.00}", CFDIg.ImpLocales_ImporteTraslado2), "");

                        NodoImpuestosLocales.AppendChild(NodoTrasladosLocales);
                    }

                    NodoComplemento.AppendChild(NodoImpuestosLocales);

                    // The Complemento is appended last among the root's children, after Impuestos.
                    Nodo_Comprobante.AppendChild(NodoComplemento);
                }

                // Only now does the root join the document, placing it after the declaration
                // inserted earlier.
                Documento_XML.AppendChild(Nodo_Comprobante);


                string Temporal;
                // InnerXml gives the whole document as text, including the declaration. Every
                // occurrence of "schemaLocation" in that text is rewritten as
                // "xsi:schemaLocation". Only this edited text goes to the temporary file; the
                // document itself is not changed by this step.
                Temporal = Documento_XML.InnerXml;
                Temporal = Temporal.Replace("schemaLocation", "xsi:schemaLocation");

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     OBTIENE la Cadena Original ..... " );
                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "       CFDIg.ArchXmlTmpCO  " + CFDIg.ArchXmlTmpCO);
                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "       CFDIg.ArchivoXslt   " + CFDIg.ArchivoXslt);
                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "       CFDIg.RutaArchTmpCO " + CFDIg.RutaArchTmpCO);
                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "       CFDIg.PACNombre     " + CFDIg.PACNombre.Trim());

                // The temporary XML must be written before GeneraCadenaOriginal runs, because that
                // call receives the file path and the XSLT path rather than the text itself.
                U1.EscribeArchivoUTF8(CFDIg.ArchXmlTmpCO, Temporal);

                String CadOrig33;

                // The returned string is the original string to seal. It is logged in full, and
                // its first five characters show whether the step failed.
                CadOrig33 = U1.GeneraCadenaOriginal(CFDIg.ArchXmlTmpCO, CFDIg.ArchivoXslt, CFDIg.RutaArchTmpCO);


                U1.EscribeArchivoLog(CFDIg.ArchivoLog, CadOrig33);
                // Substring(0, 5) throws when the result is shorter than five characters, and the
                // catch block turns that into an ERROR return. For the PAC "CONTPAQ", an ERROR
                // result does not stop the method: sealing is skipped and the document is still
                // saved with the provisional seal.
                if (CadOrig33.Substring(0, 5) == "ERROR" && CFDIg.PACNombre.Trim() != "CONTPAQ") return CadOrig33;

                if (CadOrig33.Substring(0, 5) != "ERROR")
                {
                    U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "     Sellado de la Cadena Original ..... " );
                    // Seals the real original string with the same certificate, key and password
                    // as the first call. Each out variable is overwritten with the values from
                    // this call.
                    U1.Sello(CadOrig33,
                             CFDIg.ArchivoCer,
                             CFDIg.ArchivoKey,
                             CFDIg.Contrasena,
                             CFDIg.ArchivoLog,
                             out CadenaCertificado,
                             out NoCertificado,
                             out Certificado,
                             out FechaFinalCer,
                             out Cadena2Sello);

                    // Stores the number, seal and certificate from this call on CFDIg, next to the
                    // values written into the XML.
                    CFDIg.NoCertificado = NoCertificado;
                    CFDIg.Sello = CadenaCertificado;
                    CFDIg.Certificado = Certificado;

                    // The seal of the real original string is written to the root's Sello
                    // attribute. This happens before the document is serialized again below, so
                    // the saved file contains this value.
                    U1.AgregaAtributo("N", "C", ref Documento_XML, ref Nodo_Comprobante, "Sello", CadenaCertificado, "");
                }

                string Temporal2;
                // The same schemaLocation rewrite is applied to the signed document's text.
                // Assigning InnerXml then parses that text again and replaces all of the
                // document's content.
                Temporal2 = Documento_XML.InnerXml;
                Temporal2 = Temporal2.Replace("schemaLocation", "xsi:schemaLocation");

                // After this assignment, the node variables above (Nodo_Comprobante and the
                // others) no longer belong to the document's tree. Any further change to the XML
                // must be made before this point.
                Documento_XML.InnerXml = Temporal2;

                // Writes the parsed document to CFDIg.ArchXmlSinTimbre, and the method then
                // returns "OK".
                Documento_XML.Save(CFDIg.ArchXmlSinTimbre);

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    Termina rutina de GeneraXML en la dll CFDI_v33  " );

            }
            catch (Exception ex)
            {
                // Any exception from the try block ends here. The log gets three fixed lines, and
                // the caller gets "ERROR " followed by the exception message, the same prefix that
                // GeneraCadenaOriginal results are checked for.
                string erroroWEB;
                erroroWEB = "ERROR " + ex.Message;

                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    ERROR ----------------------------------------------  " );
                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    ERROR en la Rrutina de GeneraXML en la dll CFDI_v33  " );
                U1.EscribeArchivoLog(CFDIg.ArchivoLog, System.DateTime.Now.ToString() + "    ERROR ----------------------------------------------  " );
                return (erroroWEB);
            }
            // This point is reached only when the try block finishes without returning early, so
            // "OK" means the unsigned XML file was saved.
            return "OK";
        }
      }
}
