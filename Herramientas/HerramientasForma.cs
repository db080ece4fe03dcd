/*
 * Keeps a local copy of the EFO list fresh and loads it into the database while the tool buttons
 * stay usable. The background worker runs necesitaActualizarse, which downloads the list when no
 * copy exists or the copy is five or more days old. It then calls cargarInformacion, which reads
 * the file through Excel and sends each valid row to subirDato. The worker reports progress at
 * each stage, and the UI thread uses those reports to show the busy message. Load uses the workers
 * list to tell whether a refresh is already running.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DataBase;

namespace Herramientas
{
    /// <summary>
    /// Hub form for the invoice tools. Each button opens its tool as a modal dialog. Loading the
    /// form starts a background refresh of the local EFO list, and the EFOs button stays disabled
    /// until that refresh ends.
    /// </summary>
    public class HerramientasForma : Form
    {
        private Button btnRenombrar;
        private GroupBox groupBox1;
        private Button btnGenerarPDF;
        private Button btnValidar;
        private Button btnOrdenar;
        private Button btnReportePersonalizado;
        private Button btnFacturasComplementos;
        private Button btnOrdenarNuevo;

        /// <summary>
        /// Both paths are static, so every instance of the form reads the same settings URL and
        /// writes the same file under the Configuracion folder of the application directory.
        /// </summary>
        private static String url = Properties.Settings.Default.ListaEFOs;
        private static String archivo = AppDomain.CurrentDomain.BaseDirectory + @"Configuracion\Lista_EFOs.txt";

        private Button btnEFOs;
        public BackgroundWorker backgroundWorker1;
        private Label lblMensaje;

        /// <summary>
        /// Load clears this list before adding the designer's worker, so Load leaves it holding
        /// exactly that one worker.
        /// </summary>
        public List<BackgroundWorker> workers = new List<BackgroundWorker>();
        /// <summary>
        /// Holds the leading number of the last row that parsed. The parse is what marks a row as
        /// data rather than text.
        /// </summary>
        private int contando = 0;

        private IContainer components = null;

        public HerramientasForma()
        {
            InitializeComponent();
        }

        private void HerramientasForma_Load(object sender, EventArgs e)
        {
            this.lblMensaje.Text = "";
            this.btnEFOs.Enabled = false;

            // RunWorkerAsync throws InvalidOperationException on a busy worker. The worker is
            // restarted only when it is idle; otherwise the form just shows the busy state.
            if (workers.Count > 0)
            {
                // A new form starts with an empty list and takes the else branch. This branch runs
                // only when Load has already run on this same instance.
                if (!workers[0].IsBusy)
                {
                    workers.Clear();
                    workers.Add(backgroundWorker1);
                    this.backgroundWorker1.RunWorkerAsync();
                }
                else
                {
                    this.btnEFOs.Enabled = false;
                    this.lblMensaje.Text = "Estamos actualizando la lista de EFOs...";
                }
            }
            else
            {
                workers.Clear();
                workers.Add(backgroundWorker1);
                this.backgroundWorker1.RunWorkerAsync();
            }
        }

        private void btnRenombrar_Click(object sender, EventArgs e)
        {
            Renombrar s = new Renombrar();
            s.ShowDialog();
        }

        private void btnGenerarPDF_Click(object sender, EventArgs e)
        {
            GenerarPDF s = new GenerarPDF();
            s.ShowDialog();
        }

        private void btnOrdenar_Click(object sender, EventArgs e)
        {
            ordenarFacturas s = new ordenarFacturas();
            s.ShowDialog();
        }

        private void btnValidar_Click(object sender, EventArgs e)
        {
            Validar s = new Validar();
            s.ShowDialog();
        }

        private void btnReportePersonalizado_Click(object sender, EventArgs e)
        {
            ReportePersonalizado s = new ReportePersonalizado();
            s.ShowDialog();
        }

        private void btnFacturasComplementos_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Estamos trabajando para mejorar este modulo");
        }

        private void btnOrdenarNuevo_Click(object sender, EventArgs e)
        {
            acomodarFacturas s = new acomodarFacturas();
            s.ShowDialog();
        }

        private void btnEFOs_Click(object sender, EventArgs e)
        {
            EFOs s = new EFOs();
            s.ShowDialog();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a pool thread and must not touch controls. ReportProgress hands the
            // UI changes to ProgressChanged, which runs on the thread that started the worker.
            backgroundWorker1.ReportProgress(1);
            try
            {
                necesitaActualizarse();
            }
            catch (Exception ex)
            {
                // Errors are handled here, so RunWorkerCompleted still runs and re-enables the
                // button.
                MessageBox.Show("No se pudo actualizar el listado de EFOs, por favor comuniquese con el administrador y comente el siguiente error: " + ex.Message);
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.btnEFOs.Enabled = false;
            this.lblMensaje.Text = "Estamos actualizando la lista de EFOs...";
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted fires when DoWork returns. DoWork catches every exception itself,
            // so this handler also runs after a failed download or load.
            this.btnEFOs.Enabled = true;
            this.lblMensaje.Text = "";
        }

        /// <summary>
        /// A copy whose age reaches five whole days is deleted, and the recursive call then takes
        /// the download branch. Example: a file written 4 days 23 hours ago gives Days = 4, so
        /// neither the file nor the database changes.
        /// </summary>
        private void necesitaActualizarse()
        {
            backgroundWorker1.ReportProgress(1);
            if (File.Exists(archivo))
            {
                DateTime value = File.GetLastWriteTime(archivo);
                TimeSpan dias = (DateTime.Now - value);

                // Days counts whole days and truncates toward zero. A write time later than now
                // gives zero or a negative value, so such a file is kept.
                int diasFaltantes = dias.Days;

                if (diasFaltantes >= 5)
                {
                    File.Delete(archivo);
                    necesitaActualizarse();
                }
            }
            else
            {
                // CreateDirectory does nothing when the folder exists. DownloadFile needs the
                // folder to exist before it can create the file.
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + @"Configuracion\");
                WebClient myWebClient = new WebClient();

                // The download blocks the worker thread. If it throws, cargarInformacion is not
                // reached and the database is not cleared.
                myWebClient.DownloadFile(url, archivo);

                try
                {
                    cargarInformacion();
                }
                catch
                {
                    // The list is downloaded and loaded again on the next start.
                    File.Delete(archivo);
                    throw;
                }
            }
        }

        /// <summary>
        /// borrarDatos runs before any row is read. If loading throws, the table keeps only the
        /// rows inserted so far until the next start, which downloads the list again because
        /// necesitaActualizarse deletes it.
        /// </summary>
        private void cargarInformacion()
        {
            backgroundWorker1.ReportProgress(1);

            conn DB = new conn();
            DB.borrarDatos();
            dynamic oXL = null;
            dynamic oWB = null;
            dynamic oSheet = null;
            dynamic oRng = null;

            int lastNonEmptyRow = 0;

            // This starts Excel through COM, so Excel must be installed on the machine. The
            // objects above are dynamic, so their members are resolved at run time.
            oXL = new Microsoft.Office.Interop.Excel.Application();

            // Opened read-only as a text file with no delimiter (a .csv file would be split on its
            // commas instead), so each CSV line is read as one string from column 1 and split on
            // commas below.
            oWB = oXL.Workbooks.Open(archivo, 0, true, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);

            oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.Worksheets[1];

            oRng = oSheet.UsedRange;

            // Cells below is indexed relative to UsedRange, so row i matches sheet row i only when
            // the used range begins at row 1.
            lastNonEmptyRow = oRng.Rows.Count;

            // Rows before 4 are header text, not taxpayers.
            int firstRow = 4;

            try
            {
                for (int i = firstRow; i <= lastNonEmptyRow; i++)
                {
                    // An empty cell gives null, and the Replace call below then throws. That
                    // exception is not caught inside the loop, so it ends the load.
                    string cadena = (string)(oRng.Cells[i, 1] as Microsoft.Office.Interop.Excel.Range).Value;

                    // Removing ", " keeps commas inside names from splitting the row. Removing quotes
                    // strips the CSV quoting. Example: 7,"ABC, SA",X,Y becomes 7,ABCSA,X,Y.
                    var columnas = cadena.Replace(", ", "").Replace("\"", "").Split(",".ToCharArray());

                    // Rows with fewer than four fields are skipped. So is a row whose first field is
                    // not a number.
                    if (columnas.Count() > 3)
                    {
                        try
                        {
                            // Example: a header line such as "No,RFC,Nombre" throws
                            // FormatException here and is skipped. A number too large for Int32
                            // throws OverflowException and is skipped the same way.
                            contando = Convert.ToInt32(columnas[0]);
                        }
                        catch
                        {
                            continue;
                        }

                        // Only the second, third and fourth fields are stored. Any later fields
                        // are ignored.
                        string rfc = columnas[1];
                        string nombre = columnas[2];
                        string situacion = columnas[3];

                        try
                        {
                            subirDato(rfc, nombre, situacion);
                        }
                        catch (Exception ex)
                        {
                            string mensaje = ex.Message;

                            // A row rejected by a unique constraint is skipped. Any other insert error
                            // is rethrown with only its message and ends the load.
                            if(!mensaje.ToLower().Contains("unique"))
                            {
                                // The new exception first runs the finally block below, which
                                // closes Excel. necesitaActualizarse then deletes the file and
                                // rethrows, and DoWork shows the message.
                                throw new Exception(mensaje);
                            }
                        }
                    }
                }

                // Reached only when every row was either inserted or skipped.
                backgroundWorker1.ReportProgress(1);
            }
            finally
            {
                // The workbook is closed without saving before Excel quits and the COM references
                // are released, also when a row fails.
                oWB.Close(false, null, null);
                oXL.Quit();

                // Each reference is released only if it is a COM object. Release happens after
                // Quit, so the workbook is closed before its references go.
                if (Marshal.IsComObject(oSheet)) Marshal.ReleaseComObject(oSheet);
                if (Marshal.IsComObject(oWB)) Marshal.ReleaseComObject(oWB);
                if (Marshal.IsComObject(oXL)) Marshal.ReleaseComObject(oXL);
            }
        }

        private void subirDato(string rfc, string nombre, string situacion)
        {
            // A new conn is made for each row. Any error from insertarDato reaches
            // cargarInformacion, which treats a message containing "unique" as a duplicate row.
            conn DB = new conn();
            DB.insertarDato(rfc, nombre, situacion);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons sit in two rows at y 21 and y 140, with the message label below them. The
        /// EFOs and Facturas y Complementos buttons start disabled. The worker is set to report
        /// progress, which the ProgressChanged handler depends on.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HerramientasForma));
            this.btnRenombrar = new Button();
            this.groupBox1 = new GroupBox();
            this.lblMensaje = new Label();
            this.btnEFOs = new Button();
            this.btnOrdenarNuevo = new Button();
            this.btnFacturasComplementos = new Button();
            this.btnReportePersonalizado = new Button();
            this.btnValidar = new Button();
            this.btnOrdenar = new Button();
            this.btnGenerarPDF = new Button();
            this.backgroundWorker1 = new BackgroundWorker();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRenombrar
            // 
            this.btnRenombrar.BackColor = Color.FromArgb(51, 51, 76);
            this.btnRenombrar.FlatStyle = FlatStyle.Flat;
            this.btnRenombrar.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnRenombrar.ForeColor = Color.White;
            this.btnRenombrar.Location = new Point(12, 21);
            this.btnRenombrar.Name = "btnRenombrar";
            this.btnRenombrar.Size = new Size(150, 66);
            this.btnRenombrar.TabIndex = 3;
            this.btnRenombrar.Text = "Renombrar Facturas";
            this.btnRenombrar.UseVisualStyleBackColor = true;
            this.btnRenombrar.Click += new EventHandler(this.btnRenombrar_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblMensaje);
            this.groupBox1.Controls.Add(this.btnEFOs);
            this.groupBox1.Controls.Add(this.btnOrdenarNuevo);
            this.groupBox1.Controls.Add(this.btnFacturasComplementos);
            this.groupBox1.Controls.Add(this.btnReportePersonalizado);
            this.groupBox1.Controls.Add(this.btnValidar);
            this.groupBox1.Controls.Add(this.btnOrdenar);
            this.groupBox1.Controls.Add(this.btnGenerarPDF);
            this.groupBox1.Controls.Add(this.btnRenombrar);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(664, 388);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Herramientas disponibles";
            // 
            // lblMensaje
            // 
            this.lblMensaje.AutoSize = true;
            this.lblMensaje.Location = new Point(12, 254);
            this.lblMensaje.Name = "lblMensaje";
            this.lblMensaje.Size = new Size(166, 17);
            this.lblMensaje.TabIndex = 11;
            this.lblMensaje.Text = "Estamos actualizando";
            // 
            // btnEFOs
            // 
            this.btnEFOs.BackColor = Color.FromArgb(51, 51, 76);
            this.btnEFOs.Enabled = false;
            this.btnEFOs.FlatStyle = FlatStyle.Flat;
            this.btnEFOs.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnEFOs.ForeColor = Color.White;
            this.btnEFOs.Location = new Point(486, 140);
            this.btnEFOs.Name = "btnEFOs";
            this.btnEFOs.Size = new Size(144, 66);
            this.btnEFOs.TabIndex = 10;
            this.btnEFOs.Text = "EFOs";
            this.btnEFOs.UseVisualStyleBackColor = true;
            this.btnEFOs.Click += new EventHandler(this.btnEFOs_Click);
            // 
            // btnOrdenarNuevo
            // 
            this.btnOrdenarNuevo.BackColor = Color.FromArgb(51, 51, 76);
            this.btnOrdenarNuevo.FlatStyle = FlatStyle.Flat;
            this.btnOrdenarNuevo.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnOrdenarNuevo.ForeColor = Color.White;
            this.btnOrdenarNuevo.Location = new Point(324, 140);
            this.btnOrdenarNuevo.Name = "btnOrdenarNuevo";
            this.btnOrdenarNuevo.Size = new Size(150, 66);
            this.btnOrdenarNuevo.TabIndex = 9;
            this.btnOrdenarNuevo.Text = "Ordenar Facturas Nuevo";
            this.btnOrdenarNuevo.UseVisualStyleBackColor = true;
            this.btnOrdenarNuevo.Click += new EventHandler(this.btnOrdenarNuevo_Click);
            // 
            // btnFacturasComplementos
            // 
            this.btnFacturasComplementos.BackColor = Color.FromArgb(51, 51, 76);
            this.btnFacturasComplementos.Enabled = false;
            this.btnFacturasComplementos.FlatStyle = FlatStyle.Flat;
            this.btnFacturasComplementos.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnFacturasComplementos.ForeColor = Color.White;
            this.btnFacturasComplementos.Location = new Point(168, 140);
            this.btnFacturasComplementos.Name = "btnFacturasComplementos";
            this.btnFacturasComplementos.Size = new Size(150, 66);
            this.btnFacturasComplementos.TabIndex = 8;
            this.btnFacturasComplementos.Text = "Facturas y Complementos";
            this.btnFacturasComplementos.UseVisualStyleBackColor = true;
            this.btnFacturasComplementos.Click += new EventHandler(this.btnFacturasComplementos_Click);
            // 
            // btnReportePersonalizado
            // 
            this.btnReportePersonalizado.BackColor = Color.FromArgb(51, 51, 76);
            this.btnReportePersonalizado.FlatStyle = FlatStyle.Flat;
            this.btnReportePersonalizado.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnReportePersonalizado.ForeColor = Color.White;
            this.btnReportePersonalizado.Location = new Point(12, 140);
            this.btnReportePersonalizado.Name = "btnReportePersonalizado";
            this.btnReportePersonalizado.Size = new Size(150, 66);
            this.btnReportePersonalizado.TabIndex = 7;
            this.btnReportePersonalizado.Text = "Crear Reporte Personalizado";
            this.btnReportePersonalizado.UseVisualStyleBackColor = true;
            this.btnReportePersonalizado.Click += new EventHandler(this.btnReportePersonalizado_Click);
            // 
            // btnValidar
            // 
            this.btnValidar.BackColor = Color.FromArgb(51, 51, 76);
            this.btnValidar.FlatStyle = FlatStyle.Flat;
            this.btnValidar.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnValidar.ForeColor = Color.White;
            this.btnValidar.Location = new Point(480, 21);
            this.btnValidar.Name = "btnValidar";
            this.btnValidar.Size = new Size(150, 66);
            this.btnValidar.TabIndex = 6;
            this.btnValidar.Text = "Validar Facturas";
            this.btnValidar.UseVisualStyleBackColor = true;
            this.btnValidar.Click += new EventHandler(this.btnValidar_Click);
            // 
            // btnOrdenar
            // 
            this.btnOrdenar.BackColor = Color.FromArgb(51, 51, 76);
            this.btnOrdenar.FlatStyle = FlatStyle.Flat;
            this.btnOrdenar.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnOrdenar.ForeColor = Color.White;
            this.btnOrdenar.Location = new Point(324, 21);
            this.btnOrdenar.Name = "btnOrdenar";
            this.btnOrdenar.Size = new Size(150, 66);
            this.btnOrdenar.TabIndex = 5;
            this.btnOrdenar.Text = "Ordenar Facturas";
            this.btnOrdenar.UseVisualStyleBackColor = true;
            this.btnOrdenar.Click += new EventHandler(this.btnOrdenar_Click);
            // 
            // btnGenerarPDF
            // 
            this.btnGenerarPDF.BackColor = Color.FromArgb(51, 51, 76);
            this.btnGenerarPDF.FlatStyle = FlatStyle.Flat;
            this.btnGenerarPDF.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnGenerarPDF.ForeColor = Color.White;
            this.btnGenerarPDF.Location = new Point(168, 21);
            this.btnGenerarPDF.Name = "btnGenerarPDF";
            this.btnGenerarPDF.Size = new Size(150, 66);
            this.btnGenerarPDF.TabIndex = 4;
            this.btnGenerarPDF.Text = "Generar PDF";
            this.btnGenerarPDF.UseVisualStyleBackColor = true;
            this.btnGenerarPDF.Click += new EventHandler(this.btnGenerarPDF_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // HerramientasForma
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(664, 388);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HerramientasForma";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Herramientas";
            this.Load += new EventHandler(this.HerramientasForma_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
