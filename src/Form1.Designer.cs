namespace Rpy2Csv
{
    partial class Form1
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Pulire le risorse in uso.
		/// </summary>
		/// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
		protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Codice generato da Progettazione Windows Form

		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.textBoxRpy = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonRpy = new System.Windows.Forms.Button();
			this.comboBoxProfile = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.linkLabelConfigure = new System.Windows.Forms.LinkLabel();
			this.linkLabelHelp = new System.Windows.Forms.LinkLabel();
			this.label3 = new System.Windows.Forms.Label();
			this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
			this.dateTimePickerStop = new System.Windows.Forms.DateTimePicker();
			this.label4 = new System.Windows.Forms.Label();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.openFileDialogRpy = new System.Windows.Forms.OpenFileDialog();
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.toolStripStatusLabelInfo = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabelVer = new System.Windows.Forms.ToolStripStatusLabel();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxSeparator = new System.Windows.Forms.TextBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxPath = new System.Windows.Forms.TextBox();
			this.buttonDest = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.comboBoxMarking = new System.Windows.Forms.ComboBox();
			this.pictureBoxOpen = new System.Windows.Forms.PictureBox();
			this.statusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxOpen)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxRpy
			// 
			this.textBoxRpy.Location = new System.Drawing.Point(12, 23);
			this.textBoxRpy.Name = "textBoxRpy";
			this.textBoxRpy.Size = new System.Drawing.Size(310, 20);
			this.textBoxRpy.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(113, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "File RPY da convertire";
			// 
			// buttonRpy
			// 
			this.buttonRpy.Location = new System.Drawing.Point(325, 22);
			this.buttonRpy.Name = "buttonRpy";
			this.buttonRpy.Size = new System.Drawing.Size(89, 23);
			this.buttonRpy.TabIndex = 1;
			this.buttonRpy.Text = "Sfoglia...";
			this.buttonRpy.UseVisualStyleBackColor = true;
			this.buttonRpy.Click += new System.EventHandler(this.buttonRpy_Click);
			// 
			// comboBoxProfile
			// 
			this.comboBoxProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxProfile.FormattingEnabled = true;
			this.comboBoxProfile.Location = new System.Drawing.Point(12, 127);
			this.comboBoxProfile.Name = "comboBoxProfile";
			this.comboBoxProfile.Size = new System.Drawing.Size(121, 21);
			this.comboBoxProfile.TabIndex = 5;
			this.comboBoxProfile.SelectedIndexChanged += new System.EventHandler(this.comboBoxProfile_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 111);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(108, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Profilo di conversione";
			// 
			// linkLabelConfigure
			// 
			this.linkLabelConfigure.AutoSize = true;
			this.linkLabelConfigure.Location = new System.Drawing.Point(12, 149);
			this.linkLabelConfigure.Name = "linkLabelConfigure";
			this.linkLabelConfigure.Size = new System.Drawing.Size(61, 13);
			this.linkLabelConfigure.TabIndex = 8;
			this.linkLabelConfigure.TabStop = true;
			this.linkLabelConfigure.Text = "Configura...";
			this.linkLabelConfigure.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelConfigure_LinkClicked);
			// 
			// linkLabelHelp
			// 
			this.linkLabelHelp.AutoSize = true;
			this.linkLabelHelp.Location = new System.Drawing.Point(139, 130);
			this.linkLabelHelp.Name = "linkLabelHelp";
			this.linkLabelHelp.Size = new System.Drawing.Size(22, 13);
			this.linkLabelHelp.TabIndex = 6;
			this.linkLabelHelp.TabStop = true;
			this.linkLabelHelp.Text = "?...";
			this.linkLabelHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelHelp_LinkClicked);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(10, 177);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(92, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Inizio conversione";
			// 
			// dateTimePickerStart
			// 
			this.dateTimePickerStart.CustomFormat = "dd/MM/yyyy HH:mm";
			this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerStart.Location = new System.Drawing.Point(12, 193);
			this.dateTimePickerStart.Name = "dateTimePickerStart";
			this.dateTimePickerStart.Size = new System.Drawing.Size(140, 20);
			this.dateTimePickerStart.TabIndex = 9;
			// 
			// dateTimePickerStop
			// 
			this.dateTimePickerStop.CustomFormat = "dd/MM/yyyy HH:mm";
			this.dateTimePickerStop.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePickerStop.Location = new System.Drawing.Point(177, 193);
			this.dateTimePickerStop.Name = "dateTimePickerStop";
			this.dateTimePickerStop.Size = new System.Drawing.Size(140, 20);
			this.dateTimePickerStop.TabIndex = 10;
			this.dateTimePickerStop.ValueChanged += new System.EventHandler(this.dateTimePickerStop_ValueChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(174, 177);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "Fine conversione";
			// 
			// buttonConvert
			// 
			this.buttonConvert.Location = new System.Drawing.Point(121, 248);
			this.buttonConvert.Name = "buttonConvert";
			this.buttonConvert.Size = new System.Drawing.Size(89, 23);
			this.buttonConvert.TabIndex = 11;
			this.buttonConvert.Text = "Converti";
			this.buttonConvert.UseVisualStyleBackColor = true;
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.buttonClose.Location = new System.Drawing.Point(215, 248);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(89, 23);
			this.buttonClose.TabIndex = 12;
			this.buttonClose.Text = "Annulla";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// label5
			// 
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.Location = new System.Drawing.Point(9, 232);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(406, 2);
			this.label5.TabIndex = 15;
			this.label5.Text = "label5";
			// 
			// openFileDialogRpy
			// 
			this.openFileDialogRpy.DefaultExt = "rpy";
			this.openFileDialogRpy.Filter = "File Wally (*.rpy) | *.rpy";
			// 
			// backgroundWorker1
			// 
			this.backgroundWorker1.WorkerReportsProgress = true;
			this.backgroundWorker1.WorkerSupportsCancellation = true;
			this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
			this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
			this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
			// 
			// toolStripStatusLabelInfo
			// 
			this.toolStripStatusLabelInfo.AutoSize = false;
			this.toolStripStatusLabelInfo.Name = "toolStripStatusLabelInfo";
			this.toolStripStatusLabelInfo.Size = new System.Drawing.Size(144, 17);
			this.toolStripStatusLabelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.AutoSize = false;
			this.toolStripProgressBar1.Name = "toolStripProgressBar1";
			this.toolStripProgressBar1.Size = new System.Drawing.Size(230, 16);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelVer,
            this.toolStripStatusLabelInfo,
            this.toolStripProgressBar1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 286);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(424, 22);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.TabIndex = 14;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabelVer
			// 
			this.toolStripStatusLabelVer.AutoSize = false;
			this.toolStripStatusLabelVer.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.toolStripStatusLabelVer.Name = "toolStripStatusLabelVer";
			this.toolStripStatusLabelVer.Size = new System.Drawing.Size(56, 17);
			this.toolStripStatusLabelVer.Text = "Ver. 1.4.4";
			this.toolStripStatusLabelVer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(174, 111);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(90, 13);
			this.label6.TabIndex = 16;
			this.label6.Text = "Separatore campi";
			// 
			// textBoxSeparator
			// 
			this.textBoxSeparator.Location = new System.Drawing.Point(177, 127);
			this.textBoxSeparator.Name = "textBoxSeparator";
			this.textBoxSeparator.Size = new System.Drawing.Size(33, 20);
			this.textBoxSeparator.TabIndex = 7;
			this.textBoxSeparator.Text = ";";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(10, 48);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(135, 13);
			this.label7.TabIndex = 19;
			this.label7.Text = "Percorso File Destinazione ";
			// 
			// textBoxPath
			// 
			this.textBoxPath.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.textBoxPath.Location = new System.Drawing.Point(12, 64);
			this.textBoxPath.Name = "textBoxPath";
			this.textBoxPath.Size = new System.Drawing.Size(310, 20);
			this.textBoxPath.TabIndex = 3;
			// 
			// buttonDest
			// 
			this.buttonDest.Location = new System.Drawing.Point(325, 63);
			this.buttonDest.Name = "buttonDest";
			this.buttonDest.Size = new System.Drawing.Size(89, 23);
			this.buttonDest.TabIndex = 4;
			this.buttonDest.Text = "Sfoglia...";
			this.buttonDest.UseVisualStyleBackColor = true;
			this.buttonDest.Click += new System.EventHandler(this.buttonDest_Click);
			// 
			// label8
			// 
			this.label8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label8.Location = new System.Drawing.Point(9, 100);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(406, 2);
			this.label8.TabIndex = 21;
			this.label8.Text = "label8";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(287, 111);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(113, 13);
			this.label9.TabIndex = 22;
			this.label9.Text = "Marcatura registrazioni";
			// 
			// comboBoxMarking
			// 
			this.comboBoxMarking.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMarking.FormattingEnabled = true;
			this.comboBoxMarking.Items.AddRange(new object[] {
            "Istante fine periodo",
            "Istante inizio periodo"});
			this.comboBoxMarking.Location = new System.Drawing.Point(290, 126);
			this.comboBoxMarking.Name = "comboBoxMarking";
			this.comboBoxMarking.Size = new System.Drawing.Size(122, 21);
			this.comboBoxMarking.TabIndex = 23;
			this.comboBoxMarking.SelectedIndexChanged += new System.EventHandler(this.comboBoxMarking_SelectedIndexChanged);
			// 
			// pictureBoxOpen
			// 
			this.pictureBoxOpen.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pictureBoxOpen.Image = global::Rpy2Csv.Properties.Resources.open_16;
			this.pictureBoxOpen.Location = new System.Drawing.Point(142, 47);
			this.pictureBoxOpen.Name = "pictureBoxOpen";
			this.pictureBoxOpen.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxOpen.TabIndex = 24;
			this.pictureBoxOpen.TabStop = false;
			this.pictureBoxOpen.Click += new System.EventHandler(this.pictureBoxOpen_Click);
			// 
			// Form1
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(424, 308);
			this.Controls.Add(this.pictureBoxOpen);
			this.Controls.Add(this.comboBoxMarking);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.buttonDest);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.textBoxPath);
			this.Controls.Add(this.textBoxSeparator);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonConvert);
			this.Controls.Add(this.dateTimePickerStop);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.dateTimePickerStart);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.linkLabelHelp);
			this.Controls.Add(this.linkLabelConfigure);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBoxProfile);
			this.Controls.Add(this.buttonRpy);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxRpy);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Conversione file da formato Wally RPY a CSV";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxOpen)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox textBoxRpy;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonRpy;
        private System.Windows.Forms.ComboBox comboBoxProfile;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkLabelConfigure;
        private System.Windows.Forms.LinkLabel linkLabelHelp;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker dateTimePickerStart;
        private System.Windows.Forms.DateTimePicker dateTimePickerStop;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonConvert;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.OpenFileDialog openFileDialogRpy;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelInfo;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxSeparator;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelVer;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBoxPath;
		private System.Windows.Forms.Button buttonDest;
		private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox comboBoxMarking;
        private System.Windows.Forms.PictureBox pictureBoxOpen;
    }
}
