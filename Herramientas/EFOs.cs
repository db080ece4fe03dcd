/*
 * Keeps the user's own list of RFCs in a read-only grid. Agregar inserts the trimmed, upper-cased
 * RFC and looks it up right away through validarRFC. Eliminar removes the RFC of the selected row,
 * and Validar repeats the lookup for every listed RFC. Each handler ends by reloading the grid
 * from DB.traerEFOs, so the grid shows what conn returns, never rows edited in place.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DataBase;

namespace Herramientas
{
    /// <summary>
    /// The user's own list of RFCs, checked against the SAT's 69-B list that the hub loads into
    /// the EFOs table.
    /// </summary>
    public class EFOs : Form
    {
        /// <summary>
        /// One conn instance is shared by every handler of the form.
        /// </summary>
        conn DB = new conn();

        public EFOs()
        {
            InitializeComponent();
        }

        private void EFOs_Load(object sender, EventArgs e)
        {
            // Runs on each load of the form, before the grid's first read in cargarLista.
            DB.crearTablaEFOs();
            cargarLista();
        }

        private void cargarLista()
        {
            // Rebinding replaces the whole source. The grid is read-only and allows no new rows,
            // so changes show only after this reload.
            dgvEFOs.DataSource = DB.traerEFOs();
        }

        private void btnAgregar_Click(object sender, EventArgs e)
        {
            // Trimming and upper-casing before the empty check means blank input is refused and "
            // abc123" and "ABC123" are the same RFC.
            string rfc = txtRFC.Text.Trim().ToUpper();

            if (rfc == "")
            {
                MessageBox.Show("Favor de llenar todos los campos");
                return;
            }

            try
            {
                // The insert comes first: if it throws, validarRFC is skipped and the text stays
                // in the box.
                DB.insertarDatoUsuario(rfc);
                validarRFC(rfc);
                txtRFC.Text = "";
            }
            catch (Exception ex)
            {
                // RFC is UNIQUE in EFOsUsuario, so a repeated RFC ends here.
                MessageBox.Show("El RFC ya se encuentra en la lista. Error: " + ex.Message);
            }

            // The grid is reloaded even when the insert failed.
            cargarLista();
        }

        private void btnEliminar_Click(object sender, EventArgs e)
        {
            // With no selected row nothing is deleted. The grid's RFC cell is the key passed to
            // conn.
            if (dgvEFOs.CurrentRow != null)
                DB.borrarDatoUsuario(dgvEFOs.CurrentRow.Cells["RFC"].Value.ToString());

            cargarLista();
        }

        private void btnValidar_Click(object sender, EventArgs e)
        {
            // The list is read once, and each RFC is then looked up on its own with validarRFC.
            foreach (DataRow row in DB.traerEFOs().Rows)
                validarRFC(row["RFC"].ToString());

            cargarLista();
            MessageBox.Show("Proceso terminado satisfactoriamente");
        }

        /// <summary>
        /// Found in the 69-B list: its name and situation are copied. Not found: an empty situation,
        /// which conn stores as "RFC no se encuentra en listas negras".
        /// </summary>
        private void validarRFC(string rfc)
        {
            // When conn returns several rows, only the first one is copied.
            DataTable dt = DB.validarEFO(rfc);

            if (dt.Rows.Count > 0)
                DB.actualizarDatoUsuario(rfc, dt.Rows[0]["Nombre"].ToString(), dt.Rows[0]["Situacion"].ToString());
            else
                DB.actualizarDatoUsuario(rfc, "", "");
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtRFC;
        private System.Windows.Forms.Button btnAgregar;
        private System.Windows.Forms.DataGridView dgvEFOs;
        private System.Windows.Forms.Button btnEliminar;
        private System.Windows.Forms.Button btnValidar;

        #region Código generado por el Diseñador de Windows Forms

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtRFC = new System.Windows.Forms.TextBox();
            this.btnAgregar = new System.Windows.Forms.Button();
            this.dgvEFOs = new System.Windows.Forms.DataGridView();
            this.btnEliminar = new System.Windows.Forms.Button();
            this.btnValidar = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvEFOs)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnValidar);
            this.groupBox1.Controls.Add(this.btnEliminar);
            this.groupBox1.Controls.Add(this.dgvEFOs);
            this.groupBox1.Controls.Add(this.btnAgregar);
            this.groupBox1.Controls.Add(this.txtRFC);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(700, 487);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Validar RFC contra la lista de EFOs (Articulo 69-B)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 33);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 17);
            this.label1.TabIndex = 38;
            this.label1.Text = "RFC a agregar a su lista:";
            // 
            // txtRFC
            // 
            this.txtRFC.Location = new System.Drawing.Point(12, 53);
            this.txtRFC.Margin = new System.Windows.Forms.Padding(4);
            this.txtRFC.MaxLength = 13;
            this.txtRFC.Name = "txtRFC";
            this.txtRFC.Size = new System.Drawing.Size(456, 22);
            this.txtRFC.TabIndex = 39;
            // 
            // btnAgregar
            // 
            this.btnAgregar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnAgregar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAgregar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAgregar.ForeColor = System.Drawing.Color.White;
            this.btnAgregar.Location = new System.Drawing.Point(475, 48);
            this.btnAgregar.Name = "btnAgregar";
            this.btnAgregar.Size = new System.Drawing.Size(95, 33);
            this.btnAgregar.TabIndex = 40;
            this.btnAgregar.Text = "Agregar";
            this.btnAgregar.UseVisualStyleBackColor = true;
            this.btnAgregar.Click += new System.EventHandler(this.btnAgregar_Click);
            // 
            // dgvEFOs
            // 
            this.dgvEFOs.AllowUserToAddRows = false;
            this.dgvEFOs.AllowUserToDeleteRows = false;
            this.dgvEFOs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvEFOs.Location = new System.Drawing.Point(12, 95);
            this.dgvEFOs.MultiSelect = false;
            this.dgvEFOs.Name = "dgvEFOs";
            this.dgvEFOs.ReadOnly = true;
            this.dgvEFOs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvEFOs.Size = new System.Drawing.Size(676, 310);
            this.dgvEFOs.TabIndex = 41;
            // 
            // btnEliminar
            // 
            this.btnEliminar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnEliminar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEliminar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEliminar.ForeColor = System.Drawing.Color.White;
            this.btnEliminar.Location = new System.Drawing.Point(204, 415);
            this.btnEliminar.Name = "btnEliminar";
            this.btnEliminar.Size = new System.Drawing.Size(119, 59);
            this.btnEliminar.TabIndex = 42;
            this.btnEliminar.Text = "Eliminar";
            this.btnEliminar.UseVisualStyleBackColor = true;
            this.btnEliminar.Click += new System.EventHandler(this.btnEliminar_Click);
            // 
            // btnValidar
            // 
            this.btnValidar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnValidar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnValidar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnValidar.ForeColor = System.Drawing.Color.White;
            this.btnValidar.Location = new System.Drawing.Point(377, 415);
            this.btnValidar.Name = "btnValidar";
            this.btnValidar.Size = new System.Drawing.Size(119, 59);
            this.btnValidar.TabIndex = 43;
            this.btnValidar.Text = "Validar";
            this.btnValidar.UseVisualStyleBackColor = true;
            this.btnValidar.Click += new System.EventHandler(this.btnValidar_Click);
            // 
            // EFOs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 487);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EFOs";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EFOs";
            this.Load += new System.EventHandler(this.EFOs_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvEFOs)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
