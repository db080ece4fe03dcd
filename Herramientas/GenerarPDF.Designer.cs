namespace Herramientas
{
    partial class GenerarPDF
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenerarPDF));
            this.autoLabel1 = new Syncfusion.Windows.Forms.Tools.AutoLabel();
            this.txtPath = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnProcesar = new System.Windows.Forms.Button();
            this.btnSeleccionar = new System.Windows.Forms.Button();
            this.chkLogo = new System.Windows.Forms.CheckBox();
            this.lblMensaje = new System.Windows.Forms.Label();
            this.panelLogotipo = new System.Windows.Forms.GroupBox();
            this.btnRemoverImagen = new System.Windows.Forms.Button();
            this.btnLogotipo = new System.Windows.Forms.Button();
            this.txtLogotipo = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.txtPath)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panelLogotipo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtLogotipo)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // autoLabel1
            // 
            this.autoLabel1.DY = -21;
            this.autoLabel1.LabeledControl = this.txtPath;
            this.autoLabel1.Location = new System.Drawing.Point(8, 27);
            this.autoLabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.autoLabel1.Name = "autoLabel1";
            this.autoLabel1.Position = Syncfusion.Windows.Forms.Tools.AutoLabelPosition.Custom;
            this.autoLabel1.Size = new System.Drawing.Size(423, 17);
            this.autoLabel1.TabIndex = 0;
            this.autoLabel1.Text = "Seleccione carpeta en donde se encuentran sus facturas";
            // 
            // txtPath
            // 
            this.txtPath.BeforeTouchSize = new System.Drawing.Size(369, 22);
            this.txtPath.Location = new System.Drawing.Point(8, 48);
            this.txtPath.Margin = new System.Windows.Forms.Padding(4);
            this.txtPath.Name = "txtPath";
            this.txtPath.ReadOnly = true;
            this.txtPath.Size = new System.Drawing.Size(369, 22);
            this.txtPath.TabIndex = 1;
            this.txtPath.ThemeName = "Default";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 199);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(355, 34);
            this.label1.TabIndex = 4;
            this.label1.Text = "Si los PDF que desea crear son de su empresa,\r\npuede incluir su logotipo";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnProcesar);
            this.groupBox1.Controls.Add(this.btnSeleccionar);
            this.groupBox1.Controls.Add(this.chkLogo);
            this.groupBox1.Controls.Add(this.lblMensaje);
            this.groupBox1.Controls.Add(this.autoLabel1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtPath);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(457, 307);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Generar PDF";
            // 
            // btnProcesar
            // 
            this.btnProcesar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnProcesar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnProcesar.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnProcesar.ForeColor = System.Drawing.Color.White;
            this.btnProcesar.Location = new System.Drawing.Point(131, 156);
            this.btnProcesar.Name = "btnProcesar";
            this.btnProcesar.Size = new System.Drawing.Size(111, 40);
            this.btnProcesar.TabIndex = 11;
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
            this.btnSeleccionar.Location = new System.Drawing.Point(131, 77);
            this.btnSeleccionar.Name = "btnSeleccionar";
            this.btnSeleccionar.Size = new System.Drawing.Size(111, 40);
            this.btnSeleccionar.TabIndex = 10;
            this.btnSeleccionar.Text = "Seleccionar";
            this.btnSeleccionar.UseVisualStyleBackColor = true;
            this.btnSeleccionar.Click += new System.EventHandler(this.btnSeleccionar_Click);
            // 
            // chkLogo
            // 
            this.chkLogo.AutoSize = true;
            this.chkLogo.Location = new System.Drawing.Point(16, 266);
            this.chkLogo.Name = "chkLogo";
            this.chkLogo.Size = new System.Drawing.Size(158, 21);
            this.chkLogo.TabIndex = 9;
            this.chkLogo.Text = "Incluir mi logotipo";
            this.chkLogo.UseVisualStyleBackColor = true;
            this.chkLogo.CheckedChanged += new System.EventHandler(this.chkLogo_CheckedChanged);
            // 
            // lblMensaje
            // 
            this.lblMensaje.AutoSize = true;
            this.lblMensaje.Location = new System.Drawing.Point(9, 124);
            this.lblMensaje.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMensaje.Name = "lblMensaje";
            this.lblMensaje.Size = new System.Drawing.Size(0, 17);
            this.lblMensaje.TabIndex = 8;
            // 
            // panelLogotipo
            // 
            this.panelLogotipo.Controls.Add(this.btnRemoverImagen);
            this.panelLogotipo.Controls.Add(this.btnLogotipo);
            this.panelLogotipo.Controls.Add(this.txtLogotipo);
            this.panelLogotipo.Controls.Add(this.label2);
            this.panelLogotipo.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelLogotipo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelLogotipo.Location = new System.Drawing.Point(455, 0);
            this.panelLogotipo.Margin = new System.Windows.Forms.Padding(4);
            this.panelLogotipo.Name = "panelLogotipo";
            this.panelLogotipo.Padding = new System.Windows.Forms.Padding(4);
            this.panelLogotipo.Size = new System.Drawing.Size(493, 307);
            this.panelLogotipo.TabIndex = 5;
            this.panelLogotipo.TabStop = false;
            this.panelLogotipo.Text = "Selecciona tu logotipo";
            this.panelLogotipo.Visible = false;
            // 
            // btnRemoverImagen
            // 
            this.btnRemoverImagen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnRemoverImagen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRemoverImagen.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRemoverImagen.ForeColor = System.Drawing.Color.White;
            this.btnRemoverImagen.Location = new System.Drawing.Point(149, 143);
            this.btnRemoverImagen.Name = "btnRemoverImagen";
            this.btnRemoverImagen.Size = new System.Drawing.Size(111, 48);
            this.btnRemoverImagen.TabIndex = 12;
            this.btnRemoverImagen.Text = "Remover Imagen";
            this.btnRemoverImagen.UseVisualStyleBackColor = true;
            this.btnRemoverImagen.Click += new System.EventHandler(this.btnRemoverImagen_Click);
            // 
            // btnLogotipo
            // 
            this.btnLogotipo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(76)))));
            this.btnLogotipo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnLogotipo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLogotipo.ForeColor = System.Drawing.Color.White;
            this.btnLogotipo.Location = new System.Drawing.Point(149, 72);
            this.btnLogotipo.Name = "btnLogotipo";
            this.btnLogotipo.Size = new System.Drawing.Size(111, 40);
            this.btnLogotipo.TabIndex = 11;
            this.btnLogotipo.Text = "Seleccionar";
            this.btnLogotipo.UseVisualStyleBackColor = true;
            this.btnLogotipo.Click += new System.EventHandler(this.btnLogotipo_Click);
            // 
            // txtLogotipo
            // 
            this.txtLogotipo.BeforeTouchSize = new System.Drawing.Size(369, 22);
            this.txtLogotipo.Location = new System.Drawing.Point(13, 44);
            this.txtLogotipo.Margin = new System.Windows.Forms.Padding(4);
            this.txtLogotipo.Name = "txtLogotipo";
            this.txtLogotipo.ReadOnly = true;
            this.txtLogotipo.Size = new System.Drawing.Size(369, 22);
            this.txtLogotipo.TabIndex = 2;
            this.txtLogotipo.ThemeName = "Default";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 21);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(469, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "Si los PDF que desea crear son suyos puede incluir su logotipo";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.panelLogotipo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.MaximumSize = new System.Drawing.Size(948, 307);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(948, 307);
            this.panel1.TabIndex = 8;
            // 
            // GenerarPDF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(952, 307);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(970, 354);
            this.MinimumSize = new System.Drawing.Size(970, 354);
            this.Name = "GenerarPDF";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Generar PDF";
            ((System.ComponentModel.ISupportInitialize)(this.txtPath)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelLogotipo.ResumeLayout(false);
            this.panelLogotipo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtLogotipo)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
