/*
 * Shows a read-only rich text box filled from help.rtf in the executable's folder, inside a fixed,
 * centred tool window whose OK button carries DialogResult.OK, so a modal ShowDialog closes and
 * returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Rpy2Csv
    {
    public class HintForm : Form
        {
        private RichTextBox richTextBoxHelp;
        private Button button1;
        private IContainer components = null;

        public HintForm()
        {
        InitializeComponent();
       
        // Any failure to load the file is swallowed, leaving the box empty.
        try
            {
            string p = Path.GetDirectoryName(Application.ExecutablePath);
            this.richTextBoxHelp.LoadFile(p + "\\help.rtf");
            }
        catch (Exception ) { }
        }

        private void richTextBoxHelp_TextChanged(object sender, EventArgs e)
            {

            }

        private void richTextBoxHelp_Enter(object sender, EventArgs e)
            {

            }

        /// <summary>
        /// components is never assigned here, so only the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        private void InitializeComponent()
            {
            this.richTextBoxHelp = new RichTextBox();
            this.button1 = new Button();
            this.SuspendLayout();
            // 
            // richTextBoxHelp
            // 
            this.richTextBoxHelp.BackColor = Color.White;
            this.richTextBoxHelp.Location = new Point(12, 13);
            this.richTextBoxHelp.Name = "richTextBoxHelp";
            this.richTextBoxHelp.ReadOnly = true;
            this.richTextBoxHelp.Size = new Size(611, 372);
            this.richTextBoxHelp.TabIndex = 1;
            this.richTextBoxHelp.Text = "";
            this.richTextBoxHelp.TextChanged += new EventHandler(this.richTextBoxHelp_TextChanged);
            this.richTextBoxHelp.Enter += new EventHandler(this.richTextBoxHelp_Enter);
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Location = new Point(282, 400);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // HintForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(634, 435);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.richTextBoxHelp);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "HintForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Profili di conversione";
            this.ResumeLayout(false);
            }
         }
    }
