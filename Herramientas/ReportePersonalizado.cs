/*
 * Builds a table from a folder tree of XML receipts. Buscar lists every element.attribute pair of
 * a template XML, and the user moves the wanted pairs into lstSeleccionadas and orders them; that
 * list is both the header row and the column order. Generar reads the template's TipoDeComprobante
 * again and walks every *.xml under the chosen folder. It skips unparsable files and other types
 * and takes one row per receipt through valor. escribirReporte then writes xls through CrearExcel,
 * csv or tab-separated text, chosen by the save dialog's filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Herramientas
{
    /// <summary>
    /// Report of chosen columns over a folder of receipts, as mostrar_ayudaPanel explains: the
    /// columns come from a template XML (element.attribute), and only receipts whose
    /// TipoDeComprobante equals the template's are reported.
    /// </summary>
    public class ReportePersonalizado : Form
    {
        public ReportePersonalizado()
        {
            InitializeComponent();
        }

        private void btnSeleccionar_Click(object sender, EventArgs e)
        {
            OpenFileDialog archivo = new OpenFileDialog();
            archivo.Title = "Seleccione la plantilla";
            archivo.Filter = "Archivo xml|*.xml";

            if (archivo.ShowDialog() == DialogResult.OK)
                txtPlantilla.Text = archivo.FileName;
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            if (txtPlantilla.Text.Trim() == "")
            {
                MessageBox.Show("Debe seleccionar la plantilla primero");
                return;
            }

            XmlDocument plantilla = cargar(txtPlantilla.Text.Trim());
            if (plantilla == null)
            {
                MessageBox.Show("La plantilla no es un archivo XML valido");
                return;
            }

            // Both lists are emptied, so loading a new template drops any earlier selection.
            lstColumnas.Items.Clear();
            lstSeleccionadas.Items.Clear();

            // "*" yields every element in document order, so columns appear where they first
            // occur. Repeated elements collapse into one entry; for example, several cfdi:Concepto
            // nodes each with Importe give one "cfdi:Concepto.Importe".
            foreach (XmlElement elemento in plantilla.GetElementsByTagName("*"))
            {
                foreach (XmlAttribute atributo in elemento.Attributes)
                {
                    string columna = elemento.Name + "." + atributo.Name;
                    // Namespace declarations are left out: prefixed ones such as xmlns:cfdi by
                    // Prefix, the default one by Name.
                    if (atributo.Prefix != "xmlns" && atributo.Name != "xmlns" && !lstColumnas.Items.Contains(columna))
                        lstColumnas.Items.Add(columna);
                }
            }
        }

        private void btnAgregar_Click(object sender, EventArgs e)
        {
            // A column already chosen is refused, so each column appears at most once in the
            // report.
            if (lstColumnas.SelectedItem != null && !lstSeleccionadas.Items.Contains(lstColumnas.SelectedItem))
                lstSeleccionadas.Items.Add(lstColumnas.SelectedItem);
        }

        private void btnQuitar_Click(object sender, EventArgs e)
        {
            if (lstSeleccionadas.SelectedItem != null)
                lstSeleccionadas.Items.Remove(lstSeleccionadas.SelectedItem);
        }

        private void btnSubir_Click(object sender, EventArgs e)
        {
            moverColumna(-1);
        }

        private void btnBajar_Click(object sender, EventArgs e)
        {
            moverColumna(1);
        }

        private void moverColumna(int desplazamiento)
        {
            int indice = lstSeleccionadas.SelectedIndex;
            int nuevo = indice + desplazamiento;

            // Moves out of range are ignored. With 3 items, moving index 2 down gives 3, which is
            // not below 3, so nothing happens; the same holds when no item is selected (-1).
            if (indice < 0 || nuevo < 0 || nuevo >= lstSeleccionadas.Items.Count)
                return;

            object columna = lstSeleccionadas.Items[indice];
            lstSeleccionadas.Items.RemoveAt(indice);
            lstSeleccionadas.Items.Insert(nuevo, columna);
            // The moved item is selected again, so repeated clicks keep moving the same column.
            lstSeleccionadas.SelectedIndex = nuevo;
        }

        private void btnRuta_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fldDlg = new FolderBrowserDialog())
            {
                if (fldDlg.ShowDialog() == DialogResult.OK)
                    txtRuta.Text = fldDlg.SelectedPath;
            }
        }

        private void btnAyuda_Click(object sender, EventArgs e)
        {
            // mostrar_ayudaPanel writes its page into a WebBrowser. Mono has no browser engine: the
            // page fails to load, the help form is disposed as it opens, and after that no dialog
            // of the report form shows any more. So there the help is not opened.
            if (Type.GetType("Mono.Runtime") != null)
            {
                MessageBox.Show("La ayuda no esta disponible en este equipo");
                return;
            }

            mostrar_ayudaPanel ayuda = new mostrar_ayudaPanel();
            ayuda.ShowDialog();
        }

        /// <summary>
        /// The inputs are checked in order (template, columns, folder), and only the first one
        /// missing is reported.
        /// </summary>
        private void btnGenerar_Click(object sender, EventArgs e)
        {
            if (txtPlantilla.Text.Trim() == "")
            {
                MessageBox.Show("Debe seleccionar la plantilla primero");
                return;
            }
            if (lstSeleccionadas.Items.Count == 0)
            {
                MessageBox.Show("Debe seleccionar al menos una columna");
                return;
            }
            if (txtRuta.Text.Trim() == "")
            {
                MessageBox.Show("Debe seleccionar la ruta de los comprobantes primero");
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Archivo xls|*.xls|Archivo csv|*.csv|Archivo txt|*.txt";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.Title = "Seleccione en donde desea guardar el reporte";

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                // The columns are read once; the same list becomes the header row filas[0] and the
                // lookup order for every receipt.
                List<string> columnas = lstSeleccionadas.Items.Cast<string>().ToList();
                string tipo = tipoDeComprobante(cargar(txtPlantilla.Text.Trim()));
                List<List<string>> filas = new List<List<string>>();
                filas.Add(columnas);

                // AllDirectories takes in subfolders. A template that lies inside the folder is
                // reported too when its type matches.
                foreach (string archivo in Directory.GetFiles(txtRuta.Text.Trim(), "*.xml", SearchOption.AllDirectories))
                {
                    XmlDocument comprobante = cargar(archivo);
                    // The match is exact and case-sensitive, so a template "I" skips a receipt
                    // "P". A root with neither attribute gives "", so such files match a template
                    // that also lacks it.
                    if (comprobante == null || tipoDeComprobante(comprobante) != tipo)
                        continue;

                    // There is one cell per chosen column; a missing value is an empty cell, so
                    // the columns stay aligned.
                    filas.Add(columnas.Select(columna => valor(comprobante, columna)).ToList());
                }

                // FilterIndex starts at 1, which matches the numbering of the formats in
                // escribirReporte.
                escribirReporte(saveFileDialog.FileName, saveFileDialog.FilterIndex, filas);
                MessageBox.Show("Reporte generado satisfactoriamente");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hubo un error al intentar generar el reporte. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// A file that is not XML is left out of the report.
        /// </summary>
        private XmlDocument cargar(string archivo)
        {
            try
            {
                XmlDocument documento = new XmlDocument();
                // Only malformed XML gives null. Other errors, such as an unreadable file, reach
                // the caller.
                documento.Load(archivo);
                return documento;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private string tipoDeComprobante(XmlDocument comprobante)
        {
            XmlElement raiz = comprobante.DocumentElement;
            // Either spelling of the root attribute is accepted; the upper-case one wins when both
            // are present. With neither present the result is "", since GetAttribute returns an
            // empty string.
            return raiz.HasAttribute("TipoDeComprobante") ? raiz.GetAttribute("TipoDeComprobante") : raiz.GetAttribute("tipoDeComprobante");
        }

        /// <summary>
        /// The attribute of the first element of that name that has it; empty when none has it.
        /// </summary>
        private string valor(XmlDocument comprobante, string columna)
        {
            // Splitting at the last dot turns "cfdi:Emisor.Rfc" into element "cfdi:Emisor" and
            // attribute "Rfc". The entries come from Buscar, so a dot is always present.
            int punto = columna.LastIndexOf('.');
            string atributo = columna.Substring(punto + 1);
            // The name is matched as written, prefix included. Only the first element that has the
            // attribute counts, so for repeated elements the later values are not reported.
            XmlElement elemento = comprobante.GetElementsByTagName(columna.Substring(0, punto)).Cast<XmlElement>().FirstOrDefault(e => e.HasAttribute(atributo));
            return elemento == null ? "" : elemento.GetAttribute(atributo);
        }

        /// <summary>
        /// Format by the save dialog's filter: 1 xls (CrearExcel), 2 csv, 3 txt (tab separated).
        /// </summary>
        private void escribirReporte(string archivo, int formato, List<List<string>> filas)
        {
            // FileMode.Create overwrites an existing file.
            using (FileStream outputStream = new FileStream(archivo, FileMode.Create))
            {
                if (formato == 1)
                {
                    // Cells go to their list positions, so row 0 is the header; CrearExcel cuts
                    // each text to 255 bytes.
                    CrearExcel ce = new CrearExcel(outputStream);
                    ce.BeginWrite();
                    for (int fila = 0; fila < filas.Count; fila++)
                        for (int columna = 0; columna < filas[fila].Count; columna++)
                            ce.WriteCell(fila, columna, filas[fila][columna]);
                    ce.EndWrite();
                }
                else
                {
                    // Disposing the writer also closes outputStream; the text is written as UTF-8
                    // without a byte-order mark.
                    using (StreamWriter sw = new StreamWriter(outputStream))
                    {
                        foreach (List<string> fila in filas)
                        {
                            // CSV quotes every field and doubles the quotes inside it, so a"b
                            // becomes "a""b". The tab format writes the values unquoted.
                            if (formato == 2)
                                sw.WriteLine(string.Join(",", fila.Select(v => "\"" + v.Replace("\"", "\"\"") + "\"")));
                            else
                                sw.WriteLine(string.Join("\t", fila));
                        }
                    }
                }
            }
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPlantilla;
        private System.Windows.Forms.Button btnSeleccionar;
        private System.Windows.Forms.Button btnBuscar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lstColumnas;
        private System.Windows.Forms.Button btnAgregar;
        private System.Windows.Forms.Button btnQuitar;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ListBox lstSeleccionadas;
        private System.Windows.Forms.Button btnSubir;
        private System.Windows.Forms.Button btnBajar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtRuta;
        private System.Windows.Forms.Button btnRuta;
        private System.Windows.Forms.Button btnGenerar;
        private System.Windows.Forms.Button btnAyuda;

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Both path boxes are read-only, so the paths can be set only through the dialogs.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPlantilla = new System.Windows.Forms.TextBox();
            this.btnSeleccionar = new System.Windows.Forms.Button();
            this.btnBuscar = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lstColumnas = new System.Windows.Forms.ListBox();
            this.btnAgregar = new System.Windows.Forms.Button();
            this.btnQuitar = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lstSeleccionadas = new System.Windows.Forms.ListBox();
            this.btnSubir = new System.Windows.Forms.Button();
            this.btnBajar = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtRuta = new System.Windows.Forms.TextBox();
            this.btnRuta = new System.Windows.Forms.Button();
            this.btnGenerar = new System.Windows.Forms.Button();
            this.btnAyuda = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnAyuda);
            this.groupBox1.Controls.Add(this.btnGenerar);
            this.groupBox1.Controls.Add(this.btnRuta);
            this.groupBox1.Controls.Add(this.txtRuta);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.btnBajar);
            this.groupBox1.Controls.Add(this.btnSubir);
            this.groupBox1.Controls.Add(this.lstSeleccionadas);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btnQuitar);
            this.groupBox1.Controls.Add(this.btnAgregar);
            this.groupBox1.Controls.Add(this.lstColumnas);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnBuscar);
            this.groupBox1.Controls.Add(this.btnSeleccionar);
            this.groupBox1.Controls.Add(this.txtPlantilla);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(730, 520);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Crear Reporte Personalizado";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 33);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(380, 17);
            this.label1.TabIndex = 30;
            this.label1.Text = "Seleccione la plantilla (archivo XML de un comprobante):";
            // 
            // txtPlantilla
            // 
            this.txtPlantilla.Location = new System.Drawing.Point(12, 53);
            this.txtPlantilla.Margin = new System.Windows.Forms.Padding(4);
            this.txtPlantilla.Name = "txtPlantilla";
            this.txtPlantilla.ReadOnly = true;
            this.txtPlantilla.Size = new System.Drawing.Size(456, 22);
            this.txtPlantilla.TabIndex = 31;
            // 
            // btnSeleccionar
            // 
            this.btnSeleccionar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnSeleccionar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSeleccionar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSeleccionar.ForeColor = System.Drawing.Color.White;
            this.btnSeleccionar.Location = new System.Drawing.Point(475, 48);
            this.btnSeleccionar.Name = "btnSeleccionar";
            this.btnSeleccionar.Size = new System.Drawing.Size(110, 33);
            this.btnSeleccionar.TabIndex = 32;
            this.btnSeleccionar.Text = "Seleccionar";
            this.btnSeleccionar.UseVisualStyleBackColor = true;
            this.btnSeleccionar.Click += new System.EventHandler(this.btnSeleccionar_Click);
            // 
            // btnBuscar
            // 
            this.btnBuscar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnBuscar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBuscar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuscar.ForeColor = System.Drawing.Color.White;
            this.btnBuscar.Location = new System.Drawing.Point(593, 48);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new System.Drawing.Size(110, 33);
            this.btnBuscar.TabIndex = 33;
            this.btnBuscar.Text = "Buscar";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 95);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 17);
            this.label2.TabIndex = 34;
            this.label2.Text = "Columnas disponibles";
            // 
            // lstColumnas
            // 
            this.lstColumnas.ItemHeight = 16;
            this.lstColumnas.Location = new System.Drawing.Point(12, 115);
            this.lstColumnas.Name = "lstColumnas";
            this.lstColumnas.Size = new System.Drawing.Size(300, 244);
            this.lstColumnas.TabIndex = 35;
            // 
            // btnAgregar
            // 
            this.btnAgregar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnAgregar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAgregar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAgregar.ForeColor = System.Drawing.Color.White;
            this.btnAgregar.Location = new System.Drawing.Point(320, 160);
            this.btnAgregar.Name = "btnAgregar";
            this.btnAgregar.Size = new System.Drawing.Size(40, 33);
            this.btnAgregar.TabIndex = 36;
            this.btnAgregar.Text = ">";
            this.btnAgregar.UseVisualStyleBackColor = true;
            this.btnAgregar.Click += new System.EventHandler(this.btnAgregar_Click);
            // 
            // btnQuitar
            // 
            this.btnQuitar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnQuitar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnQuitar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnQuitar.ForeColor = System.Drawing.Color.White;
            this.btnQuitar.Location = new System.Drawing.Point(320, 205);
            this.btnQuitar.Name = "btnQuitar";
            this.btnQuitar.Size = new System.Drawing.Size(40, 33);
            this.btnQuitar.TabIndex = 37;
            this.btnQuitar.Text = "<";
            this.btnQuitar.UseVisualStyleBackColor = true;
            this.btnQuitar.Click += new System.EventHandler(this.btnQuitar_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(364, 95);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(160, 17);
            this.label3.TabIndex = 38;
            this.label3.Text = "Columnas seleccionadas";
            // 
            // lstSeleccionadas
            // 
            this.lstSeleccionadas.ItemHeight = 16;
            this.lstSeleccionadas.Location = new System.Drawing.Point(368, 115);
            this.lstSeleccionadas.Name = "lstSeleccionadas";
            this.lstSeleccionadas.Size = new System.Drawing.Size(300, 244);
            this.lstSeleccionadas.TabIndex = 39;
            // 
            // btnSubir
            // 
            this.btnSubir.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnSubir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSubir.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSubir.ForeColor = System.Drawing.Color.White;
            this.btnSubir.Location = new System.Drawing.Point(675, 160);
            this.btnSubir.Name = "btnSubir";
            this.btnSubir.Size = new System.Drawing.Size(40, 33);
            this.btnSubir.TabIndex = 40;
            this.btnSubir.Text = "↑";
            this.btnSubir.UseVisualStyleBackColor = true;
            this.btnSubir.Click += new System.EventHandler(this.btnSubir_Click);
            // 
            // btnBajar
            // 
            this.btnBajar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnBajar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBajar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBajar.ForeColor = System.Drawing.Color.White;
            this.btnBajar.Location = new System.Drawing.Point(675, 205);
            this.btnBajar.Name = "btnBajar";
            this.btnBajar.Size = new System.Drawing.Size(40, 33);
            this.btnBajar.TabIndex = 41;
            this.btnBajar.Text = "↓";
            this.btnBajar.UseVisualStyleBackColor = true;
            this.btnBajar.Click += new System.EventHandler(this.btnBajar_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 375);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(380, 17);
            this.label4.TabIndex = 42;
            this.label4.Text = "Seleccione la ruta donde se encuentran los comprobantes:";
            // 
            // txtRuta
            // 
            this.txtRuta.Location = new System.Drawing.Point(12, 395);
            this.txtRuta.Margin = new System.Windows.Forms.Padding(4);
            this.txtRuta.Name = "txtRuta";
            this.txtRuta.ReadOnly = true;
            this.txtRuta.Size = new System.Drawing.Size(456, 22);
            this.txtRuta.TabIndex = 43;
            // 
            // btnRuta
            // 
            this.btnRuta.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnRuta.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRuta.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRuta.ForeColor = System.Drawing.Color.White;
            this.btnRuta.Location = new System.Drawing.Point(475, 390);
            this.btnRuta.Name = "btnRuta";
            this.btnRuta.Size = new System.Drawing.Size(140, 33);
            this.btnRuta.TabIndex = 44;
            this.btnRuta.Text = "Seleccionar ruta";
            this.btnRuta.UseVisualStyleBackColor = true;
            this.btnRuta.Click += new System.EventHandler(this.btnRuta_Click);
            // 
            // btnGenerar
            // 
            this.btnGenerar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnGenerar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGenerar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGenerar.ForeColor = System.Drawing.Color.White;
            this.btnGenerar.Location = new System.Drawing.Point(230, 440);
            this.btnGenerar.Name = "btnGenerar";
            this.btnGenerar.Size = new System.Drawing.Size(140, 59);
            this.btnGenerar.TabIndex = 45;
            this.btnGenerar.Text = "Generar Reporte";
            this.btnGenerar.UseVisualStyleBackColor = true;
            this.btnGenerar.Click += new System.EventHandler(this.btnGenerar_Click);
            // 
            // btnAyuda
            // 
            this.btnAyuda.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnAyuda.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAyuda.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAyuda.ForeColor = System.Drawing.Color.White;
            this.btnAyuda.Location = new System.Drawing.Point(390, 440);
            this.btnAyuda.Name = "btnAyuda";
            this.btnAyuda.Size = new System.Drawing.Size(119, 59);
            this.btnAyuda.TabIndex = 46;
            this.btnAyuda.Text = "Ayuda";
            this.btnAyuda.UseVisualStyleBackColor = true;
            this.btnAyuda.Click += new System.EventHandler(this.btnAyuda_Click);
            // 
            // ReportePersonalizado
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(730, 520);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportePersonalizado";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Crear Reporte Personalizado";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
