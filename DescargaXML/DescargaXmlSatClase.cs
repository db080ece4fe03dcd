/*
 * Drives an embedded WebBrowser through the SAT CFDI portal to collect the invoices of one
 * taxpayer over a day range. Controller_DescargaXmlSat stores the request in fields, hooks
 * wbSAT_DocumentCompleted and calls Authenticate, which fills the login form and then pumps
 * Windows messages until FinishSession raises SeProcesoWB_SAT. The event handler picks its action
 * from the exact URL it lands on: after login it opens the received or issued query page, and on
 * that page it runs a query for every day in the range. GetReceivedDocuments and
 * GetSendedDocuments fill the portal's filters and wait for the results, then ProcessResult walks
 * the result table. For each row it either downloads the XML with the browser's cookies and reads
 * it back (InsertXMlBD), or writes a text record of a cancelled invoice. Every wait runs on the UI
 * thread through Application.DoEvents, so the handler, the form and the downloads all share this
 * instance's fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using CFDI_v33;
using static CFDI_v33.Structuras;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;

namespace DescargaXML
{
    /// <summary>
    /// Keeps the state of one portal run in its fields, which later handler calls read, so one
    /// instance serves one session at a time.
    /// </summary>
    public class DescargaXmlSatClase
    {
        /// <summary>
        /// URL recorded at the end of each handled document. A query page starts the day loop only
        /// when its URL differs from this one, so a second load of the same query page does not
        /// start the queries again.
        /// </summary>
        private string _currentUrl;
        /// <summary>
        /// Set true in the constructor. For received documents that are cancelled, it makes
        /// ProcessResult write the record a second time.
        /// </summary>
        private bool _supplierStructure;
        private WebBrowser _wbSat;
        /// <summary>
        /// First and last day of the inclusive range walked by the day loops; their time part is
        /// kept by the loop variable.
        /// </summary>
        private DateTime gFechaIni;
        private DateTime gFechaFin;
        /// <summary>
        /// Per-query threshold. ProcessResult stops reading a table once the count reaches it, and
        /// the day loops run the same day again while a pass counted at least this many rows.
        /// </summary>
        private int MaximoDeDescargasSAT = 495;
        /// <summary>
        /// Longest wait, in minutes, for the portal's page to reach the state a step waits for.
        /// </summary>
        private int MinutosDeEsperaSAT = 5;

        /// <summary>
        /// The TextBox receives every Message call, so it must stay alive for the whole run.
        /// </summary>
        public DescargaXmlSatClase(TextBox txtLog)
        {
            _supplierStructure = true;
            gtxtLog = txtLog;
        }
        /// <summary>
        /// Must be called while wbSat already shows the login page whose captcha the user has read,
        /// because Authenticate fills that page at once. It returns "OK" whenever Authenticate
        /// returns, including after a rejected login that only reports itself in the log; other
        /// failures come out as exceptions.
        /// </summary>
        public string Controller_DescargaXmlSat(WebBrowser wbSat, string Usuario, string Password, DateTime FechaIni, DateTime FechaFin, string TipoER, string Estatus, string RutaDescargaXML, string Emisor, string captcha, bool Conexion)
        {
            gUsuario = Usuario;
            gPassword = Password;
            gFechaIni = FechaIni;
            gFechaFin = FechaFin;
            gTipoER = TipoER;
            gEstatus = Estatus;
            gRutaDescargaXML = RutaDescargaXML;
            gEmisor = Emisor;
            gCaptcha = captcha;
            _wbSat = wbSat;
            gConexion = Conexion;
            // Subscribed before the form is sent, so the page that loads after login already
            // reaches the handler.
            _wbSat.DocumentCompleted += wbSAT_DocumentCompleted;
            Authenticate();
            return "OK";
        }

        /// <summary>
        /// Fills the user, password and captcha fields by name and id, then blocks until
        /// FinishSession sets SeProcesoWB_SAT. A missing input makes the [0] index throw, and that
        /// error is rethrown through the catch below.
        /// </summary>
        private void Authenticate()
        {
            try
            {

                Message(string.Format("Iniciando sesion del usuario {0}.", gUsuario.Trim().ToUpper()));
                _wbSat.Document.GetElementsByTagName("input").GetElementsByName("Ecom_User_ID")[0].SetAttribute("value", gUsuario);
                _wbSat.Document.GetElementsByTagName("input").GetElementsByName("Ecom_Password")[0].SetAttribute("value", gPassword);
                _wbSat.Document.GetElementById("UserCaptcha").SetAttribute("value", gCaptcha);

                _wbSat.Document.GetElementById("submit").Focus();
                // SendKeys types into whatever window has focus, so the submit control is focused
                // just before each Enter; the Enter key is sent twice.
                SendKeys.Send("{ENTER}");
                _wbSat.Document.GetElementById("submit").Focus();
                SendKeys.Send("{ENTER}");

                // Cleared before waiting because FinishSession sets it from inside the
                // DocumentCompleted handler, and that handler only runs during the DoEvents calls
                // below.
                SeProcesoWB_SAT = false;
                Intentos = 0;
                while (true)
                {

                    // Without DoEvents the browser's events would never be raised on this thread,
                    // the handler would never run and the loop would never end.
                    Application.DoEvents();
                    if (!_wbSat.IsBusy)
                    {
                        if (SeProcesoWB_SAT)
                        {
                             break;

                        }
                        else
                        {

                            // Counts only passes where the browser is idle and the work is
                            // unfinished; passes while it is busy are not counted. DownloadFile
                            // and DownloadFileCancelado also zero Intentos, and they run inside
                            // this wait, so each download restarts the count.
                            if (Intentos > 100000)
                            {
                                throw new System.Exception("Algo no salio bien, revise que la información sea correcta.");

                            }
                            else
                                Intentos++;

                        }

                    }
                }               
            }
            catch (Exception ex)
            {

                // A disposed-object error, as happens when the browser is closed during the run,
                // becomes the message "Salida"; any other error is rethrown with its message only.
                if (ex.Message.Contains("No se puede obtener acceso al objeto desechado"))
                    throw new System.Exception("Salida");
                else
                    throw new System.Exception(ex.Message);

            }

        }

        /// <summary>
        /// Shared retry counter: Authenticate increments it, and the two download methods reset it
        /// to zero.
        /// </summary>
        int Intentos = 0;
        /// <summary>
        /// Runs for each completed document and chooses what to do by comparing the browser URL
        /// with fixed portal addresses. A query page runs the whole day loop inside this call,
        /// which keeps pumping messages through the waits it calls.
        /// </summary>
        private void wbSAT_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
           // Local copies of the range and type; the handler reads only these copies.
           var TmpFechaIni = gFechaIni;
           var TmpFechaFin = gFechaFin;
           var TmpTipoER = gTipoER.Trim();

            

            // Without a document nothing happens and _currentUrl keeps its old value.
            if (_wbSat.Document != null)
            {
                // Valida si se autentico en el SAT al hacer el login
                if (_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/portal?locale=en_US") ||
                    _wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/portal?locale=es_MX") ||
                    _wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/portal?locale=es_ES") ||
                    _wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/app?sid=0"))
                {
                    // Any of these four addresses counts as a successful login.
                    Message(string.Format("Usuario {0} Autentificado correctamente.", gUsuario));

                    // "Recibidos" opens the received query and "Emitidos" the issued one. Any
                    // other value stays on the portal, and Authenticate keeps waiting until its
                    // counter passes 100000 and throws.
                    if (TmpTipoER == "Recibidos")
                    {

                        _wbSat.Navigate("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaReceptor.aspx");

                    }
                    if (TmpTipoER == "Emitidos")
                    {

                        _wbSat.Navigate("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaEmisor.aspx");
                    }

                }

                // This URL is the login page shown after rejected credentials. The captcha typed
                // for the first page no longer holds, so the session ends here and the user logs
                // in again with a new one.
                if (_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/app/login?sid=1&sid=1"))
                {

                    Message("Clave CIEC incorrecta, favor de verificar RFC y Clave.");

                    // FinishSession sets SeProcesoWB_SAT, so Authenticate returns normally after a
                    // rejected password as well.
                    FinishSession();
                }

                if (_wbSat.Url == new Uri("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaReceptor.aspx") &&
                    _wbSat.Url != new Uri(_currentUrl))
                {

                    // Walks whole days from start to end inclusive, keeping the start's time of
                    // day. For example, a start of 1 March 10:00 and an end of 3 March 09:00 gives
                    // 1 and 2 March only, because 3 March 10:00 is later than the end.
                    for (DateTime posibleFechaEmision = TmpFechaIni; posibleFechaEmision <= TmpFechaFin; posibleFechaEmision = posibleFechaEmision.AddDays(1))
                    {

                        Message(string.Format("Procesando documentos recibidos de la fecha  " + posibleFechaEmision.ToString("dd/MM/yyyy")));
                        // el do While es porque el SAT solo descarga un maximo de 500 documentos por consulta
                        int VecesQueSeHaLLamadoAEsteMetodo = 0;
                        int TotalArchivosDescargados = 0;
                        // Only used once a second pass has run, and by then ProcessResult has
                        // replaced it with the emission time of the last row read.
                        DateTime UltimaFechaEmision = System.DateTime.Now;
                        do
                        {
                            // Zeroed before each pass because ProcessResult adds to it through the
                            // ref. With 500 rows, the table read stops at 495, so the loop repeats
                            // the day starting from the last emission time read.
                            TotalArchivosDescargados = 0;
                            VecesQueSeHaLLamadoAEsteMetodo++;
                            GetReceivedDocuments(posibleFechaEmision.Year, posibleFechaEmision.Month, posibleFechaEmision.Day,ref TotalArchivosDescargados, ref UltimaFechaEmision, VecesQueSeHaLLamadoAEsteMetodo);

                        } while (TotalArchivosDescargados >= MaximoDeDescargasSAT);

                    }

                    // Logging out sets the flag that ends Authenticate's wait, so nothing more is
                    // processed after this.
                    FinishSession();
                }

                if (_wbSat.Url == new Uri("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaEmisor.aspx") &&
                    _wbSat.Url != new Uri(_currentUrl))
                {
                    for (DateTime posibleFechaEmision = TmpFechaIni; posibleFechaEmision <= TmpFechaFin; posibleFechaEmision = posibleFechaEmision.AddDays(1))
                    {

                        // Same per-day loop as the received branch, but against the issued query
                        // and GetSendedDocuments.
                        Message(string.Format("Procesando documentos enviados de la fecha  ." + posibleFechaEmision.ToString("dd/MM/yyyy")));
                        // el do While es porque el SAT solo descarga un maximo de 500 documentos por consulta
                        int VecesQueSeHaLLamadoAEsteMetodo = 0;
                        int TotalArchivosDescargados = 0;
                        DateTime UltimaFechaEmision = System.DateTime.Now;
                        do
                        {
                            TotalArchivosDescargados = 0;
                            VecesQueSeHaLLamadoAEsteMetodo++;
                            GetSendedDocuments(posibleFechaEmision.Year, posibleFechaEmision.Month, posibleFechaEmision.Day, ref TotalArchivosDescargados, ref UltimaFechaEmision, VecesQueSeHaLLamadoAEsteMetodo);
                        } while (TotalArchivosDescargados >= MaximoDeDescargasSAT);
                    }

                    // Ends the session once all days of the issued query are done.
                    FinishSession();
                }

                // Waits while the browser is busy, giving up after 40000 busy passes, before
                // recording the URL.
                var col = 0;
                while (true)
                {
                    Application.DoEvents();
                    if (!_wbSat.IsBusy)
                        break;
                    col++;
                    if (col > 40000)
                        break;
                }
                // The next completed document with this same URL skips the query branches above.
                _currentUrl = _wbSat.Url.ToString();
            }
        }


        /// <summary>
        /// Fills the received-documents form for one day and reads its results. An exception is
        /// logged and shown in a MessageBox but not rethrown, so the caller sees the count reached
        /// so far (0 if it failed before the table) and moves on to the next day.
        /// </summary>
        private void GetReceivedDocuments(int year, int month, int day, ref int TotalArchivosDescargados, ref DateTime UltimaFechaEmision, int VecesQueSeHaLLamadoAEsteMetodo)
        {
            try
            {
                if (_wbSat.Document != null)
                {
                    var rdoFechas = _wbSat.Document.GetElementById("ctl00_MainContent_RdoFechas");
                    // Selecting the date-search option enables the date controls; the loop below
                    // waits until the year list is no longer disabled.
                    if (rdoFechas != null) rdoFechas.InvokeMember("click");
                    // Each wait has its own limit of MinutosDeEsperaSAT minutes; running past it
                    // throws, and the catch below reports the timeout.
                    DateTime limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                    while (true)
                    {
                        Application.DoEvents();
                        if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                        var element = _wbSat.Document.GetElementById("DdlAnio");
                        if (element != null && element.GetAttribute("disabled") != "disabled") break;
                    }
                    var ddlYear = _wbSat.Document.GetElementById("DdlAnio");
                    // Year is written in invariant digits, the month without padding and the day
                    // with two digits; for 3 March 2021 the values are "2021", "3" and "03".
                    if (ddlYear != null) ddlYear.SetAttribute("value", year.ToString(CultureInfo.InvariantCulture));
                    var ddlMonth = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlMes");
                    if (ddlMonth != null) ddlMonth.SetAttribute("value", month.ToString("0"));
                    var ddlDay = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlDia");
                    if (ddlDay != null) ddlDay.SetAttribute("value", day.ToString("00"));

                    //Actualizamos la Hora,Minutos y Segunso para que no baje en bucle infinito
                    if (VecesQueSeHaLLamadoAEsteMetodo > 1)
                    {
                        var DdlHora = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlHora");
                        if (DdlHora != null) DdlHora.SetAttribute("value", UltimaFechaEmision.Hour.ToString());
                        var DdlMinuto = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlMinuto");
                        if (DdlMinuto != null) DdlMinuto.SetAttribute("value", UltimaFechaEmision.Minute.ToString());
                        var DdlSegundo = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlSegundo");
                        if (DdlSegundo != null) DdlSegundo.SetAttribute("value", UltimaFechaEmision.Second.ToString());
                    }

                    //Seccion que Selecciona el tipo de documento a buscar Vigentes y Cancelados o todos los que tenga en SAT
                    if (gEstatus.Trim() != "Todos")
                    {
                        var ddlStatus = _wbSat.Document.GetElementById("ctl00_MainContent_DdlEstadoComprobante");
                        if (ddlStatus != null)
                        {
                            if (gEstatus.Trim() == "Cancelados") ddlStatus.SetAttribute("value", "0");
                            if (gEstatus.Trim() == "Vigentes") ddlStatus.SetAttribute("value", "1");
                        }
                    }

                    var searchButton = _wbSat.Document.GetElementById("ctl00_MainContent_BtnBusqueda");
                    if (searchButton != null) searchButton.InvokeMember("click");
                    var asd = 0;
                    // A fresh deadline is taken so the wait for the search is not shortened by the
                    // time spent filling the form.
                    limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                    while (true)
                    {
                        Application.DoEvents();
                        if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                        var updateProgress = _wbSat.Document.GetElementById("ctl00_MainContent_UpdateProgress1");
                        // While the progress panel is missing, the loop keeps going until the
                        // deadline.
                        if (updateProgress == null) continue;
                        // Leaving the loop needs both a hidden progress panel and more than 100000
                        // iterations. The minimum spin gives the panel time to appear before its
                        // hidden state is trusted. The style text is compared without case or
                        // spaces, however the browser writes it.
                        if ((updateProgress.Style ?? "").Replace(" ", "").ToLower().Contains("display:none") && asd > 100000)
                            break;
                        asd++;
                    }
                    // Reached only when the progress panel has been seen hidden after the minimum
                    // spin.
                    ProcessResult(ref TotalArchivosDescargados, ref UltimaFechaEmision, "Recibidos");
                }
            }
            catch (Exception innerException)
            {
                Message("ERROR EN EL METODO GetRecivedDocuments: " + innerException.Message);
                MessageBox.Show(innerException.Message);
            }

        }


        /// <summary>
        ///     Get all documents sended.
        /// </summary>
        private void GetSendedDocuments(int year, int month, int day, ref int TotalArchivosDescargados, ref DateTime UltimaFechaEmision, int VecesQueSeHaLLamadoAEsteMetodo)
        {
            // Issued documents use a calendar widget instead of dropdowns. The date goes into its
            // text box, the button opens the picker, the highlighted day is clicked and then the
            // search runs. Errors are handled as in GetReceivedDocuments: logged, shown, not
            // rethrown.
            try
            {
                if (_wbSat.Document != null)
                {
                    // Executes a click over the search by dates option
                    var rdoFechas = _wbSat.Document.GetElementById("ctl00_MainContent_RdoFechas");
                    if (rdoFechas != null) rdoFechas.InvokeMember("click");

                    // waits until the document is loaded correctly
                    DateTime limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                    while (true)
                    {
                        Application.DoEvents();
                        if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                        // The receptor RFC box becomes enabled once the date option is active;
                        // that is the signal that the form is ready.
                        var element = _wbSat.Document.GetElementById("ctl00_MainContent_TxtRfcReceptor");
                        if (element != null && element.GetAttribute("disabled") != "disabled")
                            break;
                    }

                    // Loads the year, month and day
                    var posibleFechaEmision = new DateTime(year, month, day);
                    var txtFecha = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_Calendario_text");
                    if (txtFecha != null) txtFecha.SetAttribute("value", posibleFechaEmision.ToString("dd/MM/yyyy"));
                    var btnFecha = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_BtnFecha2");
                    if (btnFecha != null) btnFecha.InvokeMember("click");
                    limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                    while (true)
                    {
                        Application.DoEvents();
                        if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                        var element = _wbSat.Document.GetElementById("datepicker");
                        // Waits for the picker opened by the button to become visible; the style
                        // is compared without spaces or case.
                        if (element != null && (element.Style ?? "").Replace(" ", "").ToLower().Contains("visibility:visible"))
                            break;
                    }

                    //Actualizamos la Hora,Minutos y Segunso para que no baje en bucle infinito
                    if (VecesQueSeHaLLamadoAEsteMetodo > 1)
                    {
                        var DdlHora = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_DdlHora");
                        if (DdlHora != null) DdlHora.SetAttribute("value", UltimaFechaEmision.Hour.ToString());
                        var DdlMinuto = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_DdlMinuto");
                        if (DdlMinuto != null) DdlMinuto.SetAttribute("value", UltimaFechaEmision.Minute.ToString());
                        var DdlSegundo = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_DdlSegundo");
                        if (DdlSegundo != null) DdlSegundo.SetAttribute("value", UltimaFechaEmision.Second.ToString());
                    }

                    //Seccion que Selecciona el tipo de documento a buscar Vigentes y Cancelados o todos los que tenga en SAT
                    if (gEstatus.Trim() != "Todos")
                    {
                        var ddlStatus = _wbSat.Document.GetElementById("ctl00_MainContent_DdlEstadoComprobante");
                        if (ddlStatus != null)
                        {
                            if (gEstatus.Trim() == "Cancelados") ddlStatus.SetAttribute("value", "0");
                            if (gEstatus.Trim() == "Vigentes") ddlStatus.SetAttribute("value", "1");
                        }
                    }

                    // Clicking the first highlighted day cell commits the typed date in the
                    // picker. ElementsByClass compares the whole class attribute, so a cell with
                    // extra classes is not found and no click happens.
                    var td = ElementsByClass(_wbSat.Document, "dpDayHighlightTD");
                    if (td.Any()) td.First().InvokeMember("click");
                    limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                    while (true)
                    {
                        Application.DoEvents();
                        if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                        var element = _wbSat.Document.GetElementById("datepicker");
                        // Unlike the wait that opens the picker, a missing picker here also keeps
                        // waiting; the loop ends only once it exists and is no longer visible.
                        if (element == null || (element.Style ?? "").Replace(" ", "").ToLower().Contains("visibility:visible"))
                            continue;
                        break;
                    }
                    var searchButton = _wbSat.Document.GetElementById("ctl00_MainContent_BtnBusqueda");
                    if (searchButton != null) searchButton.InvokeMember("click");

                    var col = 0;
                    limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                    while (true)
                    {
                        Application.DoEvents();
                        if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                        var updateProgress = _wbSat.Document.GetElementById("ctl00_MainContent_UpdateProgress1");
                        if (updateProgress == null) continue;
                        // Same exit rule as in GetReceivedDocuments: the panel must be hidden and
                        // more than 100000 passes must have run.
                        if ((updateProgress.Style ?? "").Replace(" ", "").ToLower().Contains("display:none") && col > 100000)
                            break;
                        col++;
                    }

                    


                    ProcessResult(ref TotalArchivosDescargados, ref UltimaFechaEmision, "Emitidos");
                }
            }
            catch (Exception innerException)
            {
                Message("ERROR EN EL METODO GetSendedDocuments: " + innerException.Message);
                MessageBox.Show(innerException.Message);
            }
        }




        /// <summary>
        ///     Process the result of all documents returned by the  SAT.
        /// </summary>
        private void ProcessResult(ref int TotArchivosDescargados, ref DateTime UltimaFechaEmision, string TipoER)
        {
            // p is true unless the type is "Emitidos"; it selects the "Received" or "Sended"
            // folder and the "Recibido" or "Emitido" label for each row.
            var p = true;
            if (TipoER == "Emitidos")
            {
                p = false;
            }
            // Expresion regular
            Regex reg = new Regex("'.*?'");

            try
            {
                if (_wbSat.Document != null)
                {
                    var element = _wbSat.Document.GetElementById("ctl00_MainContent_tblResult");
                    // Without the result table, element is null and this throws; the catch logs it
                    // and rethrows, and the calling Get method then shows the message.
                    var tableBody = element.GetElementsByTagName("tbody")[0];
                    var rows = tableBody.Children;


                    foreach (HtmlElement row in rows)
                    {
                        // A row with no download button is tried as a cancelled row; a row with
                        // exactly one button is downloaded. Rows with more than one button are
                        // only checked against the cap.
                        var cells = row.GetElementsByTagName("span").GetElementsByName("BtnDescarga");


                        if (cells.Count == 0) // si es cancelado
                        {

                            var Spans = from span in row.GetElementsByTagName("span").Cast<HtmlElement>()
                                        where span.InnerText != ""
                                        select span;

                            // Every non-empty span text is followed by "|", so the split always
                            // ends with an empty element. For example, spans "A", "B", "C" give
                            // "A|B|C|", which splits into four parts.
                            string Datos = Spans.Aggregate("", (current, span) => current + (span.InnerText + "|"));

                            try
                            {
                                // Needs at least eleven non-empty spans. A shorter row, header
                                // rows included, throws an index error that the empty catch below
                                // swallows, so that row is skipped.
                                if (Datos.Split('|')[10] == "Cancelado")
                                {
                                    var Tipo = Datos.Split('|')[11];
                                    var nombreEmisorReceptor = Datos.Split('|')[5];
                                    DateTime FechaEmision;
                                    // Field 5 is parsed as the date. If parsing fails the value is
                                    // 0001-01-01, and the folder becomes year 0001, month 01, day
                                    // 01.
                                    DateTime.TryParse(Datos.Split('|')[5], out FechaEmision);

                                    // Folder layout is root, user, Received or Sended, then year,
                                    // month and day, each padded.
                                    string FolderPath = Path.Combine(gRutaDescargaXML.Trim(), gUsuario.ToString().Trim(), p == true ? "Received" : "Sended", FechaEmision.Year.ToString("0000"), FechaEmision.Month.ToString("00"), FechaEmision.Day.ToString("00"));

                                    if (Directory.Exists(FolderPath) == false) // Si el directorio no existe
                                    {
                                        Directory.CreateDirectory(FolderPath); // lo crea.
                                    }
                                    // File name is field 1, field 3 and field 0 joined by
                                    // underscores, plus "_CANCELADO.txt".
                                    string newFileName = Path.Combine(FolderPath, string.Format("{0}_{1}_{2}.txt", (Datos.Split('|')[1]), (Datos.Split('|')[3]), Datos.Split('|')[0] + "_CANCELADO"));
                                    DownloadFileCancelado(Datos.Split('|'), newFileName, FolderPath, p == true ? "Recibido" : "Emitido");
                                    // Cancelled rows count toward the cap and move the emission
                                    // time used by the next pass.
                                    TotArchivosDescargados += 1;
                                    UltimaFechaEmision = FechaEmision;
                                    if (_supplierStructure == true && p == true)
                                    {
                                        // This second folder for received rows adds field 1
                                        // between the direction and the year.
                                        FolderPath = Path.Combine(gRutaDescargaXML, gUsuario.ToString().Trim(), p == true ? "Received" : "Sended", Datos.Split('|')[1], FechaEmision.Year.ToString("0000"), FechaEmision.Month.ToString("00"), FechaEmision.Day.ToString("00"));

                                        if (Directory.Exists(FolderPath) == false) // Si el directorio no existe
                                        {
                                            Directory.CreateDirectory(FolderPath); // lo crea.
                                        }
                                        newFileName = Path.Combine(FolderPath, string.Format("{0}_{1}_{2}.txt", (Datos.Split('|')[1]), (Datos.Split('|')[3]), Datos.Split('|')[0] + "_CANCELADO"));
                                        DownloadFileCancelado(Datos.Split('|'), newFileName, FolderPath, p == true ? "Recibido" : "Emitido");

                                    }
                                }
                            }
                            catch
                            {
                            }



                        }




                        // SI EXISTE EL LINK DE LA DESCARGA QUIERE DECIR QUE NO ES CANCELADO
                        if (cells.Count == 1)
                        {

                            // Builds the download address from the quoted path in the button
                            // markup.
                            var ee = string.Format("https://portalcfdi.facturaelectronica.sat.gob.mx/{0}", reg.Match(cells[0].OuterHtml).Value.Replace("'", ""));


                            var Spans = from span in row.GetElementsByTagName("span").Cast<HtmlElement>()
                                        where span.InnerText != ""
                                        select span;

                            string Datos = Spans.Aggregate("", (current, span) => current + (span.InnerText + "|"));
                            string[] Dat = Datos.Split('|');

                            // The field count, including the trailing empty element, tells which
                            // columns the table has. IndiceDeCorrecion shifts every index so the
                            // same column is read for each layout; 100 marks an unknown count.
                            int IndiceDeCorrecion = 100;
                            if (Dat.Length == 20) IndiceDeCorrecion = 0; //Sii tiene ESTATUS DE CANCELACION y PROVEEDOR
                            if (Dat.Length == 19) IndiceDeCorrecion = 1; //Sii tiene ESTATUS DE CANCELACION
                            if (Dat.Length == 18) IndiceDeCorrecion = 2; //Sii NO tiene ESTATUS DE CANCELACION
                            if (Dat.Length == 17) IndiceDeCorrecion = 2; //Sii NO tiene ESTATUS DE CANCELACION
                            if (IndiceDeCorrecion == 100)
                            {
                                Message("ERROR No se puede descargar Longitud del arreglo es de : " + Dat.Length.ToString());
                                Message("ERROR No se puede descargar Longitud del arreglo es de : " + Dat.Length.ToString());
                                // An unknown width skips this row; the rest of the table is
                                // still read.
                                continue;
                            }

                            // With 19 elements the shift is 1, so the UUID is Dat[4], the issuer
                            // RFC Dat[5], the emission date Dat[9] and the status Dat[15].
                            var UUID = Dat[5 - IndiceDeCorrecion].Trim();
                            var RFCEmisor = Dat[6 - IndiceDeCorrecion].Trim();
                            var NombreE = Dat[7 - IndiceDeCorrecion].Trim();
                            var RFC_R = Dat[8 - IndiceDeCorrecion].Trim();
                            var NombreR = Dat[9 - IndiceDeCorrecion].Trim();
                            var FechaEmision = Dat[10 - IndiceDeCorrecion].Trim();
                            var FechaCertificacion = Dat[11 - IndiceDeCorrecion].Trim();
                            var Total = Dat[12 - IndiceDeCorrecion].Trim();     // TOTAL a partir  de la version 4.1
                            var TipoDoc = Dat[13 - IndiceDeCorrecion].Trim();   // TPO DOCUMENTO a partir  de la version 4.1
                            var Status = Dat[16 - IndiceDeCorrecion].Trim();
                            var ProveedorCertificacion = Dat[18 - IndiceDeCorrecion].Trim();
                            // With 17 elements the status is taken from Dat[13] instead, and
                            // Dat[16] is the trailing empty element, so ProveedorCertificacion is
                            // always empty for that layout.
                            if (Dat.Length == 17) Status = Dat[13].Trim();  // TPO DOCUMENTO a partir  de la version 4.1

                            DateTime dtFechaEmision;
                            // An unparseable emission date leaves 0001-01-01 00:00:00, and that
                            // value is what feeds the next pass's time filter.
                            DateTime.TryParse(FechaEmision, out dtFechaEmision);
                            string RutaXML = gRutaDescargaXML.Trim();
                            string dgg = "";
                            string newFileName = "";

                            if (Status != "Cancelado")
                            {

                                // The XML is named after the UUID and placed directly in the root
                                // folder, with no user or date subfolders.
                                newFileName = Path.Combine(RutaXML, string.Format("{0}.xml", UUID));

                                // Rows not marked cancelled are downloaded as XML named after the
                                // UUID, straight into the root folder, and read back (InsertXMlBD).
                                dgg = DownloadFile(ee, newFileName, RutaXML, Dat, p == true ? "Recibido" : "Emitido");
                                // DownloadFile returns text starting with "ERROR" on failure; only
                                // a real download is read back.
                                if (dgg.StartsWith("ERROR") == false)
                                    InsertXMlBD(newFileName, p == true ? "Recibido" : "Emitido");





                            }
                            else
                            {

                                //Solo la verison 4 no me trae la fecha DOC RELACIONADO

                                string fechDocRelacionado = "";
                                try
                                {
                                    fechDocRelacionado = ProveedorCertificacion;
                                    // An empty provider column falls back to the emission date.
                                    if (fechDocRelacionado.Length == 0)
                                        fechDocRelacionado = FechaEmision;
                                }
                                catch
                                {
                                    fechDocRelacionado = FechaEmision;
                                }
                                var fechCancelacion = FechaEmision;

                                DateTime.TryParse(FechaEmision, out dtFechaEmision);



                                RutaXML = gRutaDescargaXML.Trim();
                                if (System.IO.Directory.Exists(RutaXML) == false) // Si el directorio no existe
                                {
                                    System.IO.Directory.CreateDirectory(RutaXML); // lo crea.
                                }

                                newFileName = Path.Combine(RutaXML, string.Format("{0}_{1}_{2}.txt", RFCEmisor, RFC_R, UUID + "_CANCELADO"));


                                // Skipping 2 - IndiceDeCorrecion elements realigns the row to
                                // DownloadFileCancelado's layout. The UUID at 5 - k lands on index
                                // 3, the status at 16 - k on 14, and the column at 18 - k on 16,
                                // for every shift k.
                                DownloadFileCancelado(Dat.Skip(2 - IndiceDeCorrecion).ToArray(), newFileName, RutaXML, p == true ? "Recibido" : "Emitido");




                                // For received rows the record is written again with the same
                                // arguments. DownloadFileCancelado deletes its output before
                                // rewriting it, so one file results.
                                if (_supplierStructure == true && p == true)
                                {
                                    RutaXML = gRutaDescargaXML.Trim();
                                    if (System.IO.Directory.Exists(RutaXML) == false) // Si el directorio no existe
                                    {
                                        System.IO.Directory.CreateDirectory(RutaXML); // lo crea.
                                    }
                                    newFileName = Path.Combine(RutaXML, string.Format("{0}_{1}_{2}.txt", RFCEmisor, RFC_R, UUID + "_CANCELADO"));
                                    DownloadFileCancelado(Dat.Skip(2 - IndiceDeCorrecion).ToArray(), newFileName, RutaXML, p == true ? "Recibido" : "Emitido");
                                }

                                UltimaFechaEmision = dtFechaEmision;




                            }



                            // Every downloaded or cancelled row counts toward the cap, whether the
                            // download succeeded or not.
                            TotArchivosDescargados += 1;
                            UltimaFechaEmision = dtFechaEmision;

                        }

                        // Stops reading at the cap; the day loop in the handler decides whether to
                        // query the same day again.
                        if (TotArchivosDescargados >= MaximoDeDescargasSAT)
                            break;


                    }



                }
                else
                {
                    // Without a document the count and last emission time stay as they were.
                    return;
                }
            }
            catch (Exception ex)
            {
                Message("ERROR AL ESTAR PROCESANDO LA TABLA DE LOS URL DE  DESCARGAS: " + ex.Message);
                // Rethrown with its message only; the calling Get method catches it, so the
                // remaining rows of this table are not read.
                throw new System.Exception(ex.Message);
            }
        }

        /// <summary>
        ///     Downloads the document from the SAT using the session cookies of the browser.
        /// </summary>
        /// <param name="address">Url of document.</param>
        /// <param name="fileName">Name of file.</param>
        /// <param name="RutaXML">Ruta.</param>
        /// <param name="Datos">Datos.</param>
        private string  DownloadFile(string address, string fileName, string RutaXML, string[] Datos, string Sentido)
        {
            // Resets Intentos, which also restarts the count in Authenticate's wait while
            // downloads are in progress.
            Intentos = 0;
            try
            {
               // The download has no session of its own: the text returned for the browser's
               // current URL is sent as the Cookie header. WebClient.DownloadFile replaces any
               // file already at fileName.
               var cc = CookieReader.GetCookie(_wbSat.Url.ToString());
                using(WebClient wc = new WebClient())
                {
                    wc.Headers.Add(System.Net.HttpRequestHeader.Cookie, cc);
                    wc.DownloadFile(address, fileName);               
                }
               
                // These reads need at least 15 elements; the rows passed from ProcessResult have
                // between 17 and 20.
                var UUID = Datos[3].Trim();
                var RFCEmisor = Datos[4].Trim();
                var NombreE = Datos[5].Trim();
                var RFC_R = Datos[6].Trim();
                var NombreR = Datos[7].Trim();
                var FechaEmision = Datos[8].Trim();
                var FechaCertificacion = Datos[9].Trim();
                var PAC = Datos[10].Trim();
                var TipoDoc = Datos[12].Trim();
                var Status = Datos[14].Trim();

                Message(string.Format("Creando el archivo {0}.\n", fileName));
                // Success returns the file path; failure returns "ERROR " plus the message, which
                // ProcessResult checks by prefix.
                return fileName;
            }
            catch (Exception ex)
            {
                Message("ERROR AL TRATAR DE DESCARGAR EL XML: " + ex.Message);
                return "ERROR " + ex.Message;
            }
        }

        /// <summary>
        /// Writes a twelve-line text record of a cancelled invoice into a "Cancelados" folder under
        /// the application's base directory. It returns early only when fileName already exists.
        /// Any error is logged and rethrown, so how a failure is treated depends on which
        /// ProcessResult path called it.
        /// </summary>
        private void DownloadFileCancelado(string[] Datos, string fileName, string RutaXML, string Sentido)
        {
            Intentos = 0;
            try
            {

                if (File.Exists(fileName))
                {
                    Message(string.Format("El archivo {0} ya existe.\n", fileName));
                    return;
                }
                else
                {

                    var UUID = Datos[3].Trim();
                    var RFCEmisor = Datos[4].Trim();
                    var RFC_R = Datos[6].Trim();

                    string fechCancelacion = "";
                    // The cancellation date is field 16 when it has text; otherwise the emission
                    // date in field 8 is used.
                    if (Datos[16].Trim().Length == 0)
                        fechCancelacion = Datos[8].Trim();
                    else
                        fechCancelacion = Datos[16].Trim();//Version 4.0 del SAT

                    var Total = Datos[11].Trim();
                    // Only the first letter of the type, in upper case, is used as the file
                    // prefix. An empty type makes Substring throw, and that error is rethrown like
                    // any other.
                    var TipoDoc = Datos[12].Trim().Substring(0, 1).ToUpper();

                    Total = Total.Replace("$", ""); // quita signo de pesos
                    Total = Total.Replace(",", ""); // quita comas

                    // The folder passed in is replaced, so the record always goes under the
                    // application's base directory.
                    RutaXML = AppDomain.CurrentDomain.BaseDirectory + "Cancelados\\";

                    if (System.IO.Directory.Exists(RutaXML) == false) // Si el directorio no existe
                        System.IO.Directory.CreateDirectory(RutaXML); // lo crea.


                    // Record name is the type initial, issuer RFC, receptor RFC and UUID joined by
                    // underscores.
                    string newFileName2 = RutaXML + "\\" + TipoDoc + "_" + RFCEmisor + "_" + RFC_R + "_" + UUID + ".txt";
                    // Deleted first because EscribeArchSal appends, and a rewrite would otherwise
                    // add the twelve lines a second time.
                    if (System.IO.File.Exists(newFileName2))  // borra el archivo si existe
                        System.IO.File.Delete(newFileName2);

                    EscribeArchSal(newFileName2, "UUID....................." + Datos[3].Trim());
                    EscribeArchSal(newFileName2, "RFC del Emisor..........." + Datos[4].Trim());
                    EscribeArchSal(newFileName2, "Nombre del Emisor........" + Datos[5].Trim());
                    EscribeArchSal(newFileName2, "RFC del Receptor........." + Datos[6].Trim());
                    EscribeArchSal(newFileName2, "Nombre del Receptor......" + Datos[7].Trim());
                    EscribeArchSal(newFileName2, "Fecha de Emision ........" + Datos[8].Trim());
                    EscribeArchSal(newFileName2, "Fecha de Timbrado........" + Datos[9].Trim());
                    EscribeArchSal(newFileName2, "Fecha de Cancelación....." + fechCancelacion);
                    EscribeArchSal(newFileName2, "PAC......................" + Datos[10].Trim());
                    EscribeArchSal(newFileName2, "Total del CFDI..........." + Datos[11].Trim());
                    EscribeArchSal(newFileName2, "Tipo de CFDI............." + Datos[12].Trim());
                    EscribeArchSal(newFileName2,"Estatus del CFDI........." + Datos[14].Trim());
    
                    Message(string.Format("Creando el archivo {0}.\n", fileName));
                }
            }
            catch (Exception ex)
            {
                Message("ERROR AL TRATAR DE DESCARGAR EL XML CANCELADO: " + ex.Message);


                throw new System.Exception(ex.Message);

            }
        }



        /// <summary>
        /// Parses a downloaded CFDI through Controller.LeeXML into fixed-size arrays, copies the
        /// general fields, adds up the taxes and classifies the document as Nomina or Pago. The
        /// values it derives stay in local variables of this method.
        /// </summary>
        private void InsertXMlBD(string NewFileName, string Sentido)
        {

            CFDI_InfoGral infoGeneral = new CFDI_InfoGral(); // Informacion general de los archivos a convertir
            // LeeXML receives these arrays by ref, so their sizes cap how many concepts, taxes,
            // payments and payroll items are read from one file.
            CFDI_Conceptos[] ArrConceptos = new CFDI_Conceptos[40]; // 40 es el Maximo de Conceptos que se leen del XML 
            CFDI_Impuestos_Retenciones[] ArrRetenciones = new CFDI_Impuestos_Retenciones[3]; // Es el maximo de Impuestos Retenciones a leer ISR-IVA-IEPS                            
            CFDI_Impuestos_Traslados[] ArrTraslados = new CFDI_Impuestos_Traslados[4]; // Es el maximo de Impuestos Trats a leer IVA 0%-IVA16%-Exento-IEPS                              
            CFDI_Pagos infoPago = new CFDI_Pagos();
            CFDI_Pago[] ArrPagos = new CFDI_Pago[20];
            CFDI_PagoDocumentoRelacionado[] ArrPago_DoctoRelacionado = new CFDI_PagoDocumentoRelacionado[200];

            // NOMINA
            CFDI_Nomina infoNomina = new CFDI_Nomina();

            CFDI_Nomina_Percepcion[] ArrPercepciones = new CFDI_Nomina_Percepcion[30];
            CFDI_Nomina_Deduccion[] ArrDeducciones = new CFDI_Nomina_Deduccion[30];
            CFDI_Nomina_OtrosPagos[] ArrOtrosPagos = new CFDI_Nomina_OtrosPagos[5];
            CFDI_Nomina_Incapacidades[] ArrIncapacidades = new CFDI_Nomina_Incapacidades[10];



            Controller controller = new Controller();  // esta clase es la que contiene el metodo para LEER EL XML Y LLENAR LAS ESTRUCTURAS ANTERIORES

            try
            {

                // INformacion general del XML
                string version = "";
                string serie = "";
                string folio = "0";
                string fecha = "";
                string sello = "";
                string formaPago = "";
                string noDeCertificado = "";
                string certificado = "";
                string condicionesPago = "";
                string subtotal = "0";
                string moneda = "";
                string total = "0";
                string tipoDeComprobante = "";
                string metodoPago = "";
                string lugarDeExpedicion = "";
                string tipocambio = "1";
                string emisor_RegimenFiscal = "";
                string emisor_rfc = "";
                string emisor_nombre = "";
                string receptor_rfc = "";
                string receptor_nombre = "";
                string receptor_UsoCFDI = "";

                //DATOS DEL SAT FUERA DE LA COMPROBANTE EN EL XML 
                string DatosTimbrado_versiont = infoGeneral.DatosTimbrado_versiont;
                string DatosTimbrado_UUID = infoGeneral.DatosTimbrado_UUID;
                string DatosTimbrado_FechaTimbrado = infoGeneral.DatosTimbrado_FechaTimbrado;
                string DatosTimbrado_RFCPAC = infoGeneral.DatosTimbrado_RFCPAC;
                string DatosTimbrado_noCertificadoSAT = infoGeneral.Sello;
                string DatosTimbrado_selloSAT = infoGeneral.DatosTimbrado_selloSAT;

                // LEE EL ARCHIVO XML COMPLETO Y LO CONVIERTE EN ESTRUCTURAS
                string ok_o_Msg_Error = controller.LeeXML
                    (
                     NewFileName,
                     ref infoGeneral,
                     ref ArrConceptos,
                     ref ArrTraslados,
                     ref ArrRetenciones,
                     ref infoNomina,
                     ref ArrPercepciones,
                     ref ArrDeducciones,
                     ref ArrOtrosPagos,
                     ref ArrIncapacidades,
                     ref infoPago,
                     ref ArrPagos,
                     ref ArrPago_DoctoRelacionado
                    );

                // A parse failure is only logged; the method continues with whatever the
                // structures contain.
                if (ok_o_Msg_Error != "OK")
                    Message("ERROR AL LEER EL XML: " + ok_o_Msg_Error);


                // SELECCIONA TODOS LOS VALORES DEL XML

                version = infoGeneral.Version;
                serie = infoGeneral.Serie;
                folio = infoGeneral.Folio;
                fecha = infoGeneral.Fecha;
                sello = infoGeneral.Sello;
                formaPago = infoGeneral.FormaPago;
                noDeCertificado = infoGeneral.NoCertificado;
                certificado = infoGeneral.Certificado;
                condicionesPago = infoGeneral.CondicionesDePago;
                subtotal = infoGeneral.Subtotal.ToString();
                moneda = infoGeneral.Moneda;
                total = infoGeneral.Total.ToString();
                tipoDeComprobante = infoGeneral.TipoDeComprobante;
                metodoPago = infoGeneral.MetodoPago;
                lugarDeExpedicion = infoGeneral.LugarExpedicion;
                tipocambio = infoGeneral.TipoCambio.ToString();
                emisor_RegimenFiscal = infoGeneral.Emisor_RegimenFiscal;
                emisor_rfc = infoGeneral.Emisor_RFC;
                emisor_nombre = infoGeneral.Emisor_Nombre;
                receptor_rfc = infoGeneral.Receptor_RFC;
                receptor_nombre = infoGeneral.Receptor_Nombre;
                receptor_UsoCFDI = infoGeneral.Receptor_UsoCFDI;

                Double TotImpuestosRetenciones = 0;
                Double TotIVATrasladado = 0;
                Double TotIVARetenciones = 0;
                Double TotIEPSTrasladado = 0;

                // Lee Totales del XML
                for (int i = 0; i < ArrTraslados.Length; i++)
                {

                    // Transferred taxes are matched by SAT code or by name: "002" or "IVA" go to
                    // the IVA total, and "003" or "IEPS" go to the IEPS total.
                    if (ArrTraslados[i].Impuesto == "002") TotIVATrasladado = TotIVATrasladado + (ArrTraslados[i].Importe);
                    if (ArrTraslados[i].Impuesto == "IVA") TotIVATrasladado = TotIVATrasladado + (ArrTraslados[i].Importe);

                    if (ArrTraslados[i].Impuesto == "003") TotIEPSTrasladado = TotIEPSTrasladado + (ArrTraslados[i].Importe);
                    if (ArrTraslados[i].Impuesto == "IEPS") TotIEPSTrasladado = TotIEPSTrasladado + (ArrTraslados[i].Importe);



                }

                for (int i = 0; i < ArrRetenciones.Length; i++)
                {

                    // Withholdings coded "001" or "ISR" go to TotIVARetenciones, and those coded
                    // "002" or "IVA" go to TotImpuestosRetenciones.
                    if (ArrRetenciones[i].Impuesto == "001") TotIVARetenciones = TotIVARetenciones + (ArrRetenciones[i].Importe);
                    if (ArrRetenciones[i].Impuesto == "ISR") TotIVARetenciones = TotIVARetenciones + (ArrRetenciones[i].Importe);

                    if (ArrRetenciones[i].Impuesto == "002") TotImpuestosRetenciones = TotImpuestosRetenciones + (ArrRetenciones[i].Importe);
                    if (ArrRetenciones[i].Impuesto == "IVA") TotImpuestosRetenciones = TotImpuestosRetenciones + (ArrRetenciones[i].Importe);



                }


                string version2 = tipoDeComprobante; //En el la eschema de los xml de nommina el tipo de comprobante es Nomina
                // es este IF se recorre todo el xml y se busca si existe la tage de Nomina que correponde al complemento de nomina

                XmlDocument doc = new XmlDocument();
                // The file is loaded a second time so the complements can be searched by tag. The
                // search matches the prefixed name, so a payroll node with another prefix is not
                // found.
                doc.Load(NewFileName);
                XmlNodeList nodeList = doc.GetElementsByTagName("nomina:Nomina");
                if (nodeList.Count > 0)
                    version2 = "Nomina";

                XmlNodeList nodeLista = doc.GetElementsByTagName("cfdi:Comprobante");
                try
                {
                    // When a cfdi:Comprobante node exists, the attribute lookup cannot throw, so
                    // version2 becomes "Pago", even after "Nomina" was set. Only a file without
                    // that node reaches the empty catch and keeps the earlier value.
                    var PagoFolRel = nodeLista.Item(0).Attributes["MontoFolioFiscalOrig"] == null ? "" : nodeLista.Item(0).Attributes["MontoFolioFiscalOrig"].Value.ToString();
                    version2 = "Pago";
                }
                catch
                {
                }

            }
            catch (Exception ex)
            {
                // Errors whose text mentions a primary key violation are dropped silently; every
                // other error is logged.
                if (!ex.Message.Contains("Violation of PRIMARY KEY"))
                   Message("ERROR AL TRATAR DE DESCARGAR EL XML: " + ex.Message);


                return;
            }
        }









        /// <summary>
        ///     Gets the elements in the WebDocument by the classname provided.
        /// </summary>
        /// <param name="doc">Html Document from WebBrowser.</param>
        /// <param name="className">CLassName.</param>
        /// <returns>HtmlElementCollection of documents selected.</returns>
        private static IEnumerable<HtmlElement> ElementsByClass(HtmlDocument doc, string className)
        {
            // Evaluated lazily over every element in the document. The IE-based WebBrowser exposes
            // the class attribute as "className", and the whole attribute text must equal
            // className.
            return doc.All.Cast<HtmlElement>().Where(e => e.GetAttribute("className") == className);
        }

        /// <summary>
        ///     Close the session in the SAT.
        /// </summary>
        public void FinishSession()
        {
            // Starts the logout navigation and sets SeProcesoWB_SAT, which ends Authenticate's
            // wait. "Proceso terminado" is logged as soon as the navigation starts, not when the
            // logout page has loaded.
            try
            {
                Message(string.Format("Cerrar sesion usuario {0}.", gUsuario.Trim()));
                _wbSat.Navigate(new Uri("https://portalcfdi.facturaelectronica.sat.gob.mx/logout.aspx?salir=y"));
                Message("Proceso terminado.");
                SeProcesoWB_SAT = true;
            }
            catch (Exception ex)
            {
                // Disposed-object errors, as when the browser is already closed, are ignored;
                // others are logged and rethrown.
                if (!ex.Message.Contains("No se puede obtener acceso al objeto desechado"))
                {
                    Message("ERROR AL TRATAR DE TERMINAR LA SECION: " + ex.Message);

                    throw new System.Exception(ex.Message);
                }
            }
        }

        /// <summary>
        ///     Adds the text message in the textbox control.
        /// </summary>
        /// <param name="message">Message.</param>
        private void Message(string message)
        {
            // Each message is followed by the separator "\n\r\n\r". If appending fails, for
            // example because the box is disposed, the error is shown in a MessageBox instead of
            // being thrown.
            try
            {
                gtxtLog.AppendText(message + "\n\r\n\r");
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);

            }
        }


        /// <summary>
        /// Set false by Authenticate before it waits and true by FinishSession; it is the only
        /// normal way out of Authenticate's loop.
        /// </summary>
        private bool SeProcesoWB_SAT = false;
         /// <summary>
         /// The fields below are filled by Controller_DescargaXmlSat and read by the handler and
         /// the download methods.
         /// </summary>
         string gUsuario = "";
         string gPassword  = "";
         string gTipoER  = "";
         string gEstatus  = "" ;
         string gRutaDescargaXML  = "";
         string gEmisor  = "" ;
         string gCaptcha = "";
        public Image gimgCaptcha = null;
        public bool gConexion = true;

        private TextBox gtxtLog = null;

        /// <summary>
        /// Appends one line per call, creating the file if needed, and closes it each time. Any
        /// exception is swallowed, so a failed write just leaves that line out of the record.
        /// </summary>
        public void EscribeArchSal(string ArchSal, string Mensaje)
        {
            try
            {
                FileStream fs = new FileStream(ArchSal, FileMode.Append, FileAccess.Write);
                StreamWriter m_streamWriter = new StreamWriter(fs);
                m_streamWriter.WriteLine(Mensaje);
                m_streamWriter.Close();
                fs.Close();
            }
            catch (Exception)
            {

            }
        }


    }
}
