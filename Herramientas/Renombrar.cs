/*
 * Copies electronic invoice XML files from a chosen folder tree into one destination folder, each
 * under a name built from values read inside the XML. A matching PDF beside an XML file is copied
 * under the same name. The click handler reads the two folder boxes and the two check boxes, then
 * runs one of three copy routines. All three walk the tree the same way and differ only in the
 * reader that builds the name. Each built name is passed through NombreArchivoDestino before any
 * copy. The two check box handlers keep at most one naming option selected at a time.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;


namespace Herramientas
{
    /// <summary>
    /// The form keeps no state of its own between runs; every run reads the text boxes and check
    /// boxes at the moment of the click.
    /// </summary>
    public class Renombrar : Form
    {
        #region Constructor despliegue de formulario en disco duro
        public Renombrar()
        {
            InitializeComponent();            
        }
        #endregion
        #region Boton de ruta de donde renombrar las facturas
        /// <summary>
        /// txtUbicadas is read-only in the designer, so this dialog is the only way to fill it;
        /// cancelling the dialog keeps the previous path.
        /// </summary>
        void btnUbicadas_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fldDlg = new FolderBrowserDialog())
            {
                if (fldDlg.ShowDialog() == DialogResult.OK)
                {
                    txtUbicadas.Text = fldDlg.SelectedPath;
                }
            }
        }
        #endregion
        #region Boton de ruta de donde guardar las facturas
        /// <summary>
        /// Same pattern for the read-only destination box, txtGuardar.
        /// </summary>
        void btnGuardar_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fldDlg = new FolderBrowserDialog())
            {
                if (fldDlg.ShowDialog() == DialogResult.OK)
                {
                    txtGuardar.Text = fldDlg.SelectedPath;
                }
            }
        }
        #endregion
        #region Boton de renombrar las facturas
        void btnRenombrar_Click(object sender, EventArgs e)
        {
            // Trimming means a path made only of spaces counts as empty and gets the warning below
            // instead of a run.
            string pathOrigen = txtUbicadas.Text.Trim();
            string pathDestino = txtGuardar.Text.Trim();
            if (pathOrigen != "" && pathDestino != "")
            {
                // With neither box checked, the RFC_UUID name is used. The boxes clear each
                // other, so at most one is checked.
                if (chkFormato.Checked == false && chkFormato2.Checked == false)
                    Ejecutar(pathOrigen, pathDestino);
                else
                {
                    // chkFormato selects the RFC, folio and date name; chkFormato2 selects
                    // RFC_Folio_UUID.
                    if (chkFormato.Checked)
                        EjecutarConFormato(pathOrigen, pathDestino);
                    else
                        EjecutarConFormato2(pathOrigen, pathDestino);
                }                       
            }
            else
            {
                MessageBox.Show("Favor de llenar todos los campos");
            }
        }
        /// <summary>
        /// Copies each XML file under an RFC_UUID name from traerInformacion, first in the source
        /// folder and then in every folder below it, and brings along a same-named PDF if one
        /// exists. The first exception from reading, naming or copying ends the whole run. Files
        /// already copied stay in the destination.
        /// </summary>
        void Ejecutar(string pathUbicar, string pathGuardar)
        {
            try
            {
                // Only the top level of the source is searched here; nested folders are handled by
                // the loop below.
                foreach (string Xml in Directory.EnumerateFiles(pathUbicar, "*.xml"))
                {
                    string[] arrArchivo = Xml.Split(@"\".ToCharArray());
                    string NombreArchivo = arrArchivo[arrArchivo.Count() - 1];
                    // The name comes from the file's contents, not from its original name, and the
                    // check throws when it holds a path or drive separator. Example: RFC
                    // AAA010101AAA with UUID U gives AAA010101AAA_U.xml.
                    string FacturaNombre = NombreArchivoDestino(traerInformacion(Xml) + ".xml");
                    
                    // Overwrite is on, so two invoices that produce the same name leave only the
                    // one copied last.
                    System.IO.File.Copy(Xml, pathGuardar + "\\" + FacturaNombre, true);
                    
                    // The PDF is looked for in the same folder under the same base name.
                    // "factura.xml" becomes "factura.pdf" and "FACTURA.XML" becomes "FACTURA.PDF".
                    // A missing PDF is skipped without error.
                    if (File.Exists(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF")))
                    {
                        // The PDF gets the XML's new name with .pdf in place of .xml.
                        System.IO.File.Copy(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF"), pathGuardar + "\\" + FacturaNombre.Replace(".xml", ".pdf"), true);
                    }                     
                    
                }
                // AllDirectories returns every nested folder in one list, taken once before this
                // loop. Each folder is searched only at its top level, so together with the loop
                // above every folder in the tree is visited exactly once.
                string[] directorios = Directory.GetDirectories(pathUbicar, "*", SearchOption.AllDirectories);

                for (int ido = 0; ido < directorios.Count(); ido++)
                {
                    foreach (string Xml in System.IO.Directory.EnumerateFiles(directorios[ido], "*.xml"))
                    {
                        string[] arrArchivo = Xml.Split(@"\".ToCharArray());
                        string NombreArchivo = arrArchivo[arrArchivo.Count() - 1];
                        string FacturaNombre = NombreArchivoDestino(traerInformacion(Xml) + ".xml");
                        
                        File.Copy(Xml, pathGuardar + "\\" + FacturaNombre, true);

                        if (File.Exists(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF")))
                        {
                            File.Copy(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF"), pathGuardar + "\\" + FacturaNombre.Replace(".xml", ".pdf"), true);
                        }
                    }                   
                }

                // Shown only when every file was copied without an exception.
                MessageBox.Show("Proceso terminado satisfactoriamente");
            }
            catch (Exception ex)
            {
                // The wrapped message from the name readers arrives here as "Error: " plus the
                // inner message.
                MessageBox.Show("Hubo un error al intentar realizar las operaciones, por favor comuniquese con el proveedor. Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Same walk, PDF pairing, overwrite and stop-on-first-error behaviour as Ejecutar. Names
        /// come from traerInformacionNuevoFormato as RFC, folio and date.
        /// </summary>
        void EjecutarConFormato(string pathUbicar, string pathGuardar)
        {
            string archivoError = "";
            try
            {                
                foreach (string Xml in System.IO.Directory.EnumerateFiles(pathUbicar, "*.xml"))
                {
                    string[] arrArchivo = Xml.Split(@"\".ToCharArray());
                    string NombreArchivo = arrArchivo[arrArchivo.Count() - 1];
                    string FacturaNombre = NombreArchivoDestino(traerInformacionNuevoFormato(Xml) + ".xml");
                    archivoError = Xml;                    
                    System.IO.File.Copy(Xml, pathGuardar + "\\" + FacturaNombre, true);
                    
                    if(System.IO.File.Exists(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF")))
                    {
                        System.IO.File.Copy(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF"), pathGuardar + "\\" + FacturaNombre.Replace(".xml", ".pdf"), true);
                    }                        
                }
                string[] directorios = Directory.GetDirectories(pathUbicar, "*", SearchOption.AllDirectories);

                for (int ido = 0; ido < directorios.Count(); ido++)
                {
                    foreach (string Xml in System.IO.Directory.EnumerateFiles(directorios[ido], "*.xml"))
                    {
                        string[] arrArchivo = Xml.Split(@"\".ToCharArray());
                        string NombreArchivo = arrArchivo[arrArchivo.Count() - 1];
                        string FacturaNombre = NombreArchivoDestino(traerInformacionNuevoFormato(Xml) + ".xml");
                        archivoError = Xml;
                        File.Copy(Xml, pathGuardar + "\\" + FacturaNombre, true);

                        if (File.Exists(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF")))
                        {
                            File.Copy(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF"), pathGuardar + "\\" + FacturaNombre.Replace(".xml", ".pdf"), true);
                        }
                    }
                }

                MessageBox.Show("Proceso terminado satisfactoriamente");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hubo un error al intentar realizar las operaciones, por favor comuniquese con el proveedor. Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Same walk and error handling as Ejecutar. Names come from traerInformacionNuevoFormato2
        /// as RFC_Folio_UUID.
        /// </summary>
        void EjecutarConFormato2(string pathUbicar, string pathGuardar)
        {
            string archivoError = "";
            try
            {
                foreach (string Xml in System.IO.Directory.EnumerateFiles(pathUbicar, "*.xml"))
                {
                    string[] arrArchivo = Xml.Split(@"\".ToCharArray());
                    string NombreArchivo = arrArchivo[arrArchivo.Count() - 1];
                    string FacturaNombre = NombreArchivoDestino(traerInformacionNuevoFormato2(Xml) + ".xml");
                    archivoError = Xml;
                    System.IO.File.Copy(Xml, pathGuardar + "\\" + FacturaNombre, true);

                    if (File.Exists(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF")))
                    {
                        System.IO.File.Copy(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF"), pathGuardar + "\\" + FacturaNombre.Replace(".xml", ".pdf"), true);
                    }
                }
                string[] directorios = Directory.GetDirectories(pathUbicar, "*", SearchOption.AllDirectories);

                for (int ido = 0; ido < directorios.Count(); ido++)
                {
                    foreach (string Xml in System.IO.Directory.EnumerateFiles(directorios[ido], "*.xml"))
                    {
                        string[] arrArchivo = Xml.Split(@"\".ToCharArray());
                        string NombreArchivo = arrArchivo[arrArchivo.Count() - 1];
                        string FacturaNombre = NombreArchivoDestino(traerInformacionNuevoFormato2(Xml) + ".xml");
                        archivoError = Xml;
                        File.Copy(Xml, pathGuardar + "\\" + FacturaNombre, true);

                        if (File.Exists(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF")))
                        {
                            File.Copy(Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF"), pathGuardar + "\\" + FacturaNombre.Replace(".xml", ".pdf"), true);
                        }
                    }
                }

                MessageBox.Show("Proceso terminado satisfactoriamente");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hubo un error al intentar realizar las operaciones, por favor comuniquese con el proveedor. Error: " + ex.Message);
            }
        }
        #endregion
        #region Metodos
        /// <summary>
        /// Streams the XML and returns the issuer RFC and the stamp UUID joined by an underscore.
        /// Nombre is read and shortened but is not part of the result.
        /// </summary>
        string traerInformacion(string Archivo)
        {
            string Rfc = "";
            string Nombre = "";
            string FacturaUUID = "";
            string FacturaNombre = "";
            try
            {
                if (Archivo != "")
                {
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(Archivo))
                    {
                        // reader.Name is the prefixed name, so the cases below match only when the
                        // file uses the literal prefixes cfdi and tfd. If an element occurs more
                        // than once, the last one read wins.
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.IsStartElement())
                            {
                                // Get element name and switch on it.
                                switch (reader.Name)
                                {
                                    case "cfdi:Emisor":
                                        // The lowercase attribute is tried first, then the
                                        // capitalised one. If neither exists the value is null.
                                        Rfc = reader["rfc"] == null ? reader["Rfc"] : reader["rfc"];
                                        Nombre = reader["nombre"] == null ? reader["Nombre"] : reader["nombre"];
                                        break;
                                    case "tfd:TimbreFiscalDigital":
                                        // If the stamp element is absent, FacturaUUID stays an
                                        // empty string.
                                        FacturaUUID = reader["UUID"];
                                        break;
                                }
                            }
                        }
                        reader.Close();
                    }
                }
                if (!String.IsNullOrEmpty(Nombre))
                {
                    Nombre = Nombre.Replace(" ", "");
                    if (Nombre.Length > 10)
                        Nombre = Nombre.Substring(0, 10);
                    else
                        Nombre = Nombre.Substring(0, Nombre.Length);
                }
                else
                    Nombre = "";
                // Null parts concatenate as empty. A file without an issuer RFC yields "_U", and
                // one without a stamp yields "AAA010101AAA_".
                FacturaNombre = Rfc + "_" + FacturaUUID;
            }
            catch (Exception ex)
            {
                // Any read or parse failure is rethrown as a plain Exception whose message starts
                // with "Error: ", which the calling routine shows.
                throw new Exception("Error: " + ex.Message);
            }

            return FacturaNombre;
        }
        /// <summary>
        /// Reads the folio and date from cfdi:Comprobante and the RFC from cfdi:Emisor. From these
        /// it builds "RFC  F  folio  dd-MM-yy", with two spaces around F and before the date.
        /// </summary>
        string traerInformacionNuevoFormato(string Archivo)
        {
            string Rfc = "";
            string Folio = "";
            string Fecha = "";
            string FacturaNombre = "";
            try
            {
                if (Archivo != "")
                {
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(Archivo))
                    {
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.IsStartElement())
                            {
                                // Get element name and switch on it.
                                switch (reader.Name)
                                {
                                    case "cfdi:Comprobante":
                                        Folio = reader["folio"] == null ? reader["Folio"] : reader["folio"];
                                        Fecha = reader["fecha"] == null ? reader["Fecha"] : reader["fecha"];
                                        break;
                                    case "cfdi:Emisor":
                                        Rfc = reader["rfc"] == null ? reader["Rfc"] : reader["rfc"];                                        
                                        break;
                                }
                            }
                        }
                        reader.Close();
                    }
                }



                // With no date attribute this stays DateTime.MinValue, which formats as 01-01-01.
                DateTime dtFecha = new DateTime();
                // The text is parsed with the current culture's rules. Text that cannot be parsed
                // throws and ends the run through the catch below.
                if(!String.IsNullOrEmpty(Fecha))
                    dtFecha = Convert.ToDateTime(Fecha);
                
                // "@" is dropped, and both slashes become "-" so the folio cannot add path
                // separators. Example: RFC AAA010101AAA, folio "A/12@", date 2021-03-05 gives
                // "AAA010101AAA  F  A-12  05-03-21". Without a folio the result is "AAA010101AAA
                // F  05-03-21".
                if(!String.IsNullOrEmpty(Folio))
                    FacturaNombre = Rfc + "  F  " + Folio.Replace("@", "").Replace("/", "-").Replace("\\", "-") + "  " + dtFecha.ToString("dd-MM-yy");                
                else
                    FacturaNombre = Rfc + "  F  " + dtFecha.ToString("dd-MM-yy");
            }
            catch (Exception ex)
            {
                throw new Exception("Error: " + ex.Message);
            }

            return FacturaNombre;
        }


        /// <summary>
        /// Reads the folio from cfdi:Comprobante, the RFC from cfdi:Emisor and the UUID from
        /// tfd:TimbreFiscalDigital, and joins them with underscores.
        /// </summary>
        string traerInformacionNuevoFormato2(string Archivo)
        {           
            string Rfc = "";
            string Folio = "";
            string FacturaUUID = "";
            string FacturaNombre = "";
            try
            {
                if (Archivo != "")
                {
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(Archivo))
                    {
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.IsStartElement())
                            {
                                // Get element name and switch on it.
                                switch (reader.Name)
                                {
                                    case "cfdi:Comprobante":
                                        Folio = reader["folio"] == null ? reader["Folio"] : reader["folio"];                                        
                                        break;
                                    case "cfdi:Emisor":
                                        Rfc = reader["rfc"] == null ? reader["Rfc"] : reader["rfc"];
                                        break;
                                    case "tfd:TimbreFiscalDigital":
                                        FacturaUUID = reader["UUID"];
                                        break;
                                }
                            }
                        }
                        reader.Close();
                    }
                }

                // Folio becomes null when the Comprobante element has neither attribute. The space
                // keeps the Replace calls below from throwing, and it gives names like
                // "AAA010101AAA_ _U".
                if (Folio == null)
                    Folio = " ";

                // Example: RFC AAA010101AAA, folio "B\7", UUID U gives "AAA010101AAA_B-7_U".
                FacturaNombre = Rfc + "_" + Folio.Replace("@", "").Replace("/", "-").Replace("\\", "-") + "_" + FacturaUUID;
            }
            catch (Exception ex)
            {
                throw new Exception("Error: " + ex.Message);
            }

            return FacturaNombre;
        }

        /// <summary>
        /// Rejects any built name containing the directory, alternate directory or volume
        /// separator. On Windows these are '\', '/' and ':', which keeps each copy directly inside
        /// the destination folder. The IOException ends the current run through its catch.
        /// </summary>
        private static string NombreArchivoDestino(string nombre)
        {
            if (nombre.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar }) >= 0)
                throw new IOException("Nombre de archivo no valido: " + nombre);
            return nombre;
        }
        #endregion

        /// <summary>
        /// Unhooks the other box's handler before clearing it. Otherwise clearing a checked
        /// chkFormato2 would run chkFormato2_CheckedChanged, which would clear the chkFormato the
        /// user just checked. The handler is reattached right after, so later clicks on chkFormato2
        /// still clear this box.
        /// </summary>
        private void chkFormato_CheckedChanged(object sender, EventArgs e)
        {
            chkFormato2.CheckedChanged -= new EventHandler(chkFormato2_CheckedChanged);
            chkFormato2.Checked = false;
            chkFormato2.CheckedChanged += new EventHandler(chkFormato2_CheckedChanged);
        }

        /// <summary>
        /// Mirror of chkFormato_CheckedChanged: unhooks, clears chkFormato and rehooks, so checking
        /// this box does not cancel itself.
        /// </summary>
        private void chkFormato2_CheckedChanged(object sender, EventArgs e)
        {
            chkFormato.CheckedChanged -= new EventHandler(chkFormato_CheckedChanged);
            chkFormato.Checked = false;
            chkFormato.CheckedChanged += new EventHandler(chkFormato_CheckedChanged);
        }


        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkFormato2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkFormato;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtGuardar;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtUbicadas;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnRenombrar;
        private System.Windows.Forms.Button btnGuardar;
        private System.Windows.Forms.Button btnUbicadas;
        /// <summary>
        /// InitializeComponent never assigns this field, so it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            // With components still null, this block is skipped and only the base Form disposal
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Renombrar));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnRenombrar = new System.Windows.Forms.Button();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.btnUbicadas = new System.Windows.Forms.Button();
            this.chkFormato2 = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkFormato = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtGuardar = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtUbicadas = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnRenombrar);
            this.groupBox1.Controls.Add(this.btnGuardar);
            this.groupBox1.Controls.Add(this.btnUbicadas);
            this.groupBox1.Controls.Add(this.chkFormato2);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.chkFormato);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtGuardar);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtUbicadas);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(573, 487);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Renombrar facturas por RFC y UUID";
            // 
            // btnRenombrar
            // 
            this.btnRenombrar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnRenombrar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRenombrar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRenombrar.ForeColor = System.Drawing.Color.White;
            this.btnRenombrar.Location = new System.Drawing.Point(204, 405);
            this.btnRenombrar.Name = "btnRenombrar";
            this.btnRenombrar.Size = new System.Drawing.Size(119, 59);
            this.btnRenombrar.TabIndex = 54;
            this.btnRenombrar.Text = "Renombrar";
            this.btnRenombrar.UseVisualStyleBackColor = true;
            this.btnRenombrar.Click += new System.EventHandler(this.btnRenombrar_Click);
            // 
            // btnGuardar
            // 
            this.btnGuardar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnGuardar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGuardar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGuardar.ForeColor = System.Drawing.Color.White;
            this.btnGuardar.Location = new System.Drawing.Point(475, 141);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(75, 33);
            this.btnGuardar.TabIndex = 53;
            this.btnGuardar.Text = "Buscar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // btnUbicadas
            // 
            this.btnUbicadas.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnUbicadas.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUbicadas.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUbicadas.ForeColor = System.Drawing.Color.White;
            this.btnUbicadas.Location = new System.Drawing.Point(475, 48);
            this.btnUbicadas.Name = "btnUbicadas";
            this.btnUbicadas.Size = new System.Drawing.Size(75, 33);
            this.btnUbicadas.TabIndex = 52;
            this.btnUbicadas.Text = "Buscar";
            this.btnUbicadas.UseVisualStyleBackColor = true;
            this.btnUbicadas.Click += new System.EventHandler(this.btnUbicadas_Click);
            // 
            // chkFormato2
            // 
            this.chkFormato2.AutoSize = true;
            this.chkFormato2.Location = new System.Drawing.Point(11, 360);
            this.chkFormato2.Margin = new System.Windows.Forms.Padding(4);
            this.chkFormato2.Name = "chkFormato2";
            this.chkFormato2.Size = new System.Drawing.Size(539, 38);
            this.chkFormato2.TabIndex = 51;
            this.chkFormato2.Text = "Formato: RFC_Folio_UUID\r\nEjemplo: ABCD010101ABC_1234_A00B00C0-A00B-AA0B-A00B-A0B0" +
    "0000C0D0";
            this.chkFormato2.UseVisualStyleBackColor = true;
            this.chkFormato2.CheckedChanged += new System.EventHandler(this.chkFormato2_CheckedChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(7, 320);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(461, 36);
            this.label4.TabIndex = 50;
            this.label4.Text = "Renombrar facturas con el formato RFC_Folio_FolioFiscal, marque la siguiente casi" +
    "lla";
            // 
            // chkFormato
            // 
            this.chkFormato.AutoSize = true;
            this.chkFormato.Location = new System.Drawing.Point(12, 262);
            this.chkFormato.Margin = new System.Windows.Forms.Padding(4);
            this.chkFormato.Name = "chkFormato";
            this.chkFormato.Size = new System.Drawing.Size(323, 38);
            this.chkFormato.TabIndex = 49;
            this.chkFormato.Text = "Formato: RFC Folio Fecha\r\nEjemplo: ABCD12345678EFG  12  01-01-2000";
            this.chkFormato.UseVisualStyleBackColor = true;
            this.chkFormato.CheckedChanged += new System.EventHandler(this.chkFormato_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 222);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(461, 36);
            this.label1.TabIndex = 48;
            this.label1.Text = "Si desea renombrar las facturas con el formato RFC Proveedor Folio Fecha (formato" +
    " dd-mm-aa), marque la siguiente casilla";
            // 
            // txtGuardar
            // 
            this.txtGuardar.Location = new System.Drawing.Point(11, 146);
            this.txtGuardar.Margin = new System.Windows.Forms.Padding(4);
            this.txtGuardar.Name = "txtGuardar";
            this.txtGuardar.ReadOnly = true;
            this.txtGuardar.Size = new System.Drawing.Size(456, 22);
            this.txtGuardar.TabIndex = 43;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 127);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(460, 17);
            this.label3.TabIndex = 41;
            this.label3.Text = "Seleccione en donde se guardaran las facturas: (No elija la misma ruta)";
            // 
            // txtUbicadas
            // 
            this.txtUbicadas.Location = new System.Drawing.Point(12, 53);
            this.txtUbicadas.Margin = new System.Windows.Forms.Padding(4);
            this.txtUbicadas.Name = "txtUbicadas";
            this.txtUbicadas.ReadOnly = true;
            this.txtUbicadas.Size = new System.Drawing.Size(456, 22);
            this.txtUbicadas.TabIndex = 39;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 33);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(258, 17);
            this.label2.TabIndex = 38;
            this.label2.Text = "Seleccione estan ubicadas las facturas:";
            // 
            // Renombrar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(573, 487);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Renombrar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Renombrar";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
