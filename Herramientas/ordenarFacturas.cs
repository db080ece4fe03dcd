/*
 * A WinForms window that runs one copy pass over a chosen origin tree. The two Buscar buttons fill
 * read-only text boxes through folder dialogs, and Ordenar passes both paths to Ejecutar, which
 * asks the overridable carpetaDestino for each XML's subfolder. leerComprobante parses the XML
 * once and returns the RFC along with the comprobante date, so a subclass can build folders from
 * either. Any exception ends the pass with a message box, and files copied before it stay where
 * they are.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Herramientas
{
    /// <summary>
    /// Copies every XML invoice under an origin folder, plus a PDF with the same base name when one
    /// exists, into a folder of the destination named after the issuer's RFC, keeping the file name.
    /// </summary>
    public class ordenarFacturas : Form
    {
        public ordenarFacturas()
        {
            InitializeComponent();
        }

        void btnUbicadas_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fldDlg = new FolderBrowserDialog())
            {
                if (fldDlg.ShowDialog() == DialogResult.OK)
                    txtUbicadas.Text = fldDlg.SelectedPath;
            }
        }

        void btnGuardar_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fldDlg = new FolderBrowserDialog())
            {
                if (fldDlg.ShowDialog() == DialogResult.OK)
                    txtGuardar.Text = fldDlg.SelectedPath;
            }
        }

        void btnOrdenar_Click(object sender, EventArgs e)
        {
            // Both boxes are read-only, so only the dialogs fill them. An empty box means no
            // folder was picked.
            string pathOrigen = txtUbicadas.Text.Trim();
            string pathDestino = txtGuardar.Text.Trim();

            if (pathOrigen != "" && pathDestino != "")
                Ejecutar(pathOrigen, pathDestino);
            else
                MessageBox.Show("Favor de llenar todos los campos");
        }

        void Ejecutar(string pathUbicar, string pathGuardar)
        {
            try
            {
                // The list is taken whole before copying, so copies made inside the origin are not
                // visited again.
                foreach (string Xml in Directory.GetFiles(pathUbicar, "*.xml", SearchOption.AllDirectories))
                {
                    // Without a cfdi:Emisor element the RFC stays "", and
                    // Path.Combine(pathGuardar, "") yields pathGuardar itself. That invoice then
                    // lands at the top of the destination.
                    string carpeta = Path.Combine(pathGuardar, carpetaDestino(Xml));
                    Directory.CreateDirectory(carpeta);
                    // Overwrite is on, so two invoices with the same file name from different
                    // origin subfolders that map to one folder leave only the later copy.
                    File.Copy(Xml, Path.Combine(carpeta, Path.GetFileName(Xml)), true);

                    // Example: C:\in\a.xml gives C:\in\a.pdf, and A.XML gives A.PDF. The PDF is
                    // copied only when that path exists.
                    string Pdf = Xml.Replace(".xml", ".pdf").Replace(".XML", ".PDF");
                    if (File.Exists(Pdf))
                        File.Copy(Pdf, Path.Combine(carpeta, Path.GetFileName(Pdf)), true);
                }

                MessageBox.Show("Proceso terminado satisfactoriamente");
            }
            catch (Exception ex)
            {
                // One failing file stops the loop at that point, and no later file is visited.
                MessageBox.Show("Hubo un error al intentar realizar las operaciones, por favor comuniquese con el proveedor. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The folder, relative to the destination, that receives the invoice.
        /// </summary>
        protected virtual string carpetaDestino(string Archivo)
        {
            return leerComprobante(Archivo, out DateTime fecha);
        }

        /// <summary>
        /// Returns the issuer's RFC and gives the comprobante's Fecha.
        /// </summary>
        protected string leerComprobante(string Archivo, out DateTime fecha)
        {
            string Rfc = "";
            string Fecha = "";
            using (XmlReader reader = XmlReader.Create(Archivo))
            {
                // The whole document is read, so if an element appears twice, the value from the
                // later one wins.
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        // reader.Name includes the prefix, so only elements written with the cfdi
                        // prefix match here.
                        switch (reader.Name)
                        {
                            case "cfdi:Comprobante":
                                // The lowercase attribute is tried first, then the capitalized
                                // one. If both are missing, Fecha becomes null.
                                Fecha = reader["fecha"] == null ? reader["Fecha"] : reader["fecha"];
                                break;
                            case "cfdi:Emisor":
                                Rfc = reader["rfc"] == null ? reader["Rfc"] : reader["rfc"];
                                break;
                        }
                    }
                }
            }
            // A null Fecha converts to DateTime.MinValue. When no Comprobante element was seen,
            // Fecha is still "", which throws FormatException, and Ejecutar reports it.
            fecha = Convert.ToDateTime(Fecha);
            return Rfc;
        }

        /// <summary>
        /// Protected so that subclasses can retitle the group box after InitializeComponent has
        /// run.
        /// </summary>
        protected System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtUbicadas;
        private System.Windows.Forms.Button btnUbicadas;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtGuardar;
        private System.Windows.Forms.Button btnGuardar;
        private System.Windows.Forms.Button btnOrdenar;

        #region Código generado por el Diseñador de Windows Forms

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtUbicadas = new System.Windows.Forms.TextBox();
            this.btnUbicadas = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtGuardar = new System.Windows.Forms.TextBox();
            this.btnGuardar = new System.Windows.Forms.Button();
            this.btnOrdenar = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnOrdenar);
            this.groupBox1.Controls.Add(this.btnGuardar);
            this.groupBox1.Controls.Add(this.btnUbicadas);
            this.groupBox1.Controls.Add(this.txtGuardar);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtUbicadas);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(573, 300);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ordenar facturas por RFC del emisor";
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
            // txtUbicadas
            // 
            this.txtUbicadas.Location = new System.Drawing.Point(12, 53);
            this.txtUbicadas.Margin = new System.Windows.Forms.Padding(4);
            this.txtUbicadas.Name = "txtUbicadas";
            this.txtUbicadas.ReadOnly = true;
            this.txtUbicadas.Size = new System.Drawing.Size(456, 22);
            this.txtUbicadas.TabIndex = 39;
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
            this.btnUbicadas.TabIndex = 40;
            this.btnUbicadas.Text = "Buscar";
            this.btnUbicadas.UseVisualStyleBackColor = true;
            this.btnUbicadas.Click += new System.EventHandler(this.btnUbicadas_Click);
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
            // txtGuardar
            // 
            this.txtGuardar.Location = new System.Drawing.Point(11, 146);
            this.txtGuardar.Margin = new System.Windows.Forms.Padding(4);
            this.txtGuardar.Name = "txtGuardar";
            this.txtGuardar.ReadOnly = true;
            this.txtGuardar.Size = new System.Drawing.Size(456, 22);
            this.txtGuardar.TabIndex = 42;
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
            this.btnGuardar.TabIndex = 43;
            this.btnGuardar.Text = "Buscar";
            this.btnGuardar.UseVisualStyleBackColor = true;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // btnOrdenar
            // 
            this.btnOrdenar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnOrdenar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOrdenar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOrdenar.ForeColor = System.Drawing.Color.White;
            this.btnOrdenar.Location = new System.Drawing.Point(204, 215);
            this.btnOrdenar.Name = "btnOrdenar";
            this.btnOrdenar.Size = new System.Drawing.Size(119, 59);
            this.btnOrdenar.TabIndex = 44;
            this.btnOrdenar.Text = "Ordenar";
            this.btnOrdenar.UseVisualStyleBackColor = true;
            this.btnOrdenar.Click += new System.EventHandler(this.btnOrdenar_Click);
            // 
            // ordenarFacturas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(573, 300);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ordenarFacturas";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ordenar Facturas";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
