using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Drawing;

public class DescargaXmlSat
{
    private int MaximoDeDescargasSAT = 495;
    private int MinutosDeEsperaSAT = 5;
    private bool SeProcesoWB_SAT = false;
    private string _currentUrl;
    private int Intentos = 0;
    private bool _supplierStructure = true;
    private string gUsuario = "";
    private string gPassword = "";
    private DateTime gFechaIni;
    private DateTime gFechaFin;
    private string gTipoER = "";
    private string gEstatus = "";
    private string gRutaDescargaXML = "";
    private string gEmisor = "";
    private string gCaptcha = "";
    public Image gimgCaptcha = null;
    public bool gConexion = true;
    private WebBrowser _wbSat;
    private TextBox gtxtLog = null;

    public DescargaXmlSat(TextBox txtLog)
    {
        gtxtLog = txtLog;
    }

    public string Controller_DescargaXmlSat(WebBrowser wbSat, string Usuario, string Password, DateTime FechaIni, DateTime FechaFin, string TipoER, string Estatus, string RutaDescargaXML, string Emisor, string captcha,bool Conexion)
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
        gConexion=Conexion;

        _wbSat.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wbSAT_DocumentCompleted);

        /* Inicio la secion del SAT */
        Authenticate();

        return "OK";
    }

    private void Authenticate()
    {
        try
        {
            Message("Ultima Revision... 2020-01-13");
            Message(String.Format("Iniciando sesion del usuario {0}.", gUsuario.Trim().ToUpper()));
            _wbSat.Document.GetElementsByTagName("input").GetElementsByName("Ecom_User_ID")[0].SetAttribute("value", gUsuario);
            _wbSat.Document.GetElementsByTagName("input").GetElementsByName("Ecom_Password")[0].SetAttribute("value", gPassword);
            _wbSat.Document.GetElementById("UserCaptcha").SetAttribute("value", gCaptcha);

            // The login is submitted by sending ENTER keystrokes to the focused button. The form
            // therefore has to have keyboard focus, and the keystroke is sent twice.
            _wbSat.Document.GetElementById("submit").Focus();
            SendKeys.Send("{ENTER}");

            _wbSat.Document.GetElementById("submit").Focus();
            SendKeys.Send("{ENTER}");

            SeProcesoWB_SAT = false;
            Intentos = 0;
            // DoEvents keeps pumping messages so that DocumentCompleted can run and eventually set
            // SeProcesoWB_SAT in FinishSession. The loop only counts while the browser is idle and
            // gives up after 100000 idle passes, which is logged as a password problem.
            while (true)
            {
                Application.DoEvents();
                if (!_wbSat.IsBusy)
                {
                    if (SeProcesoWB_SAT)
                    {
                        break;
                    }
                    if (Intentos > 100000)
                    {
                        Message("CONTRASEÑA CIEC ..... ");
                        break;
                    }
                    ++Intentos;
                }
            }
        }
        catch (Exception e)
        {
            // The exception is rethrown with only its message, so the original type and stack
            // trace are lost.
            throw new Exception(e.Message);
        }
    }

    private void wbSAT_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        DateTime FechaIni = gFechaIni;
        DateTime FechaFin = gFechaFin;
        string TipoER = gTipoER.Trim();

        if (_wbSat.Document != null)
        {
            

            // Any of these landing URLs means the login succeeded; the handler then moves to the
            // search page that matches TipoER. If TipoER is any other value, nothing is navigated.
            if ((_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/portal?locale=en_US")) ||
                (_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/portal?locale=es_MX")) ||
                (_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/portal?locale=es_ES")) ||
                (_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/app?sid=0")))
            {
                Message(String.Format("Usuario {0} Autentificado correctamente.", gUsuario));
                if (TipoER == "Recibidos")
                {
                    _wbSat.Navigate("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaReceptor.aspx");
                }
                if (TipoER == "Emitidos")
                {
                    _wbSat.Navigate("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaEmisor.aspx");
                }

            }
            // This URL means the credentials were rejected. The captcha typed for the first page
            // no longer holds, so the session ends here and the user logs in again with a new one.
            if(_wbSat.Url == new Uri("https://cfdiau.sat.gob.mx/nidp/app/login?sid=1&sid=1"))
            { 
                 Message("Clave CIEC incorrecta, favor de verificar RFC y Clave.");
                 FinishSession();
             }

            // _currentUrl is set only at the end of this handler, so the first DocumentCompleted
            // event passes null to new Uri and throws. The comparison is what stops a reload of
            // the same query page from starting the date loop again.
            if ((_wbSat.Url == new Uri("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaReceptor.aspx")) &&
                (_wbSat.Url != new Uri(_currentUrl)))
            {                
                for (DateTime Fecha = FechaIni; Fecha <= FechaFin; Fecha = Fecha.AddDays(1))
                {
                    Message(String.Format("Procesando documentos recibidos de la fecha  " + Fecha.ToString("dd/MM/yyyy")));
                    int Contador = 0;
                    int TotDescargasXFecha = 0;
                    DateTime UltimaFechaXDia = System.DateTime.Now;

                    do
                    {
                        TotDescargasXFecha = 0;
                        Contador++;
                        GetReceivedDocuments(Fecha.Year, Fecha.Month, Fecha.Day, ref TotDescargasXFecha, ref UltimaFechaXDia, Contador);
                    } while(!(TotDescargasXFecha < MaximoDeDescargasSAT));
                }
                /*Cerrar Secion */
                FinishSession();
            }

            if ((_wbSat.Url == new Uri("https://portalcfdi.facturaelectronica.sat.gob.mx/ConsultaEmisor.aspx")) &&
                (_wbSat.Url != new Uri(_currentUrl)))
            {                
                for (DateTime Fecha = FechaIni; Fecha <= FechaFin; Fecha = Fecha.AddDays(1))
                {
                    Message(String.Format("Procesando documentos enviados de la fecha  ." + Fecha.ToString("dd/MM/yyyy")));
                    int Contador = 0;
                    int TotDescargasXFecha = 0;
                    DateTime UltimaFechaXDia = System.DateTime.Now;

                    do
                    {
                        TotDescargasXFecha = 0;
                        Contador++;
                        GetSendedDocuments(Fecha.Year, Fecha.Month, Fecha.Day, ref TotDescargasXFecha, ref UltimaFechaXDia, Contador);
                    } while(!(TotDescargasXFecha < MaximoDeDescargasSAT));
                }
                /* Cerrar Secion */
                FinishSession();
            }
            // This waits for the browser to go idle, capped at 40000 busy passes, before storing
            // the current URL for the comparison above.
            int i = 0;
            while (true)
            {
                Application.DoEvents();
                if (!_wbSat.IsBusy)
                {
                    break;
                }
                i++;
                if (i > 40000)
                {
                    break;
                }
            }
            _currentUrl = _wbSat.Url.ToString();
        }
    }

    private void GetReceivedDocuments(int year, int month, int day, ref int TotalArchivosDescargados, ref DateTime UltimaFechaEmision, int VecesQueSeHaLLamadoAEsteMetodo)
    {
        try
        {
            if (_wbSat.Document != null)
            {
                /*Establecemos la busqueda por fecha*/
                HtmlElement rdoFecha = _wbSat.Document.GetElementById("ctl00_MainContent_RdoFechas");
                if (rdoFecha != null)
                    rdoFecha.InvokeMember("click");

                /* Esperar a que la caja de texto del RFC que se encontraba bloqueada ahora este libre */
                DateTime limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                while (true)
                {
                    Application.DoEvents();
                    if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                    HtmlElement txtRfcEmisor = _wbSat.Document.GetElementById("DdlAnio");
                    if ((txtRfcEmisor != null) && (txtRfcEmisor.GetAttribute("disabled") != "disabled"))
                    {
                        break;
                    }
                }

                /* Ingresar las fechas de acuerdo a año, mes y dia */
                HtmlElement ddlAnio = _wbSat.Document.GetElementById("DdlAnio");
                if (ddlAnio != null)
                {
                    /*Establece el año*/
                    ddlAnio.SetAttribute("value", year.ToString(CultureInfo.InvariantCulture));
                }

                HtmlElement ddlMes = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlMes");
                if (ddlMes != null)
                {
                    /*Establece el mes*/
                    ddlMes.SetAttribute("value", month.ToString("0"));
                }

                HtmlElement ddlDia = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlDia");
                if (ddlDia != null)
                {
                    /*Formatea el día como 2 dígitos*/
                    ddlDia.SetAttribute("value", day.ToString("00"));
                }

                /* Consultamos el resto de los secredados de este RFC */
                if (VecesQueSeHaLLamadoAEsteMetodo > 1)
                {
                    HtmlElement ddlHora = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlHora");
                    if (ddlHora != null)
                    {
                        /*Establece la hora*/
                        ddlHora.SetAttribute("value", UltimaFechaEmision.Hour.ToString());
                    }

                    HtmlElement ddlMinutos = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlMinuto");
                    if (ddlMinutos != null)
                    {
                        /*Establece el minuto*/
                        ddlMinutos.SetAttribute("value", UltimaFechaEmision.Minute.ToString());
                    }

                    HtmlElement ddlSegundos = _wbSat.Document.GetElementById("ctl00_MainContent_CldFecha_DdlSegundo");
                    if (ddlSegundos != null)
                    {
                        /*Establece los segundsos*/
                        ddlSegundos.SetAttribute("value", UltimaFechaEmision.Second.ToString());
                    }
                } if (gEstatus.Trim() != "Todos")
                {
                    /* Establecemos si queremos los documentos cancelados o vigentes */
                    HtmlElement ddlEstadoDocumento = _wbSat.Document.GetElementById("ctl00_MainContent_DdlEstadoComprobante");
                    if (ddlEstadoDocumento != null)
                    {

                        if (gEstatus.Trim() == "Cancelados") ddlEstadoDocumento.SetAttribute("value", "0"); 

                        if (gEstatus.Trim() == "Vigentes") ddlEstadoDocumento.SetAttribute("value", "1");

                    }
                }

                /* Damos clic en buscar en el SAT */
               HtmlElement BtnBusqueda = _wbSat.Document.GetElementById("ctl00_MainContent_BtnBusqueda");
                if (BtnBusqueda != null)
                    BtnBusqueda.InvokeMember("click");

                /* Esperar a que la peticion se procese y se obtengan los resultados */
                int i2 = 0;
                // The results wait requires both a hidden progress indicator, whatever the case and
                // spacing of its style text, and more than 100000 passes; it gives up after
                // MinutosDeEsperaSAT.
                limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                while (true)
                {
                    Application.DoEvents();
                    if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                    HtmlElement UpdateProgress1 = _wbSat.Document.GetElementById("ctl00_MainContent_UpdateProgress1");
                    if (UpdateProgress1 != null)
                    {
                        if (((UpdateProgress1.Style ?? "").Replace(" ", "").ToLower().Contains("display:none")) && (i2 > 100000))
                        {
                            break;
                        }
                        i2++;
                    }
                }
                ProcessResult(ref TotalArchivosDescargados, ref UltimaFechaEmision, "Recibidos");
            }
        }
        catch (Exception e)
        {
            // Errors are reported but swallowed, so TotDescargasXFecha stays where it was; if it
            // is below the limit, the caller moves on to the next day.
            Message("ERROR EN EL METODO GetRecivedDocuments: " + e.Message);
            MessageBox.Show(e.Message);
        }
    }

    private void GetSendedDocuments(int year, int month, int day, ref int TotalArchivosDescargados, ref DateTime UltimaFechaEmision, int VecesQueSeHaLLamadoAEsteMetodo)
    {
        try
        {
            if (_wbSat.Document != null)
            {
                /* Seleccionar el radio button para aplicar filtro por fechas*/
                HtmlElement rdoFecha = _wbSat.Document.GetElementById("ctl00_MainContent_RdoFechas");
                if (rdoFecha != null)
                    rdoFecha.InvokeMember("click");

                /* Esperar a que la caja de texto del RFC que se encontraba bloqueada ahora este libre */
                DateTime limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                while (true)
                {
                    Application.DoEvents();
                    if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                    HtmlElement txtRfcEmisor = _wbSat.Document.GetElementById("ctl00_MainContent_TxtRfcReceptor");
                    if ((txtRfcEmisor != null) && (txtRfcEmisor.GetAttribute("disabled") != "disabled"))
                    {
                        break;
                    }
                }

                /* Ingresar las fechas */
                DateTime _fechaInicial = new DateTime(year, month, day);
                HtmlElement txtFecha = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_Calendario_text");
                if (txtFecha != null)
                {
                    txtFecha.SetAttribute("value", _fechaInicial.ToString("dd/MM/yyyy"));
                }
                HtmlElement BtnFecha = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_BtnFecha2");
                if (BtnFecha != null)
                    BtnFecha.InvokeMember("click");

                /* Esperamos a que el calendario aparezca */
                limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                while (true)
                {
                    Application.DoEvents();
                    if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                    HtmlElement calendario = _wbSat.Document.GetElementById("datepicker");
                    if ((calendario != null) && ((calendario.Style ?? "").Replace(" ", "").ToLower().Contains("visibility:visible")))
                    {
                        break;
                    }
                }

                /* Ingresamos la hora minuto y segundo exacto de la consulta */
                if (VecesQueSeHaLLamadoAEsteMetodo > 1)
                {
                    HtmlElement ddlHora = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_DdlHora");
                    if (ddlHora != null)
                    {
                        ddlHora.SetAttribute("value", UltimaFechaEmision.Hour.ToString());
                    }

                    HtmlElement ddlMinutos = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_DdlMinuto");
                    if (ddlMinutos != null)
                    {
                        ddlMinutos.SetAttribute("value", UltimaFechaEmision.Minute.ToString());
                    }

                    HtmlElement ddlSegundos = _wbSat.Document.GetElementById("ctl00_MainContent_CldFechaInicial2_DdlSegundo");
                    if (ddlSegundos != null)
                    {
                        ddlSegundos.SetAttribute("value", UltimaFechaEmision.Second.ToString());
                    }
                }
                if (gEstatus.Trim() != "Todos")
                {
                    /* Establecemos si queremos los documentos cancelados o vigentes */
                    HtmlElement ddlEstadoDocumento = _wbSat.Document.GetElementById("ctl00_MainContent_DdlEstadoComprobante");
                    if (ddlEstadoDocumento != null)
                    {
                        if (gEstatus.Trim() == "Cancelados")
                            ddlEstadoDocumento.SetAttribute("value", "0");

                        if (gEstatus.Trim() == "Vigentes")
                            ddlEstadoDocumento.SetAttribute("value", "1");

                    }
                }                

                /* Como la fecha seleccionada es del dia con que inicia el procesor entonces seleccionamos el dia */
                IEnumerable<HtmlElement> calendariosDias = ElementsByClass(_wbSat.Document, "dpDayHighlightTD");
                // ElementsByClass never returns null; with no cell of this class nothing is clicked.
                if (calendariosDias.Any())
                    calendariosDias.First().InvokeMember("click");

                /* Esperar a que el calendario se oculte */
                limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                while (true)
                {
                    Application.DoEvents();
                    if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                    HtmlElement calendario = _wbSat.Document.GetElementById("datepicker");
                    if ((calendario != null) && (!((calendario.Style ?? "").Replace(" ", "").ToLower().Contains("visibility:visible"))))
                    {
                        break;
                    }
                }

                /* Damos clic en buscar en el SAT */
                HtmlElement BtnBusqueda = _wbSat.Document.GetElementById("ctl00_MainContent_BtnBusqueda");
                if (BtnBusqueda != null)
                    BtnBusqueda.InvokeMember("click");

                /* Esperar a que la peticion se procese y se obtengan los resultados */
                int i2 = 0;
                limite = DateTime.Now.AddMinutes(MinutosDeEsperaSAT);
                while (true)
                {
                    Application.DoEvents();
                    if (DateTime.Now > limite) throw new Exception("El portal del SAT no respondio a tiempo.");
                    HtmlElement UpdateProgress1 = _wbSat.Document.GetElementById("ctl00_MainContent_UpdateProgress1");
                    if (UpdateProgress1 != null)
                    {
                        if (((UpdateProgress1.Style ?? "").Replace(" ", "").ToLower().Contains("display:none")) && (i2 > 100000))
                        {
                            break;
                        }
                        i2++;
                    }
                }
                ProcessResult(ref TotalArchivosDescargados, ref UltimaFechaEmision, "Emitidos");
            }
        }
        catch (Exception e)
        {
            Message("ERROR EN EL METODO GetSendedDocuments: " + e.Message);
            MessageBox.Show(e.Message);
        }
    }

    private void ProcessResult(ref int TotArchivosDescargados, ref DateTime UltimaFechaEmision,string TipoER)
    {
        DateTime FechaXML;
        bool EsRecibido = true;

        if (TipoER == "Emitidos")
        {
            EsRecibido = false;
        }
     try
        {
            Regex r = new Regex("'.*?'");

            if (_wbSat.Document != null)
            {
                /* Obtener la tabla que contiene los datos del xml a descargar */
                HtmlElement tblResult = _wbSat.Document.GetElementById("ctl00_MainContent_tblResult");
               // The page must contain the results table with a tbody; if it is missing, the
               // exception is rethrown, leaving the day's do/while in the caller to decide whether
               // to re-query.
               HtmlElementCollection tableRows = tblResult.GetElementsByTagName("tbody")[0].Children;

                /* Recorrer las filas buscando el link que puede llevar a la descarga */
                foreach (HtmlElement span in tableRows)
                {
                    HtmlElementCollection Descargas = span.GetElementsByTagName("span").GetElementsByName("BtnDescarga");

                    /* Se verifica si el documento ha siho cancelado, en caso de ser asi se extrae toda la informacion del xml */
                    if (Descargas.Count == 0)
                    {
                        var spanElements = span.GetElementsByTagName("span").Cast<HtmlElement>();
                        var noEmptySpanElements = spanElements.Where(span2 => span2.InnerText != "");
                        string collection = noEmptySpanElements.Aggregate("", (current, span2) => current + (span2.InnerText + "|"));
                        var arr = collection.Split('|');
                        try
                        {
                            // Index 10 holds the status for this row layout. Index 5 holds the
                            // issue date, which chooses the year/month/day folder; if parsing
                            // fails, FechaXML becomes DateTime.MinValue.
                            if (arr[10] == "Cancelado")
                            {
                                string xmlurl = arr[11];
                                string Fecha = arr[5];
                                DateTime.TryParse(arr[5], out FechaXML);

                                /* Descargar el archivo apartir de la url y guardarlo en la ruta que llego en el parametro, como se puede ver el nombre del archivo se forma de la suma del UUID (folio fiscal) + RFC Emisor */
                                string[] Path = { gRutaDescargaXML.Trim(), gUsuario.ToString().Trim(), ((EsRecibido) ? "Received" : "Sended"), FechaXML.Year.ToString("0000"), FechaXML.Month.ToString("00"), FechaXML.Day.ToString("00") };
                                string Ruta = System.IO.Path.Combine(Path);
                                if (!System.IO.Directory.Exists(Ruta))
                                {
                                    System.IO.Directory.CreateDirectory(Ruta);
                                }
                                string Full_path = System.IO.Path.Combine(Ruta, arr[1] + "_" + arr[3] + "_" + arr[0] + "_CANCELADO" + ".txt");

                                /* Valida si se creo el archivo de lo contrailo se crealo desde 0 */
                                DownloadFileCancelado(arr, Full_path, Ruta, (EsRecibido) ? "Recibido" : "Emitido");
                                TotArchivosDescargados++;

                                /* Guardar la fecha de la ultima descarga que sea de este dia, esto con la finalidad de que en caso de existir mas descargas apartir del ultimo dia se controle la descarga
                                 * desde la ultima descarga en caso contrario entonces se creara una nueva consulta tomando de referencia el dia de la ultima descarga */
                                UltimaFechaEmision = FechaXML;
                             

                                /* Validar si es la primera vez que se cre el archivo, unicamente si la entrega de archivos es por terceros */
                                if (_supplierStructure && EsRecibido)
                                {
                                    string[] Path2 = { gRutaDescargaXML, gUsuario.ToString().Trim(), ((EsRecibido) ? "Received" : "Sended"), arr[1], FechaXML.Year.ToString("0000"), FechaXML.Month.ToString("00"), FechaXML.Day.ToString("00") };
                                    string Ruta2 = System.IO.Path.Combine(Path2);
                                    if (!System.IO.Directory.Exists(Ruta2))
                                    {
                                        System.IO.Directory.CreateDirectory(Ruta2);
                                    }
                                    string Full_path2 = System.IO.Path.Combine(Ruta2, arr[1] + "_" + arr[3] + "_" + arr[0] + "_CANCELADO" + ".txt");
                                    /* Valida si se creo el archivo de lo contrailo se crealo desde 0 */
                                    DownloadFileCancelado(arr, Full_path2, Ruta2, (EsRecibido) ? "Recibido" : "Emitido");
                                }
                            }
                        }
                        catch
                        {
                            /* este es el error que se controla */
                        }
                    }

                    /* Verifica si el documento vigente */
                    if (Descargas.Count == 1)
                    {
                        // The download path is the first single-quoted text in the button's HTML,
                        // quotes removed, appended to the portal host.
                        string xmlurl = string.Format("https://portalcfdi.facturaelectronica.sat.gob.mx/{0}", r.Match(Descargas[0].OuterHtml).Value.Replace("'", ""));
                        var spanElements = span.GetElementsByTagName("span").Cast<HtmlElement>();
                        var noEmptySpanElements = spanElements.Where(span2 => span2.InnerText != "");
                        string collection = noEmptySpanElements.Aggregate("", (current, span2) => current + (span2.InnerText + "|"));
                        var arr = collection.Split('|');
                        // The offset turns a row-array length into column positions: 20 items give
                        // offset 0, so UUIDFolio is arr[5]; 19 give offset 1, so it is arr[4]; 17
                        // and 18 give offset 2, so it is arr[3]. Any other length is treated as an
                        // unknown layout.
                        int Corrimiento = 100;
                        if (arr.Length == 20) Corrimiento = 0; /* solo certifica lo vigentes */
                        if (arr.Length == 19) Corrimiento = 1;
                        if (arr.Length == 18) Corrimiento = 2;  /* cancelados desde 3.3 */
                        if (arr.Length == 17) Corrimiento = 2;  /* cancelados desde 3.3 */
                        if (Corrimiento == 100)
                        {
                            Message("ERROR No se puede descargar Longitud del arreglo es de : " + arr.Length.ToString());
                            Message("ERROR No se puede descargar Longitud del arreglo es de : " + arr.Length.ToString());
                            // This row is skipped; the remaining rows of the table are still read.
                            continue;
                        }
                        var UUIDFolio               = arr[5 - Corrimiento].Trim();
                        var RFCEmisor               = arr[6 - Corrimiento].Trim();
                        var NombreEmisor            = arr[7 - Corrimiento].Trim();
                        var RFCReceptor             = arr[8 - Corrimiento].Trim();
                        var NombreReceptor          = arr[9 - Corrimiento].Trim();
                        var FechaEmision            = arr[10 - Corrimiento].Trim();
                        var FechaCertificacionSAT = arr[11 - Corrimiento].Trim();
                        var FechaCancelacion = arr[12 - Corrimiento].Trim();
                        var PACCertifico            = arr[13 - Corrimiento].Trim();
                        var TotalCFDI               = arr[14 - Corrimiento].Trim();
                        var EfectoComprobante       = arr[16 - Corrimiento].Trim();
                        var Estatus                 = arr[18 - Corrimiento].Trim();
                        // With 17 items the effect column sits at index 13, not at 16 minus the
                        // offset, so it is read again here.
                        if (arr.Length == 17)  EfectoComprobante = arr[13].Trim();
                        DateTime.TryParse(FechaEmision, out FechaXML);

                        /* Descargar el archivo apartir de la url y guardarlo en la ruta que llego en el parametro, como se puede ver el nombre del archivo se forma de la suma del RFC Emisor + RFC Receptor + UUID (folio fiscal) */
                        string[] Path = { gRutaDescargaXML.Trim(), gUsuario.ToString().Trim(), ((EsRecibido) ? "Received" : "Sended"), FechaXML.Year.ToString("0000"), FechaXML.Month.ToString("00"), FechaXML.Day.ToString("00") };
                        string Ruta = System.IO.Path.Combine(Path);
                        if (!System.IO.Directory.Exists(Ruta))
                        {
                            System.IO.Directory.CreateDirectory(Ruta);
                        }
                        string Full_path="";
                        string Resultado;
                        {
                            if (EfectoComprobante != "Cancelado")
                            {
                                Full_path = System.IO.Path.Combine(Ruta, RFCEmisor + "_" + RFCReceptor + "_" + UUIDFolio + ".xml");
                                Resultado = DownloadFile(xmlurl, Full_path, Ruta, arr.Skip(2 - Corrimiento).ToArray(), (EsRecibido) ? "Recibido" : "Emitido");
                                /* Validar si es la primera vez que se cre el archivo, unicamente si la entrega de archivos es por terceros */
                                if (_supplierStructure && EsRecibido)
                                {
                                    string[] Path2 = { gRutaDescargaXML, gUsuario.ToString().Trim(), ((EsRecibido) ? "Received" : "Sended"), RFCEmisor, FechaXML.Year.ToString("0000"), FechaXML.Month.ToString("00"), FechaXML.Day.ToString("00") };
                                    string Ruta2 = System.IO.Path.Combine(Path2);
                                    if (!System.IO.Directory.Exists(Ruta2))
                                    {
                                        System.IO.Directory.CreateDirectory(Ruta2);
                                    }
                                    Full_path = System.IO.Path.Combine(Ruta2, RFCEmisor + "_" + RFCReceptor + "_" + UUIDFolio + ".xml");
                                    DownloadFile(xmlurl, Full_path, Ruta2, arr.Skip(2 - Corrimiento).ToArray(), (EsRecibido) ? "Recibido" : "Emitido");
                                }
                            }
                            else
                            {
                                string Timbrada = "";

                                try
                                {
                                    Timbrada = Estatus;
                                    if (Timbrada.Length == 0) Timbrada = FechaEmision;
                                }
                                catch
                                {
                                    Timbrada = FechaEmision;
                                }
                                var Cancelada = FechaEmision;

                                 DateTime.TryParse(FechaEmision, out FechaXML);
                                 string[] Path2 = { gRutaDescargaXML.Trim(), gUsuario.ToString().Trim(), ((EsRecibido) ? "Received" : "Sended"), FechaXML.Year.ToString("0000"), FechaXML.Month.ToString("00"), FechaXML.Day.ToString("00") };
                                 string Ruta2 = System.IO.Path.Combine(Path2);
                                 if (!System.IO.Directory.Exists(Ruta2))
                                 {
                                     System.IO.Directory.CreateDirectory(Ruta2);
                                 }
                  
                                string Full_path2 = System.IO.Path.Combine(Ruta2, RFCEmisor + "_" + RFCReceptor + "_" + UUIDFolio + "_CANCELADO" + ".txt");
                                /* Valida si se creo el archivo de lo contrailo se crealo desde 0 */
                                DownloadFileCancelado(arr.Skip(2 - Corrimiento).ToArray(), Full_path2, Ruta2, (EsRecibido) ? "Recibido" : "Emitido");
                                /* Validar si es la primera vez que se cre el archivo, unicamente si la entrega de archivos es por terceros */
                                if (_supplierStructure && EsRecibido)
                                {
                                    string[] Path3 = { gRutaDescargaXML, gUsuario.ToString().Trim(), ((EsRecibido) ? "Received" : "Sended"), RFCEmisor, FechaXML.Year.ToString("0000"), FechaXML.Month.ToString("00"), FechaXML.Day.ToString("00") };
                                    string Ruta3 = System.IO.Path.Combine(Path3);
                                    if (!System.IO.Directory.Exists(Ruta3))
                                    {
                                        System.IO.Directory.CreateDirectory(Ruta3);
                                    }
                                    string Full_path3 = System.IO.Path.Combine(Ruta3, RFCEmisor + "_" + RFCReceptor + "_" + UUIDFolio + "_CANCELADO" + ".txt");
                                    /* Valida si se creo el archivo de lo contrailo se crealo desde 0 */
                                    DownloadFileCancelado(arr.Skip(2 - Corrimiento).ToArray(), Full_path3, Ruta3, (EsRecibido) ? "Recibido" : "Emitido");

                                }
                                /* Guardar la fecha de la ultima descarga que sea de este dia, esto con la finalidad de que en caso de existir mas descargas apartir del ultimo dia se controle la descarga
                                * desde la ultima descarga en caso contrario entonces se creara una nueva consulta tomando de referencia el dia de la ultima descarga */
                                UltimaFechaEmision = FechaXML;                                
                            }
                        }
                        TotArchivosDescargados++;
                        /* Guardar la fecha de la ultima descarga que sea de este dia, esto con la finalidad de que en caso de existir mas descargas apartir del ultimo dia se controle la descarga
                         * desde la ultima descarga en caso contrario entonces se creara una nueva consulta tomando de referencia el dia de la ultima descarga */
                        UltimaFechaEmision = FechaXML;
                     }

                    /*Cuando se alcanza el número máximo de descargar se sale del ciclo */
                    if (!(TotArchivosDescargados < MaximoDeDescargasSAT))
                        return;

                }

            }
            else
            {
                /* No existen documentos descargados */
                return;
            }
        }
        catch (Exception e)
        {
            Message("ERROR AL ESTAR PROCESANDO LA TABLA DE LOS URL DE  DESCARGAS: " + e.Message);
            throw new Exception(e.Message);
        }
     }

    private string DownloadFile(string address, string fileName, string RutaXML, string[] Datos, string Sentido)
    {
        Intentos = 0;
        try
        {
            // This setting is process-wide and affects every later request the application makes.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // The session cookies are copied from the browser so WebClient is authenticated for
            // the XML request.
            string cookies = CookieReader.GetCookie(_wbSat.Url.ToString()); /* Obtene las cookies de la sesión */
            WebClient client = new WebClient() { Headers = { { HttpRequestHeader.Cookie, cookies } } }; /* agregar las cookies a la petición*/
            client.DownloadFile(address, fileName);
            string Dato5 = Datos[3].Trim();  /* UUID */
            string Dato4 = Datos[4].Trim();  /* RFC del Emisor */
            string Dato6 = Datos[5].Trim();  /* Nombre del Emisor */
            string Dato7 = Datos[6].Trim();  /* RFC del Receptor */
            string Dato8 = Datos[7].Trim();  /* Nombre del Receptor */
            string Dato9 = Datos[8].Trim();  /* Fecha de Emision */
            string Dato10 = Datos[9].Trim(); /* Fecha de Timbrado */
            string Dato11 = Datos[10].Trim();  /* PAC */
            string Dato13 = Datos[12].Trim();  /* Tipo */
            string Dato15 = Datos[14].Trim();  /* Estatus */
            // The final name is type_emisor_receptor_UUID.xml, built from fixed array indexes;
            // ProcessResult passes the row shifted by its offset so they hold those columns. The
            // file is first downloaded to fileName and then moved here, replacing any earlier copy.
            string desArchivo = RutaXML + "\\" + Dato13 + "_" + Dato4 + "_" + Dato7 + "_" + Dato5 + ".xml";

            /* Si ya existe el archivo lo reemplaza */
                if (File.Exists(desArchivo)) File.Delete(desArchivo);
                File.Copy(fileName, desArchivo);
                File.Delete(fileName);

                     Message(String.Format("Creando el archivo {0}.\n", desArchivo));
                     return desArchivo;


        }
        catch (Exception e)
        {
            Message("ERROR AL TRATAR DE DESCARGAR EL XML: " + e.Message);
            // Failures are not thrown; they return a string starting with "ERROR", and the caller
            // counts the row either way.
            return "ERROR "+e.Message ; 
        }
    }

    private void DownloadFileCancelado(string[] Datos, string fileName, string RutaXML, string Sentido)
    {
        Intentos = 0;
        try
        {
                // The existence check is on fileName, but the summary is written to desArchivo, a
                // name built from Datos. A repeat run skips the row only when fileName exists.
                if (File.Exists(fileName))
                {
                    Message(String.Format("El archivo {0} ya existe.\n", fileName));
                }
                else
                {
                    /* El archivo no existe asi que lo crea con los datos que se envian en el arreglo */
                    string Dato1 = Datos[12].Trim().Substring(0, 1).ToUpper(); /* tipo de documento */
                    string Dato2 = Datos[4].Trim();  /* RFC del Emisor         */
                    string Dato3 = Datos[6].Trim();  /* RFC del Receptor       */
                    string Dato4 = Datos[3].Trim();  /* UID Folio Fiscal       */
                    string Dato8 = Datos[11].Trim();  /* Total CFDI             */
                    string fechaCancel = "";

                    // When index 16 is empty, the issue date at index 8 is used as the
                    // cancellation date.
                    if (Datos[16].Trim().Length == 0)
                        fechaCancel = Datos[8].Trim();  /* Fecha de Cancelación   */
                    else
                        fechaCancel = Datos[16].Trim();  /* Fecha de Cancelación   */

                    Dato8 = Dato8.Replace("$", "");
                    Dato8 = Dato8.Replace(",", "");

                    string desArchivo = RutaXML + "\\" + Dato1 + "_" + Dato2 + "_" + Dato3 + "_" + Dato4 + ".txt";

                    /* Si ya existe el archivo lo borra para crearlo de nuevo */

                    if (File.Exists(desArchivo)) File.Delete(desArchivo);

                EscribeArchSal(desArchivo, "UUID....................." + Datos[3].Trim());
                EscribeArchSal(desArchivo, "RFC del Emisor..........." + Datos[4].Trim());
                EscribeArchSal(desArchivo, "Nombre del Emisor........" + Datos[5].Trim());
                EscribeArchSal(desArchivo, "RFC del Receptor........." + Datos[6].Trim());
                EscribeArchSal(desArchivo, "Nombre del Receptor......" + Datos[7].Trim());
                EscribeArchSal(desArchivo, "Fecha de Emision ........" + Datos[8].Trim());
                EscribeArchSal(desArchivo, "Fecha de Timbrado........" + Datos[9].Trim());
                EscribeArchSal(desArchivo, "Fecha de Cancelación....." + fechaCancel);
                EscribeArchSal(desArchivo, "PAC......................" + Datos[10].Trim());
                EscribeArchSal(desArchivo, "Total del CFDI..........." + Datos[11].Trim());
                EscribeArchSal(desArchivo, "Tipo de CFDI............." + Datos[12].Trim());
                EscribeArchSal(desArchivo, "Estatus del CFDI........." + Datos[14].Trim());

                    Message(String.Format("Creando el archivo {0}.\n", fileName));
                }
        }
        catch (Exception e)
        {
            Message("ERROR AL TRATAR DE DESCARGAR EL XML CANCELADO: " + e.Message);
            throw new Exception(e.Message);
        }
    }

    /// <summary>
    /// MSHTML reports the class attribute under the name "className", not "class".
    /// </summary>
    private static IEnumerable<HtmlElement> ElementsByClass(HtmlDocument doc, string className)
    {
        return from e in doc.All.Cast<HtmlElement>()
               where e.GetAttribute("className") == className
               select e;
    }

    private void FinishSession()
    {
        try
        {
            Message(String.Format("Cerrar sesion usuario {0}.", gUsuario.Trim()));

            // Navigating to logout raises DocumentCompleted again, and setting the flag ends the
            // wait loop in Authenticate.
            _wbSat.Navigate(new Uri("https://portalcfdi.facturaelectronica.sat.gob.mx/logout.aspx?salir=y"));


            Message("Proceso terminado.");

            SeProcesoWB_SAT = true;
        }
        catch (Exception e)
        {
            Message("ERROR AL TRATAR DE TERMINAR LA SECION: " + e.Message);
            throw new Exception(e.Message);
        }
    }

    private void Message(string message)
    {
        try
        {
            // The separator is "\n\r" twice, not "\r\n", so each message is followed by blank
            // lines in the TextBox.
            gtxtLog.AppendText(message + "\n\r\n\r");
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }
    }

    public void EscribeArchSal(string ArchSal, string Mensaje)
    {
        // Every write opens and closes the file, and any IO error is silently ignored, so a
        // summary can end up with lines missing.
        try
        {
            FileStream InfLog = new FileStream(ArchSal, FileMode.Append, FileAccess.Write);
            StreamWriter InfReg = new StreamWriter(InfLog);
            InfReg.WriteLine(Mensaje);
            InfReg.Close();
            InfLog.Close();
        }
        catch (Exception)
        {
        }

    }

}
