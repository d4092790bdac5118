/*
 * A fixed dialog with one check box per profile code, where the user picks the measure and energy
 * columns of a custom profile. The constructor must run before loadProfile or getProfile, because
 * it creates the boxes. loadProfile ticks the boxes whose codes appear in a semicolon-separated
 * string, and getProfile rebuilds that string from the ticked boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rpy2Csv
    {
    public class CustomProfile : Form
        {
        // Codes of the profile strings, in the order of the CSV columns: measures, then energies.
        private static string[] codes = { "P", "V", "THDV", "THDI", "UNB", "FREQ", "FLK", "I", "Q", "S",
                                          "WH+", "WH-", "QH1", "QH2", "QH3", "QH4" };
        /// <summary>
        /// names[i] labels the box of codes[i], so the two arrays must keep the same length and
        /// order.
        /// </summary>
        private static string[] names = { "Potenza Attiva (W)", "Tensioni di fase (V)", "ThdV (%)", "ThdI (%)",
                                          "Squilibrio (%)", "Frequenza (Hz)", "Flicker Pst e Plt", "Corrente (A)",
                                          "Potenza Reattiva trifase (VAr)", "Potenza Apparente trifase (VA)",
                                          "Energia Attiva prelevata (Wh)", "Energia Attiva immessa (Wh)",
                                          "Energia Reattiva Q1 (VArh)", "Energia Reattiva Q2 (VArh)",
                                          "Energia Reattiva Q3 (VArh)", "Energia Reattiva Q4 (VArh)" };
        private CheckBox[] checkBoxCodes = new CheckBox[codes.Length];
        private Button buttonOk;
        private Button buttonCancel;

        public CustomProfile()
        {
        InitializeComponent();
        }

        public void loadProfile(string p)
            {
            // Matching is exact and case-sensitive. Unknown codes are ignored, and an empty string
            // clears every box.
            string[] list = p.Split(';');
            for (int i = 0; i < codes.Length; i++)
                {
                checkBoxCodes[i].Checked = Array.IndexOf(list, codes[i]) >= 0;
                }
            }

        public string getProfile()
            {
            string p = "";
            for (int i = 0; i < codes.Length; i++)
                {
                if (!checkBoxCodes[i].Checked) continue;
                // The output follows the order of codes, not the order of the input: loading
                // "FREQ;V" gives back "V;FREQ". With no box ticked, the result is "".
                if (p != "") p += ";";
                p += codes[i];
                }
            return p;
            }

        /// <summary>
        /// The first ten codes are measures, stacked 23 pixels apart at x 12. The six energies
        /// stack from the top at x 230.
        /// </summary>
        private void InitializeComponent()
            {
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // checkBoxCodes: measures in the left column, energies in the right one
            // 
            for (int i = 0; i < codes.Length; i++)
                {
                this.checkBoxCodes[i] = new CheckBox();
                this.checkBoxCodes[i].AutoSize = true;
                this.checkBoxCodes[i].Location = i < 10 ? new Point(12, 12 + i * 23) : new Point(230, 12 + (i - 10) * 23);
                this.checkBoxCodes[i].Name = "checkBox" + codes[i];
                this.checkBoxCodes[i].TabIndex = i;
                this.checkBoxCodes[i].Text = names[i];
                this.checkBoxCodes[i].UseVisualStyleBackColor = true;
                this.Controls.Add(this.checkBoxCodes[i]);
                }
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(139, 250);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 16;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(220, 250);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 17;
            this.buttonCancel.Text = "Annulla";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // CustomProfile
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(434, 285);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomProfile";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Configura le misure del profilo personalizzato";
            this.ResumeLayout(false);
            this.PerformLayout();
            }
         }
    }
