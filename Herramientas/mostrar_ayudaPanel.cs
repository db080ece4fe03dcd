/*
 * Shows a fixed help page in a borderless window: the form hosts a web browser control filling a
 * top panel, with a single close button in the strip beneath it. The constructor only builds the
 * controls, and the page text is handed to the browser when the form's Load event fires. The page
 * is a self-contained HTML document with inline styles that explains, in Spanish, how to build a
 * custom report by picking columns from an XML template. Clicking the button disposes the form,
 * which tears down its window and every child control.
 */
using Herramientas.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Herramientas
{
    /// <summary>
    /// Because the border style is None, there is no title bar or close box, so the Cerrar button
    /// is the visible way to dismiss the window.
    /// </summary>
    public class mostrar_ayudaPanel : Form
    {
        /// <summary>
        /// Holds the browser and is docked to the top at a fixed height, which leaves a strip at
        /// the bottom of the client area for the button.
        /// </summary>
        private Panel panel1;
        /// <summary>
        /// Wired to btnCerrar_Click inside InitializeComponent; it has no Dock setting, so it keeps
        /// its fixed position in the lower strip.
        /// </summary>
        private Button btnCerrar;
        /// <summary>
        /// Fills panel1, so it resizes with the panel rather than with the form directly.
        /// </summary>
        private WebBrowser browser;

        /// <summary>
        /// Part of the designer dispose pattern; InitializeComponent here never assigns it, so the
        /// null check in Dispose decides whether anything is released.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Only the controls are built here; the page is not loaded until the Load handler runs.
        /// </summary>
        public mostrar_ayudaPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposing the form removes its window at once, and every control it owns is disposed
        /// with it.
        /// </summary>
        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// The markup is a complete document with its own styles, and the background image rules
        /// inside it are commented out, so the page needs no other files to render.
        /// </summary>
        string htmlText = "<!DOCTYPE HTML><html><head> <title>Factura Corporativa</title> <meta name='description' content='website description' /> <meta name='keywords' content='website keywords, website keywords' /> <meta http-equiv='content-type' content='text/html; charset=UTF-8' /> <style> html{ height: 100%;}*{ margin: 0; padding: 0;}body{ font: normal .80em 'trebuchet ms', arial, sans-serif; background: #F0EFE2; /*url(background.png) repeat;*/ color: #000;}p{ padding: 0 0 20px 0; line-height: 1.7em;}img{ border: 0;}h1, h2, h3, h4, h5, h6 { font: normal 175% 'century gothic', arial, sans-serif; color: #000; margin: 0 0 15px 0; padding: 15px 0 5px 0;}h2{ font: normal 175% 'century gothic', arial, sans-serif;}h4, h5, h6{ margin: 0; padding: 0 0 5px 0; font: normal 120% arial, sans-serif;}h5, h6{ font: italic 95% arial, sans-serif; padding: 0 0 15px 0;}a, a:hover{ outline: none; text-decoration: underline; color: #000;}a:hover{ text-decoration: none;}.left{ float: left; width: auto; margin-right: 10px;}.right{ float: right; width: auto; margin-left: 10px;}.center{ display: block; text-align: center; margin: 20px auto;}blockquote{ margin: 20px 0; padding: 10px 20px 0 20px; border: 1px solid #E5E5DB; background: #FFF;}ul{ margin: 2px 0 22px 17px;}ul li{ list-style-type: circle; margin: 0 0 6px 0; padding: 0 0 4px 5px;}ol{ margin: 8px 0 22px 20px;}ol li{ margin: 0 0 11px 0;}#main, #logo, #menubar, #site_content, #footer{ margin-left: auto; margin-right: auto;}#header{ background: transparent; height: 202px;}#logo{ width: 898px; position: relative; height: 148px; border-bottom: 2px solid #FFF;}#logo #logo_text { position: absolute; top: 20px; left: 0;}#logo h1, #logo h2{ font: normal 300% 'century gothic', arial, sans-serif; border-bottom: 0; text-transform: none; margin: 0;}#logo_text h1, #logo_text h1 a, #logo_text h1 a:hover { padding: 22px 0 0 0; color: #FFF; letter-spacing: -1px; text-decoration: none;}#logo_text h1 a .logo_colour{ color: #FFF;}#logo_text h2{ font-size: 100%; padding: 4px 0 0 0; color: #FFF;}#menubar{ width: 898px; height: 52px; padding: 0; background: #000;} ul#menu, ul#menu li{ float: left; margin: 0; padding: 0;}ul#menu li{ list-style: none;}ul#menu li a{ letter-spacing: 0.1em; font: normal 100% arial, sans-serif; display: block; float: left; height: 17px; margin: 10px 0 0 10px; padding: 9px 26px 6px 26px; text-align: center; color: #FFF; text-transform: uppercase; text-decoration: none; background: transparent;} ul#menu li a:hover, ul#menu li.selected a, ul#menu li.selected a:hover{ color: #FFF; /*background: transparent url(transparent_light.png) repeat;*/ }#site_content{ width: 854px; overflow: hidden; margin: 0 auto 0 auto; padding: 0 24px 20px 20px; background: #FFF;} .sidebar{ float: right; width: 210px; padding: 0 15px 20px 15px;}.sidebar ul{ width: 198px; padding: 4px 0 0 0; margin: 4px 0 30px 0;}.sidebar li{ list-style: none; padding: 0 0 7px 0; }.sidebar li a, .sidebar li a:hover{ padding: 0 0 0 40px; display: block; /*background: transparent url(link.png) no-repeat left center;*/ } .sidebar li a.selected{ color: #7E2451; text-decoration: none;} #content{ text-align: left; float: left; width: 595px; padding: 0;}#content ul{ margin: 2px 0 22px 0px;}#content ul li{ list-style-type: none; /*background: url(bullet.png) no-repeat;*/ margin: 0 0 6px 0; padding: 0 0 4px 25px; line-height: 1.5em;}#footer{ width: 898px; font: normal 100% 'lucida sans unicode', arial, sans-serif; height: 33px; padding: 24px 0 5px 0; text-align: center; background: transparent; color: #000; text-transform: uppercase; letter-spacing: 0.1em;}#footer a{ color: #000; text-decoration: none;}#footer a:hover{ color: #000; text-decoration: underline;}.legend{ font-weight:bold;} .search{ color: #5D5D5D; border: 1px solid #BBB; width: 134px; padding: 4px; font: 100% arial, sans-serif;}#colours{ height: 0px; text-align: right; padding: 66px 16px 0px 300px;} .form_settings{ margin: 15px 0 0 0;}.form_settings p{ padding: 0 0 4px 0;}.form_settings span{ float: left; width: 200px; text-align: left;} .form_settings input, .form_settings textarea{ padding: 5px; width: 299px; font: 100% arial; border: 1px solid #E5E5DB; background: #FFF; color: #47433F;} .form_settings .submit{ font: 100% arial; border: 1px solid; width: 99px; margin: 0 0 0 212px; height: 33px; padding: 2px 0 3px 0; cursor: pointer; background: #000; color: #FFF;}.form_settings textarea, .form_settings select{ font: 100% arial; width: 299px;}.form_settings select{ width: 310px;}.form_settings .checkbox{ margin: 4px 0; padding: 0; width: 14px; border: 0; background: none;}.separator{ width: 100%; height: 0; border-top: 1px solid #D9D5CF; border-bottom: 1px solid #FFF; margin: 0 0 20px 0;} table{ margin: 10px 0 30px 0;}table tr th, table tr td{ background: #3B3B3B; color: #FFF; padding: 7px 4px; text-align: left;} table tr td{ background: #F0EFE2; color: #47433F; border-top: 1px solid #FFF;} </style></head><body> <div id='main'> <div id='site_content'> <div class='sidebar'> <!-- insert your sidebar items here --> <h3>Últimas actualizaciónes</h3> <h4>Reporte Personalizado Añadido</h4> <h5>01/06/2020</h5> <p></p> </div> <div id='content'> <h1>Tutorial</h1> <p>Con el modulo de Reporte Personalizado usted podrá crear reportes añadiendo y removiendo columnas, así mismo usted podrá acomodar dichas columnas para poder generarlo a su criterio</p> <ul> <li> 1.-Primero seleccione una plantilla dando click en el boton seleccionar<br> <div class='legend'> Nota: La plantilla es el archivo XML de un comprobante, este será usado para extraer la información y así obtener dichas columnas </div> </li> <li> 2.-Dar click en el boton Buscar para poder obtener las columnas desde el archivo XML <div class='legend'> Nota: Aparecerá un listado en el lado izquierdo con todas las columnas disponibles </div> </li> <li> 3.-Utilizando el boton > podrá agregar la columna para su reporte </li> <li> 4.-Utilizando los botones ↑ y ↓ podra ajustar el orden de cada columna <div class='legend'> Nota: La columna no. 1 es el primer elemento del listado de la derecha (Columnas seleccionadas) </div> </li> <li> 5.-Dar click en el boton Seleccionar ruta para poder seleccionar la ruta donde se encuentren los comprobantes de los cuales desea generar reporte </li> <li> 6.-Dar click en el boton Generar Reporte <div class='legend'> Nota: Deberá seleccionar un nombre de archivo y ruta para poder generar el archivo, así mismo podrá elegir el formato (xls,csv,txt), el formato xls esta seleccionado por defecto (Excel) </div> </li> </ul> <p> <strong> Nota Importante: Los comprobantes deberan de ser del mismo tipo, por ejemplo:<br> Si usted selecciona la plantilla de un comprobante de Ingreso, entonces el sistema solo procesara todos los comprobantes que sean de Ingreso.<br><br> Este sistema puede generar el reporte de cualquier tipo de comprobante (Ingreso, Egreso, Nomina, etc) </strong> </p> </div> </div> </div></body></html>";

        /// <summary>
        /// The help page is given to the control as its document text, which it loads on its own.
        /// </summary>
        private void mostrar_ayudaPanel_Load(object sender, EventArgs e)
        {
            browser.DocumentText = htmlText;
        }

        /// <summary>
        /// A true value for disposing means the call came from code rather than a finalizer, so
        /// managed components may be released before the base class disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while sizes, docking and handlers are set, then resumed once, so the
        /// form does not recompute layout after every property change.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.btnCerrar = new Button();
            this.browser = new WebBrowser();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.browser);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(1242, 675);
            this.panel1.TabIndex = 0;
            // 
            // btnCerrar
            // 
            this.btnCerrar.BackColor = Color.FromArgb(51, 51, 76);
            this.btnCerrar.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnCerrar.ForeColor = Color.White;
            this.btnCerrar.Location = new Point(551, 681);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new Size(117, 39);
            this.btnCerrar.TabIndex = 1;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.UseVisualStyleBackColor = false;
            this.btnCerrar.Click += new EventHandler(this.btnCerrar_Click);
            // 
            // browser
            // 
            this.browser.Dock = DockStyle.Fill;
            this.browser.Location = new Point(0, 0);
            this.browser.MinimumSize = new Size(20, 20);
            this.browser.Name = "browser";
            this.browser.Size = new Size(1242, 675);
            this.browser.TabIndex = 0;
            // 
            // mostrar_ayudaPanel
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1242, 732);
            this.Controls.Add(this.btnCerrar);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "mostrar_ayudaPanel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "mostrar_ayudaPanel";
            this.Load += new EventHandler(this.mostrar_ayudaPanel_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
