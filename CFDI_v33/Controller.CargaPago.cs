/*
 * Flattens CFDI payment data into two tables of a typed dataset. Each payment with a positive
 * IDPago is joined to every related document that shares its IDPago. Each match becomes one
 * combined row in the Pago table, stamped with the general folio. A second pass copies each
 * related document with a positive IDPago on its own into the DocRelacionados table. Rows are
 * appended to whatever the dataset already holds.
 */
namespace CFDI_v33
{
    using System.Data;

    public partial class Controller
    {
        /// <summary>
        /// Returns "OK" whenever it finishes. A null Pago or DocRelacionados array throws
        /// NullReferenceException when its Length is read.
        /// </summary>
        public string CargaPago(ref dsRecepcionPago ds_RecepcionPago, Structuras.CFDI_InfoGral CFDIg, Structuras.CFDI_Pagos Pagos, Structuras.CFDI_Pago[] Pago, Structuras.CFDI_PagoDocumentoRelacionado[] DocRelacionados)
        {
            int x;
            int i;

            // Every payment is compared with every document, so the work grows as payments times
            // documents.
            for (x = 0; x < Pago.Length; x++)
            {
                // Payments with IDPago zero or negative are skipped entirely. A payment whose
                // IDPago matches no document adds no row.
                if (Pago[x].IDPago > 0)
                {
                    for (i = 0; i < DocRelacionados.Length; i++)
                    {
                        // This is the join key. For example, a payment with IDPago 5 and two
                        // documents with IDPago 5 yields two rows, each repeating the payment's
                        // fields beside one document's fields.
                        if (DocRelacionados[i].IDPago == Pago[x].IDPago)
                        {
                            DataRow liReporte = ds_RecepcionPago.Pago.NewRow();
                            // The folio comes from the general CFDI info, so every row added in
                            // this call carries the same value.
                            liReporte["folio"] = CFDIg.Folio;

                            // Pago CFDI_v33.Structuras.CFDI_Pago
                            liReporte["IDPago"] = Pago[x].IDPago;
                            liReporte["FechaPago"] = Pago[x].FechaPago;
                            liReporte["FormaDePagoP"] = Pago[x].FormaDePagoP;
                            liReporte["MonedaP"] = Pago[x].MonedaP;
                            liReporte["TipoCambioP"] = Pago[x].TipoCambioP;
                            liReporte["Monto"] = Pago[x].Monto;
                            liReporte["NumOperacion"] = Pago[x].NumOperacion;
                            liReporte["RfcEmisorCtaOrd"] = Pago[x].RfcEmisorCtaOrd;
                            liReporte["NomBancoOrdExt"] = Pago[x].NomBancoOrdExt;
                            liReporte["CtaOrdenante"] = Pago[x].CtaOrdenante;
                            liReporte["RfcEmisorCtaBen"] = Pago[x].RfcEmisorCtaBen;
                            liReporte["CtaBeneficiario"] = Pago[x].CtaBeneficiario;
                            liReporte["TipoCadPago"] = Pago[x].TipoCadPago;
                            liReporte["CertPago"] = Pago[x].CertPago;
                            liReporte["CadPago"] = Pago[x].CadPago;

                            // Documentos relacionados
                            liReporte["IdDocumento"] = DocRelacionados[i].IdDocumento;
                            liReporte["SerieDR"] = DocRelacionados[i].Serie;
                            liReporte["FolioDR"] = DocRelacionados[i].Folio;
                            liReporte["MonedaDR"] = DocRelacionados[i].MonedaDR;
                            liReporte["TipoCambioDR"] = DocRelacionados[i].TipoCambioDR;
                            liReporte["MetodoDePagoDR"] = DocRelacionados[i].MetodoDePagoDR;
                            liReporte["NumParcialidad"] = DocRelacionados[i].NumParcialidad;
                            liReporte["ImpSaldoAnt"] = DocRelacionados[i].ImpSaldoAnt;
                            liReporte["ImpPagado"] = DocRelacionados[i].ImpPagado;
                            liReporte["ImpSaldoInsoluto"] = DocRelacionados[i].ImpSaldoInsoluto;

                            ds_RecepcionPago.Pago.Rows.Add(liReporte);
                        }
                    }
                }
            }
            // This pass is independent of the first one: a document is copied even when no payment
            // shares its IDPago.
            for (i = 0; i < DocRelacionados.Length; i++)
            {
                // The row is created before the check. When IDPago is not positive it is never
                // added, so it stays detached and never appears in the table.
                DataRow liReporteDR = ds_RecepcionPago.DocRelacionados.NewRow();
                if (DocRelacionados[i].IDPago > 0)
                {
                    // Documentos relacionados
                    liReporteDR["IDPago"] = DocRelacionados[i].IDPago;
                    liReporteDR["IdDocumento"] = DocRelacionados[i].IdDocumento;
                    liReporteDR["SerieDR"] = DocRelacionados[i].Serie;
                    liReporteDR["FolioDR"] = DocRelacionados[i].Folio;
                    liReporteDR["MonedaDR"] = DocRelacionados[i].MonedaDR;
                    liReporteDR["TipoCambioDR"] = DocRelacionados[i].TipoCambioDR;
                    liReporteDR["MetodoDePagoDR"] = DocRelacionados[i].MetodoDePagoDR;
                    liReporteDR["NumParcialidad"] = DocRelacionados[i].NumParcialidad;
                    liReporteDR["ImpSaldoAnt"] = DocRelacionados[i].ImpSaldoAnt;
                    liReporteDR["ImpPagado"] = DocRelacionados[i].ImpPagado;
                    liReporteDR["ImpSaldoInsoluto"] = DocRelacionados[i].ImpSaldoInsoluto;
                    ds_RecepcionPago.DocRelacionados.Rows.Add(liReporteDR);
                }
            }

            return "OK";
        }
    }
}
