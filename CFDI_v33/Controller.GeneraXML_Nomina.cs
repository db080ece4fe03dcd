/*
 * Builds a CFDI 3.3 payroll invoice as XML with the nomina12 complement, seals it and saves it to
 * disk, then returns "OK", or "ERROR " plus the exception message. Certificate data is read first
 * through a placeholder call to UTL.Sello. The cfdi:Comprobante tree is then assembled node by
 * node from CFDIg, the item array, Nomina and the perception, deduction and disability arrays,
 * with every attribute set through UTL.AgregaAtributo. The finished tree is written to
 * CFDIg.ArchXmlTmpCO and turned into the original string with CFDIg.ArchivoXslt. That string is
 * sealed with the key and certificate, and the seal is written back before the document is saved
 * to CFDIg.ArchXmlSinTimbre. Each step is traced to CFDIg.ArchivoLog.
 */
using System;
using System.Xml;

namespace CFDI_v33
{
    public partial class Controller
    {

        /// <summary>
        /// Returns a status string instead of throwing for anything raised inside the try block.
        /// CFDId and Incapacidades must be non-null arrays because their Length is always read.
        /// Percepciones is read only when TotalPercepciones or TotalOtrosPagos is positive, and
        /// Deducciones only when TotalDeducciones is positive. The string fields tested with Length
        /// or Trim, such as the CfdiRelacionado fields and Receptor_SubContratacion_RfcLabora, must
        /// also be non-null. Otherwise the resulting exception is caught and comes back as an ERROR
        /// string.
        /// </summary>
        public string GeneraXML_Nomina(Structuras.CFDI_InfoGral CFDIg, Structuras.CFDI_Conceptos[] CFDId, Structuras.CFDI_Impuestos_Traslados[] Impuestos_Traslados, Structuras.CFDI_Impuestos_Retenciones[] Impuestos_Retenciones, Structuras.CFDI_Nomina Nomina, Structuras.CFDI_Nomina_Deduccion[] Deducciones, Structuras.CFDI_Nomina_Percepcion[] Percepciones, Structuras.CFDI_Nomina_Incapacidades[] Incapacidades)
        {

            Utilerias UTL = new Utilerias();

            // This first log write runs before the try block, so a failure here reaches the caller
            // as an exception rather than as an "ERROR ..." string.
            UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "    Inicia rutina de Genera NOMINA XML en la dll CFDI_v33  ");

            try
            {

                string C_CERTIFICADO = "";              // Obtiene el Certificado
                string C_NOCERTIFICADO = "";            // Obtiene el No de certificado
                string C_SELLO = "";                    // Obtiene el Sello Digital

                string C_SNCP = "0";                    //  Va por default en CERO
                string cMensaje = "";

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se obtiene el Certificado y No de Certificado ");
                // This first Sello call passes a fixed placeholder text in place of an original
                // string. Its purpose is to get C_CERTIFICADO and C_NOCERTIFICADO now, so that
                // Certificado and NoCertificado are already in the XML written to the temporary
                // file from which the real original string is derived. The C_SELLO it returns is
                // only provisional and is set again after the second Sello call near the end.
                UTL.Sello("SoloSeCorreEstaRtnParaObtenerDatosDelCertificado", CFDIg.ArchivoCer, CFDIg.ArchivoKey, CFDIg.Contrasena, CFDIg.ArchivoLog, out C_SELLO, out C_NOCERTIFICADO, out C_CERTIFICADO, out C_SNCP, out cMensaje);

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Quita del certificado los caracteres con codigo ascci 10 y 13  ");
                string xCertificado = "";  // variable temporal para obtener el certificado

                //recorremos la cadena del certificado

                foreach (Char m in C_CERTIFICADO)
                {
                    // Drops every carriage return (13) and line feed (10), so a certificate that
                    // arrives split into lines becomes one continuous attribute value. For
                    // example, "MIIB" CR LF "Abc" becomes "MIIBAbc". All other characters are kept
                    // in their original order.
                    if (m != 13 && m != 10)   // quitamos el 10 y 13 que son los intros de los txt y sera una cadena continua
                        xCertificado = xCertificado + m;
                }
                C_CERTIFICADO = xCertificado;

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Declaración de variables del proceso  ");

                // espacios de nombre
                string cta0 = "http://www.sat.gob.mx/cfd/3";
                // The schema paths are paired with their namespaces in xsi:schemaLocation. cta0
                // goes with the cfdi prefix and cta2 with the nomina12 prefix, and every element
                // created below uses one of these two namespace and prefix pairs.
                string ctaRutaEsquema0 = "http://www.sat.gob.mx/sitio_internet/cfd/3/cfdv33.xsd";
                string nme0 = "cfdi";

                string cta2 = "http://www.sat.gob.mx/nomina12";
                string ctaRutaEsquema2 = "http://www.sat.gob.mx/sitio_internet/cfd/nomina/nomina12.xsd";
                string nme2 = "nomina12";

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Declaración del XML y nodis que se van a usar ");

                XmlDocument documento = new XmlDocument();
                XmlDeclaration dec = documento.CreateXmlDeclaration("1.0", "UTF-8", "");
                // The document is still empty, so root is null. InsertBefore with a null reference
                // node appends the new child, which makes the declaration the first child;
                // Comprobante is appended after it further down.
                XmlElement root = documento.DocumentElement;
                documento.InsertBefore(dec, root);


                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Comprobante  ");
                // The node is created in the cfdi namespace and then given its prefix explicitly,
                // so it serializes as cfdi:Comprobante. The same create-then-prefix pattern
                // repeats for every element below.
                XmlNode nComprobante = documento.CreateNode(XmlNodeType.Element, "Comprobante", cta0);
                nComprobante.Prefix = nme0;

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Atributos al nodo cfdi:Comprobante  ");
                // The namespace declarations are added as attributes through AgregaAtributo. The
                // schemaLocation value is four space-separated parts: cfdi namespace, cfdv33
                // schema, nomina12 namespace, nomina12 schema.
                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "xmlns:" + nme0, cta0, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "xmlns:" + nme2, cta2, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "xsi:schemaLocation", cta0 + " " + ctaRutaEsquema0 + " " + cta2 + " " + ctaRutaEsquema2, "");

                UTL.AgregaAtributo("S", "N", ref documento, ref nComprobante, "Version", CFDIg.Version, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "Serie", CFDIg.Serie, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "Folio", CFDIg.Folio, "");

                UTL.AgregaAtributo("S", "D", ref documento, ref nComprobante, "Fecha", CFDIg.Fecha, "");

                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "FormaPago", CFDIg.FormaPago, "");

                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "MetodoPago", CFDIg.MetodoPago, "");

                // Amounts are written with exactly two decimals: a Subtotal of 1500 becomes
                // "1500.00" and 1234.567 becomes "1234.57". Descuento is always written, so a zero
                // discount still appears as "0.00".
                UTL.AgregaAtributo("S", "$", ref documento, ref nComprobante, "SubTotal", String.Format("{0:0.00}", CFDIg.Subtotal), "");
                UTL.AgregaAtributo("S", "$", ref documento, ref nComprobante, "Descuento", String.Format("{0:0.00}", CFDIg.Descuento), "");
                UTL.AgregaAtributo("S", "$", ref documento, ref nComprobante, "Total", String.Format("{0:0.00}", CFDIg.Total), "");

                // TipoCambio is added only when Moneda is not exactly "MXN". The comparison is
                // ordinal and case-sensitive, so "mxn" or an empty currency still gets TipoCambio.
                if (CFDIg.Moneda != "MXN")
                    UTL.AgregaAtributo("N", "$", ref documento, ref nComprobante, "TipoCambio", String.Format("{0:0.00}", CFDIg.TipoCambio), "");

                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "Moneda", CFDIg.Moneda, "");

                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "LugarExpedicion", CFDIg.LugarExpedicion, "");

                UTL.AgregaAtributo("S", "C", ref documento, ref nComprobante, "TipoDeComprobante", CFDIg.TipoDeComprobante, "");

                // These three values come from the placeholder Sello call above. They are set
                // again with the values from the real sealing only after the document has been
                // turned into its original string.
                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "NoCertificado", C_NOCERTIFICADO, "");

                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "Certificado", C_CERTIFICADO, "");

                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "Sello", C_SELLO, "");

                // CfdiRelacionados is built only when TipoRelacion is non-empty. UUID1 then always
                // produces one child, and UUID2 and UUID3 each add another when non-empty, so the
                // node holds one to three CfdiRelacionado elements. It is appended before Emisor
                // because children appear in the output in AppendChild order.
                if (CFDIg.CfdiRelacionado_TipoRelacion.Length > 0)
                {
                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo CFDI Relacionados  ");
                    XmlNode nCfdiRelacionados = documento.CreateNode(XmlNodeType.Element, "CfdiRelacionados", cta0);
                    nCfdiRelacionados.Prefix = nme0;
                    UTL.AgregaAtributo("N", "C", ref documento, ref nCfdiRelacionados, "TipoRelacion", CFDIg.CfdiRelacionado_TipoRelacion, "");

                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo CFDI Relacionado 1 ");
                    XmlNode nCfdiRelacionado = documento.CreateNode(XmlNodeType.Element, "CfdiRelacionado", cta0);
                    nCfdiRelacionado.Prefix = nme0;
                    UTL.AgregaAtributo("N", "C", ref documento, ref nCfdiRelacionado, "UUID", CFDIg.CfdiRelacionado_UUID1, "");
                    nCfdiRelacionados.AppendChild(nCfdiRelacionado);

                    if (CFDIg.CfdiRelacionado_UUID2.Length > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo CFDI Relacionado  ");
                        // The variable is reused for a fresh node. The earlier node was already
                        // appended to nCfdiRelacionados, so it stays in the tree.
                        nCfdiRelacionado = documento.CreateNode(XmlNodeType.Element, "CfdiRelacionado", cta0);
                        nCfdiRelacionado.Prefix = nme0;
                        UTL.AgregaAtributo("N", "C", ref documento, ref nCfdiRelacionado, "UUID", CFDIg.CfdiRelacionado_UUID2, "");
                        nCfdiRelacionados.AppendChild(nCfdiRelacionado);
                    }

                    if (CFDIg.CfdiRelacionado_UUID3.Length > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo CFDI Relacionado  3");
                        nCfdiRelacionado = documento.CreateNode(XmlNodeType.Element, "CfdiRelacionado", cta0);
                        nCfdiRelacionado.Prefix = nme0;
                        UTL.AgregaAtributo("N", "C", ref documento, ref nCfdiRelacionado, "UUID", CFDIg.CfdiRelacionado_UUID3, "");
                        nCfdiRelacionados.AppendChild(nCfdiRelacionado);
                    }
                    nComprobante.AppendChild(nCfdiRelacionados);
                }

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Emisor  ");
                // Emisor, Receptor and then Conceptos are appended in this order, and that call
                // order is the order they take in the serialized XML.
                XmlNode nEmisor = documento.CreateNode(XmlNodeType.Element, "Emisor", cta0);
                nEmisor.Prefix = nme0;
                UTL.AgregaAtributo("S", "C", ref documento, ref nEmisor, "Rfc", CFDIg.Emisor_RFC, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nEmisor, "Nombre", CFDIg.Emisor_Nombre, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nEmisor, "RegimenFiscal", CFDIg.Emisor_RegimenFiscal, "");
                nComprobante.AppendChild(nEmisor);


                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Receptor  ");
                XmlNode nReceptor = documento.CreateNode(XmlNodeType.Element, "Receptor", cta0);
                nReceptor.Prefix = nme0;
                UTL.AgregaAtributo("S", "C", ref documento, ref nReceptor, "Rfc", CFDIg.Receptor_RFC, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nReceptor, "Nombre", CFDIg.Receptor_Nombre, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nReceptor, "UsoCFDI", CFDIg.Receptor_UsoCFDI, "");
                nComprobante.AppendChild(nReceptor);

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Concepto  ");
                XmlNode nConceptos = documento.CreateNode(XmlNodeType.Element, "Conceptos", cta0);
                nConceptos.Prefix = nme0;

                // Only items with Cantidad greater than zero produce a Concepto. Others are
                // dropped without a log entry, and if every item is dropped the empty Conceptos
                // element is still appended.
                for (int i = 0; i < CFDId.Length; i++)
                {
                    if (CFDId[i].Cantidad > 0)
                    {
                        XmlNode nConcepto = documento.CreateNode(XmlNodeType.Element, "Concepto", cta0);
                        nConcepto.Prefix = nme0;
                        string valorunitario = String.Format("{0:0.00}", CFDId[i].ValorUnitario);
                        UTL.AgregaAtributo("S", "C", ref documento, ref nConcepto, "ClaveProdServ", CFDId[i].ClaveProdServ, "");
                        // Cantidad is formatted with no decimals, so 2 becomes "2" and 2.6 is
                        // rounded to "3". ValorUnitario, Importe and Descuento keep two decimals.
                        UTL.AgregaAtributo("S", "N", ref documento, ref nConcepto, "Cantidad", String.Format("{0:0}", CFDId[i].Cantidad), "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nConcepto, "ClaveUnidad", CFDId[i].ClaveUnidad, "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nConcepto, "Descripcion", CFDId[i].Descripcion, "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nConcepto, "ValorUnitario", valorunitario, "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nConcepto, "Importe", String.Format("{0:0.00}", CFDId[i].Importe), "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nConcepto, "Descuento", String.Format("{0:0.00}", CFDId[i].Descuento), "");

                        nConceptos.AppendChild(nConcepto);
                    }
                }

                nComprobante.AppendChild(nConceptos);

                // Comprobante is attached to the document before the complement exists. The
                // complement is appended later through the same nComprobante reference, so it
                // still ends up in the tree.
                documento.AppendChild(nComprobante);

                #region COMPLEMENTO NOMINA
                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Complemento NOMINA ");
                XmlNode ncomplemento = documento.CreateNode(XmlNodeType.Element, "Complemento", cta0);
                ncomplemento.Prefix = nme0;

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Nomina  ");
                // The Nomina element lives in the nomina12 namespace and is placed inside the
                // cfdi:Complemento element, which is in the cfdi namespace.
                XmlNode nNomina = documento.CreateNode(XmlNodeType.Element, "Nomina", cta2);
                nNomina.Prefix = nme2;

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se agregan losAtributos del nodo Nomina  ");

                UTL.AgregaAtributo("S", "N", ref documento, ref nNomina, "Version", Nomina.Version, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nNomina, "TipoNomina", Nomina.TipoNomina, "");
                UTL.AgregaAtributo("S", "D", ref documento, ref nNomina, "FechaPago", Nomina.FechaPago, "");
                UTL.AgregaAtributo("S", "D", ref documento, ref nNomina, "FechaInicialPago", Nomina.FechaInicialPago, "");
                UTL.AgregaAtributo("S", "D", ref documento, ref nNomina, "FechaFinalPago", Nomina.FechaFinalPago, "");
                // NumDiasPagados carries three decimals, so 15 becomes "15.000" and 7.5 becomes
                // "7.500".
                UTL.AgregaAtributo("S", "N", ref documento, ref nNomina, "NumDiasPagados", String.Format("{0:0.000}", Nomina.NumDiasPagados), "");


                // Each payroll total is written only when positive. The same three totals later
                // decide whether the Percepciones, Deducciones and OtrosPagos sections exist, so a
                // total attribute and its section appear together or not at all.
                if (Nomina.TotalPercepciones > 0)
                    UTL.AgregaAtributo("S", "$", ref documento, ref nNomina, "TotalPercepciones", String.Format("{0:0.00}", Nomina.TotalPercepciones), "");

                if (Nomina.TotalDeducciones > 0)
                    UTL.AgregaAtributo("N", "$", ref documento, ref nNomina, "TotalDeducciones", String.Format("{0:0.00}", Nomina.TotalDeducciones), "");

                if (Nomina.TotalOtrosPagos > 0)
                    UTL.AgregaAtributo("N", "$", ref documento, ref nNomina, "TotalOtrosPagos", String.Format("{0:0.00}", Nomina.TotalOtrosPagos), "");

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     ASIMILADOS A SALARIOS Tipo Contrato = " + Nomina.Receptor_TipoContrato + " Tipo Regimen " + Nomina.Receptor_TipoRegimen);

                // Both codes are parsed as integers. Contract "01" with regime "02" gives 1 and 2
                // and passes, while contract "09" or regime "05" fails the test, and then no
                // nomina12:Emisor is written at all. A non-numeric code makes Convert.ToInt32
                // throw FormatException, which ends in the catch block.
                if (Convert.ToInt32(Nomina.Receptor_TipoContrato) < 9 && Convert.ToInt32(Nomina.Receptor_TipoRegimen) < 5)
                {

                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Complemento NOMINA EMISOR ");
                    XmlNode nNEmisor = documento.CreateNode(XmlNodeType.Element, "Emisor", cta2);
                    nNEmisor.Prefix = nme2;

                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agregan los Atributos del nodo NOMINA EMISOR ");

                    UTL.AgregaAtributo("N", "C", ref documento, ref nNEmisor, "Curp", Nomina.Emisor_CURP, "");
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNEmisor, "RegistroPatronal", Nomina.Emisor_RegistroPatronal, "");
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNEmisor, "RfcPatronOrigen", Nomina.Emisor_RfcPatronOrigen, "");
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNEmisor, "RegimenFiscal", Nomina.Emisor_RegimenFiscal, ""); ;

                    nNomina.AppendChild(nNEmisor);
                }

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Nomina Receptor  ");
                XmlNode nNReceptor = documento.CreateNode(XmlNodeType.Element, "Receptor", cta2);
                nNReceptor.Prefix = nme2;

                // Curp comes first. The conditional fields follow, then TipoContrato onward, and
                // the attributes keep this call order in the output.
                UTL.AgregaAtributo("S", "C", ref documento, ref nNReceptor, "Curp", Nomina.Receptor_CURP, "");

                // This is the same numeric test as for the payroll Emisor. Social security number,
                // start date, seniority, shift, risk and both salaries are therefore written only
                // for contract codes below 9 together with regime codes below 5.
                if (Convert.ToInt32(Nomina.Receptor_TipoContrato) < 9 && Convert.ToInt32(Nomina.Receptor_TipoRegimen) < 5)
                {
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "NumSeguridadSocial", Nomina.Receptor_NumSeguridadSocial, "");
                    UTL.AgregaAtributo("N", "D", ref documento, ref nNReceptor, "FechaInicioRelLaboral", Nomina.Receptor_FechaInicioRelLaboral, "");
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "Antigüedad", Nomina.Receptor_Antiguedad, "");
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "TipoJornada", Nomina.Receptor_TipoJornada, "");
                    UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "RiesgoPuesto", Nomina.Receptor_RiesgoPuesto, "");
                    // Both salary amounts use two decimals, so 350.5 becomes "350.50".
                    UTL.AgregaAtributo("N", "$", ref documento, ref nNReceptor, "SalarioBaseCotApor", String.Format("{0:0.00}", Nomina.Receptor_SalarioBaseCotApor), "");
                    UTL.AgregaAtributo("N", "$", ref documento, ref nNReceptor, "SalarioDiarioIntegrado", String.Format("{0:0.00}", Nomina.Receptor_SalarioDiarioIntegrado), "");
                }

                UTL.AgregaAtributo("S", "C", ref documento, ref nNReceptor, "TipoContrato", Nomina.Receptor_TipoContrato, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nNReceptor, "TipoRegimen", Nomina.Receptor_TipoRegimen, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nNReceptor, "NumEmpleado", Nomina.Receptor_NumEmpleado, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "Departamento", Nomina.Receptor_Departamento, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "Puesto", Nomina.Receptor_Puesto, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "Sindicalizado", Nomina.Receptor_Sindicalizado, "");
                UTL.AgregaAtributo("S", "C", ref documento, ref nNReceptor, "PeriodicidadPago", Nomina.Receptor_PeriodicidadPago, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "Banco", Nomina.Receptor_Banco, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "CuentaBancaria", Nomina.Receptor_CuentaBancaria, "");
                UTL.AgregaAtributo("N", "C", ref documento, ref nNReceptor, "ClaveEntFed", Nomina.Receptor_ClaveEntFed, "");

                // RfcLabora is trimmed before the length test, so a value of only spaces counts as
                // empty and produces no SubContratacion. When present, the node is a child of
                // nomina12:Receptor and PorcentajeTiempo gets three decimals, so 100 becomes
                // "100.000".
                if (Nomina.Receptor_SubContratacion_RfcLabora.Trim().Length > 0)
                {
                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se crea el Nodo nSubContratacion  ");
                    XmlNode nSubContratacion = documento.CreateNode(XmlNodeType.Element, "SubContratacion", cta2);
                    nSubContratacion.Prefix = nme2;

                    UTL.AgregaAtributo("N", "C", ref documento, ref nSubContratacion, "RfcLabora", Nomina.Receptor_SubContratacion_RfcLabora, "");
                    UTL.AgregaAtributo("N", "N", ref documento, ref nSubContratacion, "PorcentajeTiempo", String.Format("{0:0.000}", Nomina.Receptor_SubContratacion_PorcentajeTiempo), "");

                    nNReceptor.AppendChild(nSubContratacion);
                }

                nNomina.AppendChild(nNReceptor);

                // Percepciones exists only when TotalPercepciones is positive. TotalSueldos,
                // TotalGravado and TotalExento are always written inside it, while the separation
                // and retirement totals are added only when positive.
                if (Nomina.TotalPercepciones > 0)
                {

                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Percepciones  ");
                    XmlNode nNPercepciones = documento.CreateNode(XmlNodeType.Element, "Percepciones", cta2);
                    nNPercepciones.Prefix = nme2;

                    UTL.AgregaAtributo("N", "$", ref documento, ref nNPercepciones, "TotalSueldos", String.Format("{0:0.00}", Nomina.Percepciones_TotalSueldos), "");
                    if (Nomina.Percepciones_TotalSeparacionIndemnizacion > 0)
                        UTL.AgregaAtributo("N", "$", ref documento, ref nNPercepciones, "TotalSeparacionIndemnizacion", String.Format("{0:0.00}", Nomina.Percepciones_TotalSeparacionIndemnizacion), "");
                    if (Nomina.Percepciones_TotalJubilacionPensionRetiro > 0)
                        UTL.AgregaAtributo("N", "$", ref documento, ref nNPercepciones, "TotalJubilacionPensionRetiro", String.Format("{0:0.00}", Nomina.Percepciones_TotalJubilacionPensionRetiro), "");

                    UTL.AgregaAtributo("S", "$", ref documento, ref nNPercepciones, "TotalGravado", String.Format("{0:0.00}", Nomina.Percepciones_TotalGravado), "");
                    UTL.AgregaAtributo("S", "$", ref documento, ref nNPercepciones, "TotalExento", String.Format("{0:0.00}", Nomina.Percepciones_TotalExento), "");

                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "        Cantidad de Persepcipones " + Percepciones.Length.ToString());

                    // Each entry is logged with its code and both amounts before it is filtered,
                    // so skipped entries still leave a trace in the log.
                    for (int i = 0; i < Percepciones.Length; i++)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "        Percepciones[i].TipoPercepcion " + Percepciones[i].TipoPercepcion);
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "        Percepciones[i].ImporteGravado " + Percepciones[i].ImporteGravado.ToString());
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "        Percepciones[i].ImporteExento  " + Percepciones[i].ImporteExento.ToString());

                        // Codes 016, 017 and 018 are kept out of the Percepcion list. 016 and 017
                        // are picked up again by the OtrosPagos loop further down, while 018 is
                        // written by neither loop.
                        if (Percepciones[i].TipoPercepcion != "016" && Percepciones[i].TipoPercepcion != "017" && Percepciones[i].TipoPercepcion != "018")
                        {
                            // An entry is written only when gravado plus exento is positive. Zero
                            // and zero gives nothing, while 500 and 0 gives a Percepcion with
                            // ImporteGravado "500.00" and ImporteExento "0.00".
                            if ((Percepciones[i].ImporteGravado + Percepciones[i].ImporteExento) > 0)
                            {
                                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Percepcion  Percepciones[i].TipoPercepcion " + Percepciones[i].TipoPercepcion);

                                XmlNode nNPercepcion = documento.CreateNode(XmlNodeType.Element, "Percepcion", cta2);
                                nNPercepcion.Prefix = nme2;

                                UTL.AgregaAtributo("S", "C", ref documento, ref nNPercepcion, "TipoPercepcion", Percepciones[i].TipoPercepcion, "");
                                UTL.AgregaAtributo("S", "C", ref documento, ref nNPercepcion, "Clave", Percepciones[i].Clave, "");
                                UTL.AgregaAtributo("S", "C", ref documento, ref nNPercepcion, "Concepto", Percepciones[i].Concepto, "");
                                UTL.AgregaAtributo("S", "$", ref documento, ref nNPercepcion, "ImporteGravado", String.Format("{0:0.00}", Percepciones[i].ImporteGravado), "");
                                UTL.AgregaAtributo("S", "$", ref documento, ref nNPercepcion, "ImporteExento", String.Format("{0:0.00}", Percepciones[i].ImporteExento), "");

                                // For code 019 the HorasExtra children are filled from the Nomina
                                // fields, not from the array entry. The double set and the triple
                                // set are each added when their ImportePagado is positive, so
                                // every 019 entry in the array receives the same children.
                                if (Percepciones[i].TipoPercepcion == "019")
                                {
                                    if (Nomina.HorasExtra_D_ImportePagado > 0)
                                    {
                                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Horas Extras Dobles  ");
                                        XmlNode nNHorasExtraD = documento.CreateNode(XmlNodeType.Element, "HorasExtra", cta2);
                                        nNHorasExtraD.Prefix = nme2;

                                        // Dias and HorasExtra are rounded to whole numbers, for
                                        // example 3.4 becomes "3". ImportePagado keeps two
                                        // decimals.
                                        UTL.AgregaAtributo("S", "N", ref documento, ref nNHorasExtraD, "Dias", String.Format("{0:0}", Nomina.HorasExtra_D_Dias), "");
                                        UTL.AgregaAtributo("S", "C", ref documento, ref nNHorasExtraD, "TipoHoras", Nomina.HorasExtra_D_TipoHoras, "");
                                        UTL.AgregaAtributo("S", "N", ref documento, ref nNHorasExtraD, "HorasExtra", String.Format("{0:0}", Nomina.HorasExtra_D_HorasExtra), "");
                                        UTL.AgregaAtributo("S", "$", ref documento, ref nNHorasExtraD, "ImportePagado", String.Format("{0:0.00}", Nomina.HorasExtra_D_ImportePagado), "");

                                        nNPercepcion.AppendChild(nNHorasExtraD);
                                    }

                                    if (Nomina.HorasExtra_T_ImportePagado > 0)
                                    {
                                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Horas Extras Triples  ");
                                        XmlNode nNHorasExtraT = documento.CreateNode(XmlNodeType.Element, "HorasExtra", cta2);
                                        nNHorasExtraT.Prefix = nme2;

                                        UTL.AgregaAtributo("S", "N", ref documento, ref nNHorasExtraT, "Dias", String.Format("{0:0}", Nomina.HorasExtra_T_Dias), "");
                                        UTL.AgregaAtributo("S", "C", ref documento, ref nNHorasExtraT, "TipoHoras", Nomina.HorasExtra_T_TipoHoras, "");
                                        UTL.AgregaAtributo("S", "N", ref documento, ref nNHorasExtraT, "HorasExtra", String.Format("{0:0}", Nomina.HorasExtra_T_HorasExtra), "");
                                        UTL.AgregaAtributo("S", "$", ref documento, ref nNHorasExtraT, "ImportePagado", String.Format("{0:0.00}", Nomina.HorasExtra_T_ImportePagado), "");

                                        nNPercepcion.AppendChild(nNHorasExtraT);
                                    }
                                }

                                nNPercepciones.AppendChild(nNPercepcion);

                            }
                        }
                    }//   Fin de las Percepciones ordinarias

                    // This node and SeparacionIndemnizacion follow every Percepcion child inside
                    // Percepciones. Each is created by the same total that decided the matching
                    // header attribute. Each of its attributes appears only when positive, so the
                    // node can end up with no attributes.
                    if (Nomina.Percepciones_TotalJubilacionPensionRetiro > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Jubilacion  ");
                        XmlNode nNJubilacion = documento.CreateNode(XmlNodeType.Element, "JubilacionPensionRetiro", cta2);
                        nNJubilacion.Prefix = nme2;

                        if (Nomina.JubilacionPensionRetiro_TotalUnaExhibicion > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNJubilacion, "TotalUnaExhibicion", String.Format("{0:0.00}", Nomina.JubilacionPensionRetiro_TotalUnaExhibicion), "");

                        if (Nomina.JubilacionPensionRetiro_TotalParcialidad > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNJubilacion, "TotalParcialidad", String.Format("{0:0.00}", Nomina.JubilacionPensionRetiro_TotalParcialidad), "");

                        if (Nomina.JubilacionPensionRetiro_MontoDiario > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNJubilacion, "MontoDiario", String.Format("{0:0.00}", Nomina.JubilacionPensionRetiro_MontoDiario), "");

                        if (Nomina.JubilacionPensionRetiro_IngresoAcumulable > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNJubilacion, "IngresoAcumulable", String.Format("{0:0.00}", Nomina.JubilacionPensionRetiro_IngresoAcumulable), "");

                        if (Nomina.JubilacionPensionRetiro_IngresoNoAcumulable > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNJubilacion, "IngresoNoAcumulable", String.Format("{0:0.00}", Nomina.JubilacionPensionRetiro_IngresoNoAcumulable), "");

                        nNPercepciones.AppendChild(nNJubilacion);
                    }


                    if (Nomina.Percepciones_TotalSeparacionIndemnizacion > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Separacion  ");
                        XmlNode nNSeparacionIndemnizacion = documento.CreateNode(XmlNodeType.Element, "SeparacionIndemnizacion", cta2);
                        nNSeparacionIndemnizacion.Prefix = nme2;

                        // Years of service are rounded to a whole number, so 4.6 becomes "5". The
                        // money fields use two decimals, and each field is skipped when zero or
                        // negative.
                        if (Nomina.SeparacionIndemnizacion_TotalPagado > 0)
                            UTL.AgregaAtributo("S", "$", ref documento, ref nNSeparacionIndemnizacion, "TotalPagado", String.Format("{0:0.00}", Nomina.SeparacionIndemnizacion_TotalPagado), "");

                        if (Nomina.SeparacionIndemnizacion_NumAñosServicio > 0)
                            UTL.AgregaAtributo("S", "N", ref documento, ref nNSeparacionIndemnizacion, "NumAñosServicio", String.Format("{0:0}", Nomina.SeparacionIndemnizacion_NumAñosServicio), "");

                        if (Nomina.SeparacionIndemnizacion_UltimoSueldoMensOrd > 0)
                            UTL.AgregaAtributo("S", "$", ref documento, ref nNSeparacionIndemnizacion, "UltimoSueldoMensOrd", String.Format("{0:0.00}", Nomina.SeparacionIndemnizacion_UltimoSueldoMensOrd), "");

                        if (Nomina.SeparacionIndemnizacion_IngresoAcumulable > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNSeparacionIndemnizacion, "IngresoAcumulable", String.Format("{0:0.00}", Nomina.SeparacionIndemnizacion_IngresoAcumulable), "");

                        if (Nomina.SeparacionIndemnizacion_IngresoNoAcumulable > 0)
                            UTL.AgregaAtributo("N", "$", ref documento, ref nNSeparacionIndemnizacion, "IngresoNoAcumulable", String.Format("{0:0.00}", Nomina.SeparacionIndemnizacion_IngresoNoAcumulable), "");

                        nNPercepciones.AppendChild(nNSeparacionIndemnizacion);
                    }

                    nNomina.AppendChild(nNPercepciones);
                }

                // Deducciones exists only when TotalDeducciones is positive. Each of its two
                // totals is written only when positive, and array entries with an Importe of zero
                // or less are left out.
                if (Nomina.TotalDeducciones > 0)
                {
                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Deducciones  ");
                    XmlNode nNDeducciones = documento.CreateNode(XmlNodeType.Element, "Deducciones", cta2);
                    nNDeducciones.Prefix = nme2;

                    if (Nomina.Deducciones_TotalOtrasDeducciones > 0)
                        UTL.AgregaAtributo("S", "$", ref documento, ref nNDeducciones, "TotalOtrasDeducciones", String.Format("{0:0.00}", Nomina.Deducciones_TotalOtrasDeducciones), "");

                    if (Nomina.Deducciones_TotalImpuestosRetenidos > 0)
                        UTL.AgregaAtributo("N", "$", ref documento, ref nNDeducciones, "TotalImpuestosRetenidos", String.Format("{0:0.00}", Nomina.Deducciones_TotalImpuestosRetenidos), "");

                    for (int i = 0; i < Deducciones.Length; i++)
                    {
                        if (Deducciones[i].Importe > 0)
                        {
                            UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Deduccion  ");
                            XmlNode nNDeduccion = documento.CreateNode(XmlNodeType.Element, "Deduccion", cta2);
                            nNDeduccion.Prefix = nme2;

                            UTL.AgregaAtributo("S", "C", ref documento, ref nNDeduccion, "TipoDeduccion", Deducciones[i].TipoDeduccion, "");
                            UTL.AgregaAtributo("S", "C", ref documento, ref nNDeduccion, "Clave", Deducciones[i].Clave, "");
                            UTL.AgregaAtributo("S", "C", ref documento, ref nNDeduccion, "Concepto", Deducciones[i].Concepto, "");
                            UTL.AgregaAtributo("S", "$", ref documento, ref nNDeduccion, "Importe", String.Format("{0:0.00}", Deducciones[i].Importe), "");

                            nNDeducciones.AppendChild(nNDeduccion);
                        }
                    }

                    nNomina.AppendChild(nNDeducciones);
                }

                // OtrosPagos exists only when TotalOtrosPagos is positive. It first takes
                // perception entries 016 and 017, then one fixed-code entry per positive Nomina
                // amount. The element is appended even if no child qualifies.
                if (Nomina.TotalOtrosPagos > 0)
                {
                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Try Catch de los parametros de otros pagos  ");
                    XmlNode nNOtrosPagos;

                    try
                    {
                        double q = Nomina.OtrosPagos_ReintegroISR + 1;
                    }
                    catch
                    {
                        Nomina.OtrosPagos_ReintegroISR = 0;
                    }

                    try
                    {
                        double q = Nomina.OtrosPagos_SubsidioEmpleo + 1;
                    }
                    catch
                    {
                        Nomina.OtrosPagos_SubsidioEmpleo = 0;
                    }

                    try
                    {
                        double q = Nomina.OtrosPagos_Viaticos + 1;
                    }
                    catch
                    {
                        Nomina.OtrosPagos_Viaticos = 0;
                    }
                    try
                    {
                        double q = Nomina.OtrosPagos_SaladoAFavor + 1;
                    }
                    catch
                    {
                        Nomina.OtrosPagos_SaladoAFavor = 0;
                    }
                    try
                    {
                        double q = Nomina.OtrosPagos_Otros + 1;
                    }
                    catch
                    {
                        Nomina.OtrosPagos_Otros = 0;
                    }

                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo OTROS Pagos  ");
                    nNOtrosPagos = documento.CreateNode(XmlNodeType.Element, "OtrosPagos", cta2);
                    nNOtrosPagos.Prefix = nme2;

                    // This is a second pass over the same Percepciones array, this time keeping
                    // only codes 016 and 017 whose gravado plus exento is positive.
                    for (int i = 0; i < Percepciones.Length; i++)
                    {
                        if (Percepciones[i].TipoPercepcion == "016" || Percepciones[i].TipoPercepcion == "017")
                        {
                            if ((Percepciones[i].ImporteGravado + Percepciones[i].ImporteExento) > 0)
                            {
                                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Otro Pago al nodo Otros Pagos ");
                                XmlNode nNOtroPago = documento.CreateNode(XmlNodeType.Element, "OtroPago", cta2);
                                nNOtroPago.Prefix = nme2;

                                // Code 016 becomes an OtroPago of type "999" that keeps the
                                // entry's Clave and Concepto. Importe is gravado plus exento, so
                                // 100 and 20.5 give "120.50".
                                if (Percepciones[i].TipoPercepcion == "016")
                                {
                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "999", "");
                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", Percepciones[i].Clave, "");
                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", Percepciones[i].Concepto, "");
                                    UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", (Percepciones[i].ImporteGravado + Percepciones[i].ImporteExento)), "");

                                }

                                // Code 017 becomes type "002". It also carries a SubsidioAlEmpleo
                                // child whose SubsidioCausado equals the same sum, so 0 and 150.25
                                // give "150.25" in both places.
                                if (Percepciones[i].TipoPercepcion == "017")
                                {
                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "002", "");
                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", Percepciones[i].Clave, "");
                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", Percepciones[i].Concepto, "");
                                    UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", (Percepciones[i].ImporteGravado + Percepciones[i].ImporteExento)), "");

                                    XmlNode nNsubsidioAlEmpleo = documento.CreateNode(XmlNodeType.Element, "SubsidioAlEmpleo", cta2);
                                    nNsubsidioAlEmpleo.Prefix = nme2;

                                    UTL.AgregaAtributo("S", "C", ref documento, ref nNsubsidioAlEmpleo, "SubsidioCausado", String.Format("{0:0.00}", (Percepciones[i].ImporteGravado + Percepciones[i].ImporteExento)), "");

                                    nNOtroPago.AppendChild(nNsubsidioAlEmpleo);
                                }

                                nNOtrosPagos.AppendChild(nNOtroPago);
                            }
                        }
                    }

                    // The fixed-code entries use literal Clave and Concepto texts with codes 001,
                    // 002, 003, 004 and 999, each written only when its Nomina amount is positive.
                    // If both a 017 entry and OtrosPagos_SubsidioEmpleo are positive, two OtroPago
                    // elements of type 002 are written.
                    if (Nomina.OtrosPagos_ReintegroISR > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Otro Pago al nodo Otros Pagos REINTEGRO DE ISR");
                        XmlNode nNOtroPago = documento.CreateNode(XmlNodeType.Element, "OtroPago", cta2);
                        nNOtroPago.Prefix = nme2;

                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "001", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", "001", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", "Reintegro de ISR pagado en exceso", "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", Nomina.OtrosPagos_ReintegroISR), "");

                        nNOtrosPagos.AppendChild(nNOtroPago);
                    }

                    if (Nomina.OtrosPagos_SubsidioEmpleo > 0)
                    {

                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Otro Pago al nodo Otros Pagos SUBSIDIO AL EMPLEO ");
                        XmlNode nNOtroPago = documento.CreateNode(XmlNodeType.Element, "OtroPago", cta2);
                        nNOtroPago.Prefix = nme2;

                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "002", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", "002", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", "Subsidio para el empleo", "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", Nomina.OtrosPagos_SubsidioEmpleo), "");

                        // Like the 017 case, the subsidy entry nests a SubsidioAlEmpleo child
                        // whose SubsidioCausado repeats the Importe.
                        XmlNode nNsubsidioAlEmpleo = documento.CreateNode(XmlNodeType.Element, "SubsidioAlEmpleo", cta2);
                        nNsubsidioAlEmpleo.Prefix = nme2;

                        UTL.AgregaAtributo("S", "C", ref documento, ref nNsubsidioAlEmpleo, "SubsidioCausado", String.Format("{0:0.00}", Nomina.OtrosPagos_SubsidioEmpleo), "");

                        nNOtroPago.AppendChild(nNsubsidioAlEmpleo);

                        nNOtrosPagos.AppendChild(nNOtroPago);
                    }

                    if (Nomina.OtrosPagos_Viaticos > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Otro Pago al nodo Otros Pagos  VIATICOS");
                        XmlNode nNOtroPago = documento.CreateNode(XmlNodeType.Element, "OtroPago", cta2);
                        nNOtroPago.Prefix = nme2;

                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "003", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", "003", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", "Viaticos", "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", Nomina.OtrosPagos_Viaticos), "");

                        nNOtrosPagos.AppendChild(nNOtroPago);
                    }

                    if (Nomina.OtrosPagos_SaladoAFavor > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Otro Pago al nodo Otros Pagos  SALDO A FAVOR");
                        XmlNode nNOtroPago = documento.CreateNode(XmlNodeType.Element, "OtroPago", cta2);
                        nNOtroPago.Prefix = nme2;

                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "004", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", "004", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", "Saldo a favor por compensación anual", "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", Nomina.OtrosPagos_SaladoAFavor), "");

                        nNOtrosPagos.AppendChild(nNOtroPago);
                    }

                    if (Nomina.OtrosPagos_Otros > 0)
                    {
                        UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Otro Pago al nodo Otros Pagos  OTRO TIPO DE PAGOS");
                        XmlNode nNOtroPago = documento.CreateNode(XmlNodeType.Element, "OtroPago", cta2);
                        nNOtroPago.Prefix = nme2;

                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "TipoOtroPago", "999", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Clave", "999", "");
                        UTL.AgregaAtributo("S", "C", ref documento, ref nNOtroPago, "Concepto", "Pagos distintos a los listados", "");
                        UTL.AgregaAtributo("S", "$", ref documento, ref nNOtroPago, "Importe", String.Format("{0:0.00}", Nomina.OtrosPagos_Otros), "");

                        nNOtrosPagos.AppendChild(nNOtroPago);
                    }

                    nNomina.AppendChild(nNOtrosPagos);
                }

                // Two passes are made over Incapacidades. The first sums the positive day counts
                // to decide whether the section exists. The second writes one Incapacidad per
                // positive entry, so days {0, 3, 2} give a total of 5 and two children. This
                // section does not depend on any payroll total.
                int total_dias_incapacidad = 0;
                for (int i = 0; i < Incapacidades.Length; i++)
                {
                    if (Incapacidades[i].DiasIncapacidad > 0)
                    {
                        total_dias_incapacidad += Incapacidades[i].DiasIncapacidad;
                    }
                }
                if (total_dias_incapacidad > 0)
                {
                    UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se define el nodo Incapacidades  ");
                    XmlNode nNIncapacidades = documento.CreateNode(XmlNodeType.Element, "Incapacidades", cta2);
                    nNIncapacidades.Prefix = nme2;

                    for (int i = 0; i < Incapacidades.Length; i++)
                    {
                        if (Incapacidades[i].DiasIncapacidad > 0)
                        {
                            UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Se Agrega  el Nodo Incapacidad al nodo Incapacidades ");
                            XmlNode nNInc = documento.CreateNode(XmlNodeType.Element, "Incapacidad", cta2);
                            nNInc.Prefix = nme2;

                            // DiasIncapacidad is rounded to a whole number and Descuento keeps two
                            // decimals.
                            UTL.AgregaAtributo("S", "N", ref documento, ref nNInc, "DiasIncapacidad", String.Format("{0:0}", Incapacidades[i].DiasIncapacidad), "");
                            UTL.AgregaAtributo("S", "C", ref documento, ref nNInc, "TipoIncapacidad", Incapacidades[i].TipoIncapacidad, "");
                            UTL.AgregaAtributo("S", "$", ref documento, ref nNInc, "Descuento", String.Format("{0:0.00}", Incapacidades[i].Descuento), "");

                            nNIncapacidades.AppendChild(nNInc);
                        }
                    }

                    nNomina.AppendChild(nNIncapacidades);
                }

                // The complement is appended last inside Comprobante, after Conceptos and any
                // related CFDI, Emisor and Receptor nodes.
                ncomplemento.AppendChild(nNomina);

                nComprobante.AppendChild(ncomplemento);


                #endregion

                // InnerXml serializes the whole tree, including the declaration. Every
                // "schemaLocation" substring in that text is then replaced with
                // "xsi:schemaLocation" before the text is used.
                string Cadena = documento.InnerXml;
                Cadena = Cadena.Replace("schemaLocation", "xsi:schemaLocation");

                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "     Sellado de la Cadena Original  ");
                // The temporary file has to be written first, because GeneraCadenaOriginal
                // receives its path along with the XSLT file and a temporary route. The resulting
                // original string is written to the log in full.
                UTL.EscribeArchivoUTF8(CFDIg.ArchXmlTmpCO, Cadena);
                string CadenaOriginal = UTL.GeneraCadenaOriginal(CFDIg.ArchXmlTmpCO, CFDIg.ArchivoXslt, CFDIg.RutaArchTmpCO);
                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, CadenaOriginal);

                // The second Sello call works on the real original string. Its outputs replace the
                // provisional certificate values, are copied into the CFDIg fields, and the new
                // seal is then set as the Sello attribute on Comprobante.
                UTL.Sello(CadenaOriginal, CFDIg.ArchivoCer, CFDIg.ArchivoKey, CFDIg.Contrasena, CFDIg.ArchivoLog, out C_SELLO, out C_NOCERTIFICADO, out C_CERTIFICADO, out C_SNCP, out cMensaje);

                CFDIg.NoCertificado = C_NOCERTIFICADO;
                CFDIg.Sello = C_SELLO;
                CFDIg.Certificado = C_CERTIFICADO;
                UTL.AgregaAtributo("N", "C", ref documento, ref nComprobante, "Sello", C_SELLO, "");

                // The tree is serialized again with the same schemaLocation replacement, loaded
                // back by assigning InnerXml, which reparses it, and then saved. The save is
                // reached only if no earlier step threw.
                string Cadena1 = documento.InnerXml;
                Cadena1 = Cadena1.Replace("schemaLocation", "xsi:schemaLocation");
                documento.InnerXml = Cadena1;

                documento.Save(CFDIg.ArchXmlSinTimbre);


                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "    Termina rutina de GeneraXML en la dll CFDI_v33  ");

            }
            catch (Exception e)
            {

                // Every exception from the try block ends here. The log gets three fixed error
                // lines but not the message, which is only returned, for example as "ERROR Input
                // string was not in a correct format."
                string Error = "ERROR " + e.Message;


                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "    ERROR ----------------------------------------------  ");
                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "    ERROR en la Rrutina de GeneraXML en la dll CFDI_v33  ");
                UTL.EscribeArchivoLog(CFDIg.ArchivoLog, (System.DateTime.Now).ToString() + "    ERROR ----------------------------------------------  ");

                return Error;
            }

            // "OK" is returned only after the whole try block has run, including the final save.
            return "OK";

        }

    }
}
