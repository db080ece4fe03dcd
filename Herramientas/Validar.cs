/*
 * Lets the user pick a folder, reads invoice fields from every .xml file in it and its subfolders,
 * checks each file and asks the SAT consultation service for its status, then saves the results as
 * a spreadsheet and opens it. The Procesar click stores the folder in path, replaces Facturas and
 * starts backgroundWorker1. On that worker thread the file list is built and ProcesarFacturas
 * fills each entry. When the worker completes, GenerarExcel writes the report and the button is
 * enabled again. A failure in one file is recorded in that entry's error field and does not stop
 * the others.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Herramientas
{
    public class Validar : Form
    {
        /// <summary>
        /// One entry per XML file, with every value kept as text; a null field means the attribute
        /// or step was never reached.
        /// </summary>
        class Factura
        {
            public String archivoNombre;
            public String archivoRuta;
            public String error;
            public String tipoComprobante;
            public String tipoFactura;
            /// <summary>
            /// Holds the raw attribute at first, then is replaced by "Valido" or "No es valido"
            /// from validarMetodoPago; formaPago below is overwritten the same way by
            /// validarFormaPago.
            /// </summary>
            public String metodoDePago;
            public String formaPago;
            public String subTotal;
            public String total;
            public String version;
            public String rfcEmisor;
            public String rfcReceptor;
            public String uuid;
            public String status;
            /// <summary>
            /// Ends as "Valida", the UTF-8 message from validarEstructura, or "No valida" when
            /// nuevoValidador rejects the file.
            /// </summary>
            public String estructura; //Valida
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtCarpeta;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnProcesar;
        private System.Windows.Forms.Button btnSeleccionar;

        /// <summary>
        /// Set on the UI thread before the worker starts, then read by backgroundWorker1_DoWork.
        /// </summary>
        String path = "";
        /// <summary>
        /// Replaced on each run, filled on the worker thread and read by
        /// backgroundWorker1_RunWorkerCompleted once the worker has finished.
        /// </summary>
        List<Factura> Facturas = new List<Factura>();

        private System.ComponentModel.IContainer components = null;

        public Validar()
        {
            InitializeComponent();
        }

        private void btnSeleccionar_Click(object sender, EventArgs e)
        {
            SeleccionarCarpeta s = new SeleccionarCarpeta();
            s.Title = "Seleccione carpeta";
            // The chosen path is copied only when the dialog returns true; txtCarpeta is ReadOnly,
            // so the user cannot type a folder into it.
            if (s.ShowDialog(IntPtr.Zero) == true)
            {
                txtCarpeta.Text = s.FileName;
            }
        }

        private void btnProcesar_Click(object sender, EventArgs e)
        {
            path = txtCarpeta.Text.Trim();

            if (!String.IsNullOrEmpty(path))
            {
                /*Estableciendo propiedad*/
                Facturas = new List<Factura>();

                /*Ejecutando proceso de validacion de facturas*/
                btnProcesar.Enabled = false;
                // Disabling the button keeps RunWorkerAsync from being called again while the
                // worker is busy; backgroundWorker1_RunWorkerCompleted enables it again.
                backgroundWorker1.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show("Debe seleccionar la carpeta primero");
            }
        }

        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                Application.DoEvents();

                /*Obtener subdirectorios*/
                string[] dirs = Directory.GetDirectories(path, "*", System.IO.SearchOption.AllDirectories);
                // AllDirectories lists every nested folder once, and GetFiles takes only that
                // folder's own files, so no file is added twice. Files of subfolders come first,
                // then the root's own files: with F\S\b.xml and F\a.xml the list is b, then a.
                foreach (var subdirectory in dirs)
                {
                    var DirIN = new DirectoryInfo(subdirectory);
                    var CheckFiles = DirIN.GetFiles("*.xml");
                    foreach (var file in CheckFiles)
                    {
                        Factura f = new Factura();
                        f.archivoRuta = file.FullName;

                        Facturas.Add(f);
                    }
                }

                /*Obtener archivos que esten dentro da ruta*/
                string[] items = Directory.EnumerateFiles(path, "*.xml").ToArray();
                foreach (string str in items)
                {
                    Factura f = new Factura();
                    f.archivoRuta = str;

                    Facturas.Add(f);
                }
            }
            catch (Exception ex)
            {
                // A failure while listing folders is shown; the files gathered so far are still
                // validated and reported.
                MessageBox.Show("Hubo un error al intentar leer la carpeta, el reporte solo tendra los archivos encontrados. Error: " + ex.Message);
            }

            /*Iniciar el proceso de las facturas*/
            ProcesarFacturas();
        }

        /// <summary>
        /// Runs after DoWork returns, including when the folder listing failed; the report dialog
        /// appears only if at least one file was found, while the button is enabled again in every
        /// case.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            /*Generar excel*/
            if (Facturas.Count > 0)
                GenerarExcel();

            btnProcesar.Enabled = true;
        }

        /// <summary>
        /// Steps for each file run in order: name, field parsing, encoding check, required-field
        /// check, SAT query, type, payment checks. An exception skips the remaining steps for that
        /// file only, so fields filled before it stay in the report.
        /// </summary>
        private void ProcesarFacturas()
        {
            foreach (var item in Facturas)
            {
                try
                {
                    item.archivoNombre = archivoNombre(item.archivoRuta);

                    using (XmlReader reader = XmlReader.Create(item.archivoRuta))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                // Matching uses the element name with its prefix, so the same
                                // elements written under another prefix are not read.
                                switch (reader.Name)
                                {
                                    case "cfdi:Comprobante":
                                        // Each attribute is looked up in its lowercase spelling
                                        // first and its capitalized one second (tipoDeComprobante,
                                        // then TipoDeComprobante; metodoDePago, then MetodoPago),
                                        // so files of either naming fill the same fields.
                                        item.tipoComprobante = (reader["tipoDeComprobante"] == null) ? reader["TipoDeComprobante"] : reader["tipoDeComprobante"];
                                        item.metodoDePago = (reader["metodoDePago"] == null) ? reader["MetodoPago"] : reader["metodoDePago"];
                                        item.formaPago = (reader["formaDePago"] == null) ? reader["FormaPago"] : reader["formaDePago"];
                                        item.subTotal = (reader["subTotal"] == null) ? reader["SubTotal"] : reader["subTotal"];
                                        item.total = (reader["total"] == null) ? reader["Total"] : reader["total"];
                                        item.version = (reader["version"] == null) ? reader["Version"] : reader["version"];

                                        break;
                                    case "cfdi:Emisor":
                                        item.rfcEmisor = (reader["rfc"] == null) ? reader["Rfc"] : reader["rfc"];

                                        break;
                                    case "cfdi:Receptor":
                                        item.rfcReceptor = (reader["rfc"] == null) ? reader["Rfc"] : reader["rfc"];

                                        break;
                                    case "tfd:TimbreFiscalDigital":
                                        item.uuid = (reader["UUID"]);

                                        break;
                                }
                            }
                        }

                        reader.Close();
                    }

                    item.estructura = validarEstructura(item.archivoRuta);

                    // Throwing here skips the SAT query and the later checks; the message ends up
                    // in the error column.
                    if (!nuevoValidador(item))
                    {
                        item.estructura = "No valida";

                        throw new Exception("La factura no contiene uno o mas valores requeridos");
                    }

                    using (Herramientas.mx.gob.sat.facturaelectronica.consultaqr.ConsultaCFDIService sqr = new Herramientas.mx.gob.sat.facturaelectronica.consultaqr.ConsultaCFDIService())
                    {
                        Herramientas.mx.gob.sat.facturaelectronica.consultaqr.Acuse acuse = new Herramientas.mx.gob.sat.facturaelectronica.consultaqr.Acuse();

                        // The query is built from the raw field text, for example
                        // "?re=E&rr=R&tt=116.00&id=U"; a null field becomes empty. A failed call
                        // is caught below and leaves status null.
                        acuse = sqr.Consulta("?re=" + item.rfcEmisor + "&rr=" + item.rfcReceptor + "&tt=" + item.total + "&id=" + item.uuid);

                        item.status = acuse.Estado;
                    }

                    item.tipoFactura = archivoTipo(item.archivoRuta);
                    // The version read above decides how these two checks run, so parsing must
                    // finish before them.
                    item.metodoDePago = validarMetodoPago(item.version, item.metodoDePago);
                    item.formaPago = validarFormaPago(item.version, item.formaPago);
                }
                catch (Exception ex)
                {
                    String vError = ex.Message;

                    // Messages containing "root", "node" or "DTD" are replaced with a single
                    // damaged-file message; any other message is kept as it is.
                    if (vError.Contains("root") || vError.Contains("node") || vError.Contains("DTD"))
                        vError = "El archivo " + item.archivoNombre + " esta dañado o la estructura no es correcta.";

                    item.error = vError;
                }
            }
        }

        /// <summary>
        /// Returns false only when all eight fields are null; one found value, such as a lone
        /// emisor rfc, is enough to pass. The uuid is not checked.
        /// </summary>
        private Boolean nuevoValidador(Factura factura)
        {
            Boolean valor = true;

            if (factura.tipoComprobante == null &&
                factura.metodoDePago == null &&
                factura.formaPago == null &&
                factura.subTotal == null &&
                factura.total == null &&
                factura.version == null &&
                factura.rfcEmisor == null &&
                factura.rfcReceptor == null)
                valor = false;

            return valor;
        }

        private String archivoNombre(String archivo)
        {
            // Takes the text after the last backslash: "C:\F\a.xml" gives "a.xml".
            string[] splitPath = archivo.Split("\\".ToCharArray());
            String archivoNombre = splitPath[splitPath.Count() - 1];

            return archivoNombre;
        }

        private String archivoTipo(String archivo)
        {
            String texto = System.IO.File.ReadAllText(archivo);
            String tipo = "";

            // Both tests run on lowercased text, so "<nomina12:Nomina" together with
            // "xmlns:nomina12" gives "Nomina"; anything else is "Factura".
            if (texto.ToLower().Contains("<nomina") && texto.ToLower().Contains("xmlns:nomina"))
                tipo = "Nomina";
            else
                tipo = "Factura";

            return tipo;
        }

        private String validarEstructura(String archivo)
        {
            String valor = "Valida";

            using (StreamReader sr = new StreamReader(archivo, true))
            {
                // Peek must come before CurrentEncoding is read: detection from a byte order mark
                // happens only once the reader has read data, and before that the reader reports
                // its default encoding.
                sr.Peek();
                Encoding enc = sr.CurrentEncoding;
                
                if (sr.CurrentEncoding != Encoding.UTF8)
                {
                    valor = "No es valida ya que debe de tener formato UTF-8";
                }
            }

            return valor;
        }

        private String validarMetodoPago(String version, String valor)
        {
            String resultado = "";

            // Only the exact text "3.2" is accepted without checking. Any other version, null
            // included, must match PUE, PIP or PPD exactly: "PUE" passes, "pue" or null does not.
            if (version == "3.2")
                resultado = "Valido";
            else
            {
                String[] valores = {"PUE","PIP","PPD" };
                Boolean existe = Array.Exists(valores, val => val == valor);

                if (existe)
                    resultado = "Valido";
                else
                    resultado = "No es valido";
            }

            return resultado;
        }

        private String validarFormaPago(String version, String valor)
        {
            String resultado = "";

            if (version == "3.2")
                resultado = "Valido";
            else
            {
                try
                {
                    // Commas are removed before parsing, so "01" and "01,02" (read as 0102) pass,
                    // "Efectivo" fails to parse, and a null value throws on Replace; both failures
                    // land in the catch.
                    Int32 intTest = Convert.ToInt32(valor.Replace(",", ""));

                    resultado = "Valido";
                }
                catch
                {
                    resultado = "No es valido";
                }
            }

            return resultado;
        }

        /// <summary>
        /// Nothing is written if the save dialog is cancelled. CrearExcel is used in the order
        /// BeginWrite, WriteCell, EndWrite; row 0 holds the headers and each Factura takes the next
        /// row in list order.
        /// </summary>
        private void GenerarExcel()
        {
            /*Creando reporte en excel*/
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Archivo xls|*.xls";
            saveFileDialog.Title = "Seleccione en donde desea guardar el reporte en Excel";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // FileMode.Create overwrites an existing file of the same name.
                using (FileStream outputStream = new FileStream(saveFileDialog.FileName, FileMode.Create))
                {
                    CrearExcel ce = new CrearExcel(outputStream);

                    ce.BeginWrite();

                    ce.WriteCell(0, 0, "Nombre");
                    ce.WriteCell(0, 1, "Ruta");
                    ce.WriteCell(0, 2, "Error");
                    ce.WriteCell(0, 3, "Tipo de comprobante");
                    ce.WriteCell(0, 4, "Tipo de Factura");
                    ce.WriteCell(0, 5, "Metodo de Pago");
                    ce.WriteCell(0, 6, "Forma de Pago");
                    ce.WriteCell(0, 7, "SubTotal");
                    ce.WriteCell(0, 8, "Total");
                    ce.WriteCell(0, 9, "Informacion Emisor");
                    ce.WriteCell(0, 10, "Informacion Receptor");
                    ce.WriteCell(0, 11, "UUID");
                    ce.WriteCell(0, 12, "Estructura");
                    ce.WriteCell(0, 13, "Status");
                    ce.WriteCell(0, 14, "Version");

                    // Data rows start at 1, below the header row; each column index must match the
                    // header written above it.
                    Int32 cont = 1;
                    foreach (var item in Facturas)
                    {
                        ce.WriteCell(cont, 0, item.archivoNombre);
                        ce.WriteCell(cont, 1, item.archivoRuta);
                        // A null or empty error is reported as "Sin errores"; other null fields
                        // are written as empty cells.
                        ce.WriteCell(cont, 2, String.IsNullOrEmpty(item.error) ? "Sin errores" : item.error);
                        ce.WriteCell(cont, 3, item.tipoComprobante == null ? "" : item.tipoComprobante);
                        ce.WriteCell(cont, 4, item.tipoFactura == null ? "" : item.tipoFactura);
                        ce.WriteCell(cont, 5, item.metodoDePago == null ? "" : item.metodoDePago);
                        ce.WriteCell(cont, 6, item.formaPago == null ? "" : item.formaPago);
                        ce.WriteCell(cont, 7, item.subTotal == null ? "" : item.subTotal);
                        ce.WriteCell(cont, 8, item.total == null ? "" : item.total);
                        ce.WriteCell(cont, 9, item.rfcEmisor == null ? "" : item.rfcEmisor);
                        ce.WriteCell(cont, 10, item.rfcReceptor == null ? "" : item.rfcReceptor);
                        ce.WriteCell(cont, 11, item.uuid == null ? "" : item.uuid);
                        ce.WriteCell(cont, 12, item.estructura == null ? "" : item.estructura);
                        ce.WriteCell(cont, 13, item.status == null ? "" : item.status);
                        ce.WriteCell(cont, 14, item.version == null ? "" : item.version);

                        cont += 1;
                    }

                    ce.EndWrite();
                }

                /*Mostrando el excel*/
                Process.Start(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Frees the designer's components container when it exists, then lets the base form
        /// release its own resources.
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
        /// Builds the controls, wires the worker's DoWork and RunWorkerCompleted handlers and both
        /// button clicks, and sets equal minimum and maximum sizes so the window keeps one size.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Validar));
            this.label1 = new System.Windows.Forms.Label();
            this.txtCarpeta = new System.Windows.Forms.TextBox();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnProcesar = new System.Windows.Forms.Button();
            this.btnSeleccionar = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 32);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(487, 17);
            this.label1.TabIndex = 4;
            this.label1.Text = "Seleccione la carpeta donde se encuentren las facturas a validar:";
            // 
            // txtCarpeta
            // 
            this.txtCarpeta.Location = new System.Drawing.Point(12, 61);
            this.txtCarpeta.Margin = new System.Windows.Forms.Padding(4);
            this.txtCarpeta.Name = "txtCarpeta";
            this.txtCarpeta.ReadOnly = true;
            this.txtCarpeta.Size = new System.Drawing.Size(356, 22);
            this.txtCarpeta.TabIndex = 5;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnSeleccionar);
            this.groupBox1.Controls.Add(this.btnProcesar);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtCarpeta);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(499, 140);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Validar Facturas";
            // 
            // btnProcesar
            // 
            this.btnProcesar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnProcesar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnProcesar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnProcesar.ForeColor = System.Drawing.Color.White;
            this.btnProcesar.Location = new System.Drawing.Point(158, 90);
            this.btnProcesar.Name = "btnProcesar";
            this.btnProcesar.Size = new System.Drawing.Size(100, 34);
            this.btnProcesar.TabIndex = 12;
            this.btnProcesar.Text = "Procesar";
            this.btnProcesar.UseVisualStyleBackColor = true;
            this.btnProcesar.Click += new System.EventHandler(this.btnProcesar_Click);
            // 
            // btnSeleccionar
            // 
            this.btnSeleccionar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnSeleccionar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSeleccionar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSeleccionar.ForeColor = System.Drawing.Color.White;
            this.btnSeleccionar.Location = new System.Drawing.Point(375, 53);
            this.btnSeleccionar.Name = "btnSeleccionar";
            this.btnSeleccionar.Size = new System.Drawing.Size(100, 34);
            this.btnSeleccionar.TabIndex = 13;
            this.btnSeleccionar.Text = "Seleccionar";
            this.btnSeleccionar.UseVisualStyleBackColor = true;
            this.btnSeleccionar.Click += new System.EventHandler(this.btnSeleccionar_Click);
            // 
            // Validar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(528, 165);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(546, 212);
            this.MinimumSize = new System.Drawing.Size(546, 212);
            this.Name = "Validar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Validar";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
