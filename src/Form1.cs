/*
 * Reads a binary RPY recording, whose header table points to up to eight archives of timed
 * records, and writes the records a profile selects into a measures CSV and an energy CSV.
 * checkValidRpy parses each archive header into the shared dir array and sets the date pickers'
 * range; Convert copies the form's choices into fields and starts the background worker. The
 * worker positions every archive at the start date, then repeatedly takes the earliest pending
 * timestamp, writes one row whose per-archive getters fill or blank their columns, and advances
 * the archives that had that timestamp. Settings persist to an XML file under the user's documents
 * folder.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Rpy2Csv
{
	public partial class Form1 : Form
	{
        /// <summary>
        /// Settings file name, joined to homePath and folderPath by both loadSettings and
        /// saveSettings to give one per-user XML file.
        /// </summary>
        private static string fileSettings = "rpy2csv.xml";

        /// <summary>
        /// Length of dir. checkValidRpy fills slots 0 through 7 only, so slots 8 to 13 stay absent
        /// and seekToDate returns false for them.
        /// </summary>
        private static int numArchives = 14;
        /// <summary>
        /// Capacity of profile. loadSettings stores each PROFILE element at the combo index it was
        /// added under, so a settings file with more than five profiles throws inside the read and
        /// ends in its catch.
        /// </summary>
        private static int numProfiles = 5;

        /// <summary>
        /// The user's documents folder. Settings live in its folderPath subfolder, and a dropped or
        /// re-marked file with no destination set also defaults to it.
        /// </summary>
        private string homePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private string folderPath =  @"RalleLin\Rpy2Csv\";

        /// <summary>
        /// One Directory record per archive slot, indexed by the slot's position in the file's
        /// header table. Directory is the program's own mutable type, which is why the file-system
        /// class is written out as System.IO.Directory; checkValidRpy fills offsets, sizes and
        /// dates, and the conversion moves each entry's offset and cdt forward as rows are written.
        /// </summary>
        private Directory[] dir = new Directory[numArchives];

        /// <summary>
        /// Semicolon-separated measure codes for each profile, at the same index as its name in
        /// comboBoxProfile; index 2 is the one linkLabelConfigure edits. The codes are split on ';'
        /// whatever CSV separator the user chose.
        /// </summary>
        private string[] profile = new string[numProfiles];

        /// <summary>
        /// Result of the most recent checkValidRpy; ApplicationIdle enables the date pickers from
        /// it.
        /// </summary>
        private bool isValidRPY = false;
        /// <summary>
        /// True from Convert until the worker finishes or the user interrupts; it turns the close
        /// button into an interrupt and lets ProgressChanged move the bar.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Set only when DoWork reaches its end; while true, Convert stays disabled until a profile
        /// change, a custom-profile edit or a fresh setDateRange clears it.
        /// </summary>
        private bool completed = false;

        /// <summary>
        /// Whether the selected profile holds any measures code or any energy code, taken at
        /// Convert; they choose which of DoWork's two passes run and which file names the
        /// completion message lists.
        /// </summary>
        private bool doEnergy = false;
        private bool doMeasures = false;
        /// <summary>
        /// Snapshots of the form's inputs taken in buttonConvert_Click, so the worker thread reads
        /// these fields instead of the controls.
        /// </summary>
        private int selectedProfile = 0;
        private string separator = ";";
        private string selectedPath = "";
        private DateTime selectedStart;
        private DateTime selectedStop;

        /// <summary>
        /// The UI thread's context, taken when Convert is pressed; the worker shows its messages
        /// and sets the status through it.
        /// </summary>
        private SynchronizationContext uiContext;

        /// <summary>
        /// Set by the -b command-line switch; a successful conversion then closes the form instead
        /// of showing the result message.
        /// </summary>
        private bool isBatch = false;

        /// <summary>
        /// Set by checkValidRpy when any of slots 0 to 6 starts at offset 56; only then is slot 7
        /// read from the header table.
        /// </summary>
        private bool newVQMFormat;
        /// <summary>
        /// True when every header slot checkValidRpy read was zero; ApplicationIdle then keeps
        /// Convert disabled.
        /// </summary>
        private bool isEmpty;

        /// <summary>
        /// 0 stamps each record at the end of its period, 1 at its start, matching the two items of
        /// comboBoxMarking; seekToDate and gotoNextRecord read it on the worker thread, while
        /// checkValidRpy reads the combo directly.
        /// </summary>
        private int markingType = 0;

        public Form1()
		{
			// The controls must exist before the tooltips, settings and command-line handling
			// below write to them.
			InitializeComponent();

            // Create the ToolTip.
            ToolTip buttonToolTip = new ToolTip();

            // Set up the ToolTip text for the Buttons and Checkbox.
            buttonToolTip.SetToolTip(this.buttonRpy, "Seleziona il file rpy da convertire in formato csv");
            buttonToolTip.SetToolTip(this.buttonDest, "Specifica il percorso in cui creare il file csv");
            buttonToolTip.SetToolTip(this.linkLabelHelp, "Descrive i profili di conversione");
            buttonToolTip.SetToolTip(this.linkLabelConfigure, "Configura le misure del profilo personalizzato");
            buttonToolTip.SetToolTip(this.pictureBoxOpen, "Apre la cartella destinazione");

            // ApplicationIdle recomputes button, picker and icon state whenever the message queue
            // empties, so the handlers in this class change flags rather than enabling controls
            // themselves.
            Application.Idle += new EventHandler(ApplicationIdle);
            // The array starts with null entries, so every slot needs an object before
            // checkValidRpy writes its fields.
            for(int i = 0; i < numArchives; i++)
            {
                dir[i] = new Directory();
                dir[i].isPresent = false;
            }
            // Runs before the command-line file is handled, so a file given there overrides the
            // saved RPYPATH folder, while a saved CSVPATH still wins over the file's own folder.
            loadSettings();
            // Element 0 is the program path, so the RPY file is args[1] and the batch switch
            // args[2].
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                // nomefile.exe nomefile.rpy
                if (File.Exists(args[1]))
                {
                    // Same steps as choosing the file with the browse button: validate, load the
                    // date range, and default the destination to the file's folder when none was
                    // saved.
                    openFileDialogRpy.FileName = args[1];
                    textBoxRpy.Text = openFileDialogRpy.FileName;
                    openFileDialogRpy.InitialDirectory = Path.GetDirectoryName(args[1]);
                    isValidRPY = checkValidRpy(openFileDialogRpy.FileName);
                    if (isValidRPY)
                    {
                        setDateRange();
                        if (textBoxPath.Text == "") textBoxPath.Text = openFileDialogRpy.InitialDirectory;
                    }
                }
            }
            // The switch counts only as the second argument after a file; Convert repeats the file
            // check itself and stops if it fails.
            if (args.Length > 2)
            {
                 // nomefile.exe nomefile.rpy -b
                if (args[2] == "-b")
                {
                    isBatch = true;
                    // Starts the worker from the constructor; because isBatch is set,
                    // RunWorkerCompleted closes the form after a successful run.
                    buttonConvert_Click(null, null);
                }
            }
        }

        //Not a big fan of clumped code so created a method for our idle logic
        private void ApplicationIdle(object sender, EventArgs e)
        {
            // Convert needs a file name, no run in progress or still winding down, at least one
            // archive in the file, and no finished run since the last reset of completed.
            buttonConvert.Enabled = textBoxRpy.Text != "" && !running && !backgroundWorker1.IsBusy && !isEmpty && !completed;
            // The caption follows the state, interrupt while running, close after success, cancel
            // otherwise; buttonClose_Click itself only looks at running.
            if(running) buttonClose.Text = "Interrompi";
            else
            {
                if (completed) buttonClose.Text = "Chiudi";
                else buttonClose.Text = "Annulla";
            }

            // Start and stop can be chosen only once a file has parsed.
            dateTimePickerStart.Enabled = isValidRPY;
            dateTimePickerStop.Enabled = isValidRPY;

            // The open-folder icon appears only when a destination path is typed.
            pictureBoxOpen.Visible = textBoxPath.Text != "";
        }
        #region Setting

        private void loadSettings()
        {
            // The profile list is rebuilt from scratch by the read; marking starts at 0 and stays
            // there unless RECORDMARKING sets it.
            comboBoxProfile.Items.Clear();
            comboBoxMarking.SelectedIndex = 0;
            XmlTextReader reader = null;
            // Documents folder, subfolder and file name joined; a missing file throws inside the
            // try below, which sends the read to the defaults in the catch.
            string filename = Path.Combine(homePath, folderPath);
            filename = Path.Combine(filename, fileSettings);
            string elem = "";
            string name = "";
            string active = "";
            string mark = "";
            int markType = 0;
            try
            {
                reader = new XmlTextReader(filename);
                // Dropping whitespace nodes means each Text node seen below is real element
                // content, not indentation.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            // elem remembers the most recent start tag and the next Text node is
                            // attributed to it. NAME and ACTIVE are captured here because the
                            // measure codes arrive later as a separate Text node.
                            elem = reader.Name;
                            if(elem == "PROFILE")
                            {
                                name = reader.GetAttribute("NAME");
                                active = reader.GetAttribute("ACTIVE");
                            }
                            break;
                        case XmlNodeType.Text: //Display the text in each element.
                            // An element with empty content yields no Text node, so that setting
                            // keeps whatever value it had before the read.
                            if(elem == "CSVSEPARATOR") textBoxSeparator.Text = reader.Value;
                            if (elem == "PROFILE")
                            {
                                comboBoxProfile.Items.Add(name);
                                // The profile marked ACTIVE="1" becomes the selection; when
                                // several are marked, the last one read wins.
                                if(active == "1") comboBoxProfile.SelectedIndex = comboBoxProfile.Items.Count - 1;
                                // Items.Count - 1 is the index just added, keeping profile[]
                                // aligned with the combo. Example: the third PROFILE element lands
                                // at item 2 and profile[2].
                                profile[comboBoxProfile.Items.Count - 1] = reader.Value;
                            }
                            if (elem == "RPYPATH")
                            {
                                // RPYPATH sets where the RPY browse dialog opens.
                                openFileDialogRpy.InitialDirectory = reader.Value;
                            }
                            if (elem == "CSVPATH")
                            {
                                // CSVPATH restores the destination folder.
                                textBoxPath.Text = reader.Value;
                            }
                            if (elem == "RECORDMARKING")
                            {
                                mark = reader.Value;
                                // A non-numeric value falls back to 0; a number with no matching
                                // item makes SelectedIndex throw, which ends the read in the
                                // catch.
                                if (!int.TryParse(mark, out markType)) markType = 0;
                                comboBoxMarking.SelectedIndex = markType;
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while reading, including a missing settings file, seeds three
                // profiles; the custom one starts with the same codes as Base.
                comboBoxProfile.Items.Add("Base");
                profile[0] = "P;V;THDV;THDI;WH+;WH-";
                comboBoxProfile.Items.Add("Esteso");
                profile[1] = "P;V;THDV;THDI;UNB;FREQ;FLK;I;Q;S;WH+;WH-";
                comboBoxProfile.Items.Add("Personalizzato");
                profile[2] = "P;V;THDV;THDI;WH+;WH-";
                comboBoxProfile.SelectedIndex = 0;
                textBoxSeparator.Text = ";";
                comboBoxMarking.SelectedIndex = 0;
            }
            // The reader is closed on both paths, since the catch does not return.
            if (reader != null) reader.Close();
        }

        private void saveSettings()
        {
            XmlTextWriter writer = null;
            try
            {
                string filename = Path.Combine(homePath, folderPath);
                // Creates the documents subfolder on first save; the settings file is then
                // rewritten in full on each save.
                if (!System.IO.Directory.Exists(filename))
                {
                    System.IO.Directory.CreateDirectory(filename);
                }
                filename = Path.Combine(filename, fileSettings);
                // Writes exactly the element names loadSettings looks for: PARAMS holding PROFILES
                // with one PROFILE per combo item (NAME, plus ACTIVE=1 on the selected one, codes
                // as text), then CSVSEPARATOR, RPYPATH, CSVPATH and RECORDMARKING.
                writer = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("PARAMS");
                writer.WriteStartElement("PROFILES");
                for(int i=0; i< comboBoxProfile.Items.Count; i++)
                {
                    writer.WriteStartElement("PROFILE");
                    writer.WriteAttributeString("NAME", comboBoxProfile.Items[i].ToString());
                    if(comboBoxProfile.SelectedIndex == i) writer.WriteAttributeString("ACTIVE", "1");
                    writer.WriteString(profile[i]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("CSVSEPARATOR");
                writer.WriteString(textBoxSeparator.Text);
                writer.WriteEndElement();
                writer.WriteStartElement("RPYPATH");
                writer.WriteString(openFileDialogRpy.InitialDirectory);
                writer.WriteEndElement();
                writer.WriteStartElement("CSVPATH");
                writer.WriteString(textBoxPath.Text);
                writer.WriteEndElement();
                writer.WriteStartElement("RECORDMARKING");
                // Stored as the item index, which loadSettings parses back with int.TryParse.
                writer.WriteString(comboBoxMarking.SelectedIndex.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            catch (Exception exp)
            {
                // saveSettings runs from FormClosing, so a failed save shows the message and the
                // form still closes.
                MessageBox.Show(exp.Message, "Errore");
            }
            if (writer != null) writer.Close();
        }

        #endregion
        
        private void comboBoxProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the custom profile at index 2 can be edited. Clearing completed lets Convert
            // re-enable for the new profile, and the hidden bar drops the previous run's result.
            linkLabelConfigure.Visible = comboBoxProfile.SelectedIndex == 2;
            completed = false;
            toolStripProgressBar1.Visible = false;
        }

        private void linkLabelHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            HintForm hw = new HintForm();
            hw.ShowDialog();
        }
        
        private void buttonRpy_Click(object sender, EventArgs e)
        {
            // Seeds the dialog with the current text so it opens on the last file.
            openFileDialogRpy.FileName = textBoxRpy.Text;
            DialogResult result=openFileDialogRpy.ShowDialog();
            if(result == DialogResult.OK)
            {
                // The chosen file's folder becomes InitialDirectory, which saveSettings stores as
                // RPYPATH for the next session.
                openFileDialogRpy.InitialDirectory = Path.GetDirectoryName(openFileDialogRpy.FileName);
                textBoxRpy.Text = openFileDialogRpy.FileName;
                isValidRPY = checkValidRpy(openFileDialogRpy.FileName);
                if (isValidRPY)
                {
                    setDateRange();
                    if (textBoxPath.Text == "") textBoxPath.Text = openFileDialogRpy.InitialDirectory;
                }
            }
        }

        private void buttonConvert_Click(object sender, EventArgs e)
        {
            // Re-reads the file so dir holds fresh header data; this also restores the isPresent
            // flags that a previous run's merge cleared as archives ran out. A failed check has
            // already shown its own message.
            isValidRPY = checkValidRpy(textBoxRpy.Text);
            if (!isValidRPY) return;
            // The destination folder must already exist; the worker creates only the CSV files
            // inside it.
            if (!System.IO.Directory.Exists(textBoxPath.Text))
            {
                MessageBox.Show("Il percorso File Destinazione specificato è inesistente.", "Errore", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            // Visible state is set before the worker starts; ApplicationIdle then keeps Convert
            // disabled while running is true.
            toolStripProgressBar1.Visible = true;
            buttonConvert.Enabled = false;
            running = true;
            completed = false;
            toolStripProgressBar1.Value = 0;
            // Both helpers read comboBoxProfile directly, so they run here on the UI thread before
            // the worker starts.
            doMeasures = measuresToConvert();
            doEnergy = energyToConvert();
            selectedProfile = comboBoxProfile.SelectedIndex;
            markingType = comboBoxMarking.SelectedIndex;
            separator = textBoxSeparator.Text;
            selectedPath = textBoxPath.Text;
            selectedStart = dateTimePickerStart.Value;
            selectedStop = dateTimePickerStop.Value;
            // Captured on the UI thread so the worker's Send calls run their delegates there,
            // where controls and message boxes belong.
            uiContext = SynchronizationContext.Current;
            // Passes the field array itself; DoWork's local dir therefore refers to the same
            // objects the helper methods read through the field.
            backgroundWorker1.RunWorkerAsync(dir);
        }

        private bool checkValidRpy(string filename)
        {
            // Fixed true, so every archive's records are read in full to find the earliest and
            // latest timestamps.
            bool scanFirst = true;
            toolStripStatusLabelInfo.Text = "";
            if (!File.Exists(filename))
            {
                MessageBox.Show("Il file selezionato è inesistente.", "Errore", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            short year;
            char day, month, hours, minutes;
            int i = 0;
            // Clears all slots first so an archive absent from this file keeps nothing from the
            // previously opened one.
            for(i = 0; i < numArchives; i++)
            {
                dir[i].isPresent = false;
            }
            BinaryReader reader = null;
            try
            {
                // Opened read-only with FileShare.Read, so other readers may keep the file open
                // during the parse.
                reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read));
                // 0 Misure STD Flicker
                newVQMFormat = false;
                isEmpty = true;
                // The file begins with a table of 32-bit start offsets, one per archive; zero
                // means the archive is absent. Slots are read from bytes 0, 4, 8, 12, 16, 24, 32
                // and, only under newVQMFormat, 36.
                dir[0].startOffset = reader.ReadUInt32();
                // An offset of 56 in any slot from 0 to 6 sets newVQMFormat, which gates reading
                // slot 7 further down.
                if (dir[0].startOffset == 56) newVQMFormat = true;
                dir[0].isPresent = false;
                DateTime lowestCdt;
                if (dir[0].startOffset != 0)
                {
                    dir[0].isPresent = true;
                    isEmpty = false;
                    // At startOffset the archive holds a 32-bit length and a record count, with
                    // records from +8. The fields read next come from the first record: its
                    // timestamp (two-byte year, then day, month, minutes, hours), a float vNom, a
                    // 16-bit wiring, two skipped bytes and the period in minutes.
                    reader.BaseStream.Seek(dir[0].startOffset, SeekOrigin.Begin);
                    dir[0].fileSize = reader.ReadInt32();
                    dir[0].recordCount = reader.ReadInt32();
                    dir[0].startYear = reader.ReadInt16();
                    // ReadChar decodes with the reader's default UTF-8 encoding, so each of these
                    // fields takes one byte only while its value is below 128, which calendar
                    // values satisfy; the later sizeRec - 6 skips rely on that.
                    dir[0].startDay = reader.ReadChar();
                    dir[0].startMonth = reader.ReadChar();
                    dir[0].startMinutes = reader.ReadChar();
                    dir[0].startHours = reader.ReadChar();
                    dir[0].vNom = reader.ReadSingle();
                    dir[0].wiring = reader.ReadInt16();
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    // The stored period is in minutes and rateRec keeps seconds. Example: a stored
                    // 10 gives 600.
                    dir[0].rateRec = reader.ReadInt16() * 60;
                    // The length includes the 8 header bytes. Example: fileSize 1208 and
                    // recordCount 12 give (1208 - 8) / 12 = 100; a zero count divides by zero and
                    // the catch rejects the file.
                    dir[0].sizeRec = (dir[0].fileSize - 8) / dir[0].recordCount;
                    // Moves to the last record: startOffset + 8 + sizeRec * (recordCount - 1).
                    // With startOffset 56 and the numbers above that is 56 + 8 + 1100 = 1164.
                    reader.BaseStream.Seek(dir[0].startOffset + 8 + dir[0].sizeRec * (dir[0].recordCount-1), SeekOrigin.Begin);
                    dir[0].stopYear = reader.ReadInt16();
                    dir[0].stopDay = reader.ReadChar();
                    dir[0].stopMonth = reader.ReadChar();
                    dir[0].stopMinutes = reader.ReadChar();
                    dir[0].stopHours = reader.ReadChar();
                    // Building the DateTime validates the bytes; a month of 0 or a day of 32
                    // throws and the whole file is reported as unreadable.
                    dir[0].start = new DateTime(dir[0].startYear, dir[0].startMonth, dir[0].startDay, dir[0].startHours, dir[0].startMinutes, 0);
                    dir[0].stop = new DateTime(dir[0].stopYear, dir[0].stopMonth, dir[0].stopDay, dir[0].stopHours, dir[0].stopMinutes, 0);
                    if (scanFirst)
                    {
                        // The full scan widens start and stop to the earliest and latest timestamp
                        // of any record, not only the first and last, so records out of time order
                        // still give the right range.
                        reader.BaseStream.Seek(dir[0].startOffset + 8, SeekOrigin.Begin);
                        for (i = 0; i < dir[0].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if(lowestCdt<dir[0].start) dir[0].start = lowestCdt;
                            if (lowestCdt > dir[0].stop) dir[0].stop = lowestCdt;
                            // Six timestamp bytes were consumed, so this lands on the next
                            // record's timestamp.
                            reader.BaseStream.Seek(dir[0].sizeRec - 6, SeekOrigin.Current);
                        }
                        // With end-of-period marking both bounds move forward one period and then
                        // snap down to a multiple of the period in minutes. Example: period 600 s,
                        // 10:03 becomes 10:13 and then 10:13 minus 13 % 10 minutes, which is
                        // 10:10. A period of 0 makes the modulus divide by zero and the file is
                        // rejected.
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[0].start = dir[0].start.AddSeconds(dir[0].rateRec);
                            dir[0].stop = dir[0].stop.AddSeconds(dir[0].rateRec);
                            dir[0].start = dir[0].start.AddMinutes(-dir[0].start.Minute % (dir[0].rateRec/60));
                            dir[0].stop = dir[0].stop.AddMinutes(-dir[0].stop.Minute % (dir[0].rateRec / 60));
                        }
                    }
                }
                // Misure FREQ
                reader.BaseStream.Seek(4, SeekOrigin.Begin);
                // Same layout and steps as slot 0, from the header slot at byte 4.
                dir[1].startOffset = reader.ReadUInt32();
                if (dir[1].startOffset == 56) newVQMFormat = true;
                dir[1].isPresent = false;
                if (dir[1].startOffset != 0)
                {
                    dir[1].isPresent = true;
                    isEmpty = false;
                    reader.BaseStream.Seek(dir[1].startOffset, SeekOrigin.Begin);
                    dir[1].fileSize = reader.ReadInt32();
                    dir[1].recordCount = reader.ReadInt32();
                    dir[1].startYear = reader.ReadInt16();
                    dir[1].startDay = reader.ReadChar();
                    dir[1].startMonth = reader.ReadChar();
                    dir[1].startMinutes = reader.ReadChar();
                    dir[1].startHours = reader.ReadChar();
                    dir[1].vNom = reader.ReadSingle();
                    dir[1].wiring = reader.ReadInt16();
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    dir[1].rateRec = reader.ReadInt16() * 60;
                    dir[1].sizeRec = (dir[1].fileSize - 8) / dir[1].recordCount;
                    reader.BaseStream.Seek(dir[1].startOffset + 8 + dir[1].sizeRec * (dir[1].recordCount - 1), SeekOrigin.Begin);
                    dir[1].stopYear = reader.ReadInt16();
                    dir[1].stopDay = reader.ReadChar();
                    dir[1].stopMonth = reader.ReadChar();
                    dir[1].stopMinutes = reader.ReadChar();
                    dir[1].stopHours = reader.ReadChar();
                    dir[1].start = new DateTime(dir[1].startYear, dir[1].startMonth, dir[1].startDay, dir[1].startHours, dir[1].startMinutes, 0);
                    dir[1].stop = new DateTime(dir[1].stopYear, dir[1].stopMonth, dir[1].stopDay, dir[1].stopHours, dir[1].stopMinutes, 0);
                    if (scanFirst)
                    {
                        reader.BaseStream.Seek(dir[1].startOffset + 8, SeekOrigin.Begin);
                        for (i = 0; i < dir[1].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if (lowestCdt < dir[1].start) dir[1].start = lowestCdt;
                            if (lowestCdt > dir[1].stop) dir[1].stop = lowestCdt;
                            reader.BaseStream.Seek(dir[1].sizeRec - 6, SeekOrigin.Current);
                        }
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[1].start = dir[1].start.AddSeconds(dir[1].rateRec);
                            dir[1].stop = dir[1].stop.AddSeconds(dir[1].rateRec);
                            dir[1].start = dir[1].start.AddMinutes(-dir[1].start.Minute % (dir[1].rateRec / 60));
                            dir[1].stop = dir[1].stop.AddMinutes(-dir[1].stop.Minute % (dir[1].rateRec / 60));
                        }
                    }
                }

                // Misure EN50160
                reader.BaseStream.Seek(8, SeekOrigin.Begin);
                // Same layout and steps as slot 0, from the header slot at byte 8.
                dir[2].startOffset = reader.ReadUInt32();
                if (dir[2].startOffset == 56) newVQMFormat = true;
                dir[2].isPresent = false;
                if (dir[2].startOffset != 0)
                {
                    dir[2].isPresent = true;
                    isEmpty = false;
                    reader.BaseStream.Seek(dir[2].startOffset, SeekOrigin.Begin);
                    dir[2].fileSize = reader.ReadInt32();
                    dir[2].recordCount = reader.ReadInt32();
                    dir[2].startYear = reader.ReadInt16();
                    dir[2].startDay = reader.ReadChar();
                    dir[2].startMonth = reader.ReadChar();
                    dir[2].startMinutes = reader.ReadChar();
                    dir[2].startHours = reader.ReadChar();
                    dir[2].vNom = reader.ReadSingle();
                    dir[2].wiring = reader.ReadInt16();
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    dir[2].rateRec = reader.ReadInt16() * 60;
                    dir[2].sizeRec = (dir[2].fileSize - 8) / dir[2].recordCount;
                    reader.BaseStream.Seek(dir[2].startOffset + 8 + dir[2].sizeRec * (dir[2].recordCount - 1), SeekOrigin.Begin);
                    dir[2].stopYear = reader.ReadInt16();
                    dir[2].stopDay = reader.ReadChar();
                    dir[2].stopMonth = reader.ReadChar();
                    dir[2].stopMinutes = reader.ReadChar();
                    dir[2].stopHours = reader.ReadChar();
                    dir[2].start = new DateTime(dir[2].startYear, dir[2].startMonth, dir[2].startDay, dir[2].startHours, dir[2].startMinutes, 0);
                    dir[2].stop = new DateTime(dir[2].stopYear, dir[2].stopMonth, dir[2].stopDay, dir[2].stopHours, dir[2].stopMinutes, 0);
                    if (scanFirst)
                    {
                        reader.BaseStream.Seek(dir[2].startOffset + 8, SeekOrigin.Begin);
                        for (i = 0; i < dir[2].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if (lowestCdt < dir[2].start) dir[2].start = lowestCdt;
                            if (lowestCdt > dir[2].stop) dir[2].stop = lowestCdt;
                            reader.BaseStream.Seek(dir[2].sizeRec - 6, SeekOrigin.Current);
                        }
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[2].start = dir[2].start.AddSeconds(dir[2].rateRec);
                            dir[2].stop = dir[2].stop.AddSeconds(dir[2].rateRec);
                            dir[2].start = dir[2].start.AddMinutes(-dir[2].start.Minute % (dir[2].rateRec / 60));
                            dir[2].stop = dir[2].stop.AddMinutes(-dir[2].stop.Minute % (dir[2].rateRec / 60));
                        }
                    }
                }
                // Misure THDV
                reader.BaseStream.Seek(12, SeekOrigin.Begin);
                // Same layout as slot 0, from the header slot at byte 12; sizeRec is computed
                // before the two-byte skip here, which gives the same value.
                dir[3].startOffset = reader.ReadUInt32();
                if (dir[3].startOffset == 56) newVQMFormat = true;
                dir[3].isPresent = false;
                if (dir[3].startOffset != 0)
                {
                    dir[3].isPresent = true;
                    isEmpty = false;
                    reader.BaseStream.Seek(dir[3].startOffset, SeekOrigin.Begin);
                    dir[3].fileSize = reader.ReadInt32();
                    dir[3].recordCount = reader.ReadInt32();
                    dir[3].startYear = reader.ReadInt16();
                    dir[3].startDay = reader.ReadChar();
                    dir[3].startMonth = reader.ReadChar();
                    dir[3].startMinutes = reader.ReadChar();
                    dir[3].startHours = reader.ReadChar();
                    dir[3].vNom = reader.ReadSingle();
                    dir[3].wiring = reader.ReadInt16();
                    dir[3].sizeRec = (dir[3].fileSize - 8) / dir[3].recordCount;
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    dir[3].rateRec = reader.ReadInt16() * 60;
                    reader.BaseStream.Seek(dir[3].startOffset + 8 + dir[3].sizeRec * (dir[3].recordCount - 1), SeekOrigin.Begin);
                    dir[3].stopYear = reader.ReadInt16();
                    dir[3].stopDay = reader.ReadChar();
                    dir[3].stopMonth = reader.ReadChar();
                    dir[3].stopMinutes = reader.ReadChar();
                    dir[3].stopHours = reader.ReadChar();
                    dir[3].start = new DateTime(dir[3].startYear, dir[3].startMonth, dir[3].startDay, dir[3].startHours, dir[3].startMinutes, 0);
                    dir[3].stop = new DateTime(dir[3].stopYear, dir[3].stopMonth, dir[3].stopDay, dir[3].stopHours, dir[3].stopMinutes, 0);
                    if (scanFirst)
                    {
                        reader.BaseStream.Seek(dir[3].startOffset + 8, SeekOrigin.Begin);
                        for (i = 0; i < dir[3].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if (lowestCdt < dir[3].start) dir[3].start = lowestCdt;
                            if (lowestCdt > dir[3].stop) dir[3].stop = lowestCdt;
                            reader.BaseStream.Seek(dir[3].sizeRec - 6, SeekOrigin.Current);
                        }
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[3].start = dir[3].start.AddSeconds(dir[3].rateRec);
                            dir[3].stop = dir[3].stop.AddSeconds(dir[3].rateRec);
                            dir[3].start = dir[3].start.AddMinutes(-dir[3].start.Minute % (dir[3].rateRec / 60));
                            dir[3].stop = dir[3].stop.AddMinutes(-dir[3].stop.Minute % (dir[3].rateRec / 60));
                        }
                    }
                }
                // Misure VDIP
                reader.BaseStream.Seek(16, SeekOrigin.Begin);
                // Header slot at byte 16. This archive stores its record size as a third 32-bit
                // header field, so the first timestamp sits at +12 and each record's timestamp
                // lies 4 bytes into the record; seekToDate and gotoNextRecord apply the same
                // 4-byte shift.
                dir[4].startOffset = reader.ReadUInt32();
                if (dir[4].startOffset == 56) newVQMFormat = true;
                dir[4].isPresent = false;
                if (dir[4].startOffset != 0)
                {
                    dir[4].isPresent = true;
                    isEmpty = false;
                    reader.BaseStream.Seek(dir[4].startOffset, SeekOrigin.Begin);
                    dir[4].fileSize = reader.ReadInt32();
                    dir[4].recordCount = reader.ReadInt32();
                    // sizeRec is read rather than derived from the length, and no bytes are
                    // skipped between wiring and the period.
                    dir[4].sizeRec = reader.ReadInt32();
                    dir[4].startYear = reader.ReadInt16();
                    dir[4].startDay = reader.ReadChar();
                    dir[4].startMonth = reader.ReadChar();
                    dir[4].startMinutes = reader.ReadChar();
                    dir[4].startHours = reader.ReadChar();
                    dir[4].vNom = reader.ReadSingle();
                    dir[4].wiring = reader.ReadInt16();
                    dir[4].rateRec = reader.ReadInt16() * 60;
                    // Last record's timestamp: records begin at +8 and the timestamp is 4 bytes
                    // in. Example: startOffset 200, sizeRec 40, recordCount 5 give 200 + 8 + 160 +
                    // 4 = 372.
                    reader.BaseStream.Seek(dir[4].startOffset + 8 + dir[4].sizeRec * (dir[4].recordCount - 1)+4, SeekOrigin.Begin);
                    dir[4].stopYear = reader.ReadInt16();
                    dir[4].stopDay = reader.ReadChar();
                    dir[4].stopMonth = reader.ReadChar();
                    dir[4].stopMinutes = reader.ReadChar();
                    dir[4].stopHours = reader.ReadChar();
                    dir[4].start = new DateTime(dir[4].startYear, dir[4].startMonth, dir[4].startDay, dir[4].startHours, dir[4].startMinutes, 0);
                    dir[4].stop = new DateTime(dir[4].stopYear, dir[4].stopMonth, dir[4].stopDay, dir[4].stopHours, dir[4].stopMinutes, 0);
                    if (scanFirst)
                    {
                        // +12 is the first record's timestamp, record start +8 plus the 4-byte
                        // shift.
                        reader.BaseStream.Seek(dir[4].startOffset + 12, SeekOrigin.Begin);
                        for (i = 0; i < dir[4].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if (lowestCdt < dir[4].start) dir[4].start = lowestCdt;
                            if (lowestCdt > dir[4].stop) dir[4].stop = lowestCdt;
                            reader.BaseStream.Seek(dir[4].sizeRec - 6, SeekOrigin.Current);
                        }
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[4].start = dir[4].start.AddSeconds(dir[4].rateRec);
                            dir[4].stop = dir[4].stop.AddSeconds(dir[4].rateRec);
                            dir[4].start = dir[4].start.AddMinutes(-dir[4].start.Minute % (dir[4].rateRec / 60));
                            dir[4].stop = dir[4].stop.AddMinutes(-dir[4].stop.Minute % (dir[4].rateRec / 60));
                        }

                    }
                }
                // Misure THDI
                reader.BaseStream.Seek(24, SeekOrigin.Begin);
                // Header slot at byte 24, same layout as slot 0; the active power, reactive power,
                // apparent power and current columns all read this archive.
                dir[5].startOffset = reader.ReadUInt32();
                if (dir[5].startOffset == 56) newVQMFormat = true;
                dir[5].isPresent = false;
                if (dir[5].startOffset != 0)
                {
                    dir[5].isPresent = true;
                    isEmpty = false;
                    reader.BaseStream.Seek(dir[5].startOffset, SeekOrigin.Begin);
                    dir[5].fileSize = reader.ReadInt32();
                    dir[5].recordCount = reader.ReadInt32();
                    dir[5].startYear = reader.ReadInt16();
                    dir[5].startDay = reader.ReadChar();
                    dir[5].startMonth = reader.ReadChar();
                    dir[5].startMinutes = reader.ReadChar();
                    dir[5].startHours = reader.ReadChar();
                    dir[5].vNom = reader.ReadSingle();
                    dir[5].wiring = reader.ReadInt16();
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    dir[5].rateRec = reader.ReadInt16() * 60;
                    dir[5].sizeRec = (dir[5].fileSize - 8) / dir[5].recordCount;
                    reader.BaseStream.Seek(dir[5].startOffset + 8 + dir[5].sizeRec * (dir[5].recordCount - 1), SeekOrigin.Begin);
                    dir[5].stopYear = reader.ReadInt16();
                    dir[5].stopDay = reader.ReadChar();
                    dir[5].stopMonth = reader.ReadChar();
                    dir[5].stopMinutes = reader.ReadChar();
                    dir[5].stopHours = reader.ReadChar();
                    dir[5].start = new DateTime(dir[5].startYear, dir[5].startMonth, dir[5].startDay, dir[5].startHours, dir[5].startMinutes, 0);
                    dir[5].stop = new DateTime(dir[5].stopYear, dir[5].stopMonth, dir[5].stopDay, dir[5].stopHours, dir[5].stopMinutes, 0);
                    if (scanFirst)
                    {
                        reader.BaseStream.Seek(dir[5].startOffset + 8, SeekOrigin.Begin);
                        for (i = 0; i < dir[5].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if (lowestCdt < dir[5].start) dir[5].start = lowestCdt;
                            if (lowestCdt > dir[5].stop) dir[5].stop = lowestCdt;
                            reader.BaseStream.Seek(dir[5].sizeRec - 6, SeekOrigin.Current);
                        }
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[5].start = dir[5].start.AddSeconds(dir[5].rateRec);
                            dir[5].stop = dir[5].stop.AddSeconds(dir[5].rateRec);
                            dir[5].start = dir[5].start.AddMinutes(-dir[5].start.Minute % (dir[5].rateRec / 60));
                            dir[5].stop = dir[5].stop.AddMinutes(-dir[5].stop.Minute % (dir[5].rateRec / 60));
                        }
                    }
                }
                // Misure PQU inviluppi
                reader.BaseStream.Seek(32, SeekOrigin.Begin);
                // Header slot at byte 32, read by getThdI.
                dir[6].startOffset = reader.ReadUInt32();
                if (dir[6].startOffset == 56) newVQMFormat = true;
                dir[6].isPresent = false;
                if (dir[6].startOffset != 0)
                {
                    dir[6].isPresent = true;
                    isEmpty = false;
                    reader.BaseStream.Seek(dir[6].startOffset, SeekOrigin.Begin);
                    dir[6].fileSize = reader.ReadInt32();
                    dir[6].recordCount = reader.ReadInt32();
                    dir[6].startYear = reader.ReadInt16();
                    dir[6].startDay = reader.ReadChar();
                    dir[6].startMonth = reader.ReadChar();
                    dir[6].startMinutes = reader.ReadChar();
                    dir[6].startHours = reader.ReadChar();
                    // No vNom is read in this archive, so wiring follows the timestamp directly
                    // and the period is read 10 bytes after the timestamp instead of 14.
                    dir[6].wiring = reader.ReadInt16();
                    reader.BaseStream.Seek(2, SeekOrigin.Current);
                    dir[6].rateRec = reader.ReadInt16() * 60;
                    dir[6].sizeRec = (dir[6].fileSize - 8) / dir[6].recordCount;
                    reader.BaseStream.Seek(dir[6].startOffset + 8 + dir[6].sizeRec * (dir[6].recordCount - 1), SeekOrigin.Begin);
                    dir[6].stopYear = reader.ReadInt16();
                    dir[6].stopDay = reader.ReadChar();
                    dir[6].stopMonth = reader.ReadChar();
                    dir[6].stopMinutes = reader.ReadChar();
                    dir[6].stopHours = reader.ReadChar();
                    dir[6].start = new DateTime(dir[6].startYear, dir[6].startMonth, dir[6].startDay, dir[6].startHours, dir[6].startMinutes, 0);
                    dir[6].stop = new DateTime(dir[6].stopYear, dir[6].stopMonth, dir[6].stopDay, dir[6].stopHours, dir[6].stopMinutes, 0);
                    if (scanFirst)
                    {
                        reader.BaseStream.Seek(dir[6].startOffset + 8, SeekOrigin.Begin);
                        for (i = 0; i < dir[6].recordCount; i++)
                        {
                            year = reader.ReadInt16();
                            day = reader.ReadChar();
                            month = reader.ReadChar();
                            minutes = reader.ReadChar();
                            hours = reader.ReadChar();
                            lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                            if (lowestCdt < dir[6].start) dir[6].start = lowestCdt;
                            if (lowestCdt > dir[6].stop) dir[6].stop = lowestCdt;
                            reader.BaseStream.Seek(dir[6].sizeRec - 6, SeekOrigin.Current);
                        }
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[6].start = dir[6].start.AddSeconds(dir[6].rateRec);
                            dir[6].stop = dir[6].stop.AddSeconds(dir[6].rateRec);
                            dir[6].start = dir[6].start.AddMinutes(-dir[6].start.Minute % (dir[6].rateRec / 60));
                            dir[6].stop = dir[6].stop.AddMinutes(-dir[6].stop.Minute % (dir[6].rateRec / 60));
                        }
                    }
                }
                // Misure Energy
                uint effDur;
                // The energy slot at header byte 36 is read only when newVQMFormat was set above;
                // otherwise slot 7 stays absent after the reset.
                if (newVQMFormat)
                {
                    reader.BaseStream.Seek(36, SeekOrigin.Begin);
                    dir[7].startOffset = reader.ReadUInt32();
                    dir[7].isPresent = false;
                    if (dir[7].startOffset != 0)
                    {
                        dir[7].isPresent = true;
                        isEmpty = false;
                        reader.BaseStream.Seek(dir[7].startOffset, SeekOrigin.Begin);
                        dir[7].fileSize = reader.ReadInt32();
                        dir[7].recordCount = reader.ReadInt32();
                        dir[7].startYear = reader.ReadInt16();
                        dir[7].startDay = reader.ReadChar();
                        dir[7].startMonth = reader.ReadChar();
                        dir[7].startMinutes = reader.ReadChar();
                        dir[7].startHours = reader.ReadChar();
                        dir[7].vNom = reader.ReadSingle();
                        dir[7].wiring = reader.ReadInt16();
                        // In this archive a 32-bit effective duration in seconds takes the place
                        // of the two skipped bytes, so the period comes after it.
                        dir[7].effectiveDuration = reader.ReadUInt32();
                        dir[7].rateRec = reader.ReadInt16() * 60;
                        // Effective duration is capped at the period and rounded up to it when
                        // within 10 seconds. Example: period 600 turns 620 into 600 and 595 into
                        // 600, and leaves 450. The int minus uint subtraction is evaluated in
                        // long, so it cannot wrap.
                        if (dir[7].effectiveDuration > dir[7].rateRec) dir[7].effectiveDuration = (uint)dir[7].rateRec;
                        if(dir[7].rateRec-dir[7].effectiveDuration<10) dir[7].effectiveDuration = (uint)dir[7].rateRec;


                        // Same size rule as the other archives: (length - 8) / count.
                        dir[7].sizeRec = (dir[7].fileSize - 8) / dir[7].recordCount;
                        dir[7].start = new DateTime(dir[7].startYear, dir[7].startMonth, dir[7].startDay, dir[7].startHours, dir[7].startMinutes, 0);
                        // End-of-period marking here adds the effective duration rather than the
                        // full period, rounds seconds above 30 up to the next minute, snaps
                        // minutes down to the period and zeroes the seconds. Example with period
                        // 600: 10:00 plus 450 s is 10:07:30, snapped to 10:00:30 and cleared to
                        // 10:00; 10:02 plus 500 s is 10:10:20, cleared to 10:10.
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[7].start = dir[7].start.AddSeconds(dir[7].effectiveDuration);
                            if (dir[7].start.Second > 30) dir[7].start = dir[7].start.AddSeconds(60 - dir[7].start.Second);
                            dir[7].start = dir[7].start.AddMinutes(-dir[7].start.Minute % (dir[7].rateRec / 60));
                            dir[7].start = dir[7].start.AddSeconds(- dir[7].start.Second);
                        }
                        // Stop comes from the last record, adjusted by that record's own effective
                        // duration rather than the first record's.
                        reader.BaseStream.Seek(dir[7].startOffset + 8 + dir[7].sizeRec * (dir[7].recordCount - 1), SeekOrigin.Begin);
                        dir[7].stopYear = reader.ReadInt16();
                        dir[7].stopDay = reader.ReadChar();
                        dir[7].stopMonth = reader.ReadChar();
                        dir[7].stopMinutes = reader.ReadChar();
                        dir[7].stopHours = reader.ReadChar();
                        // The 6 skipped bytes are vNom and wiring, leaving the reader on the last
                        // record's effective duration.
                        reader.BaseStream.Seek(6, SeekOrigin.Current);
                        dir[7].effectiveDuration = reader.ReadUInt32();
                        if (dir[7].effectiveDuration > dir[7].rateRec) dir[7].effectiveDuration = (uint)dir[7].rateRec;
                        if(dir[7].rateRec-dir[7].effectiveDuration<10) dir[7].effectiveDuration = (uint)dir[7].rateRec;
                        dir[7].stop = new DateTime(dir[7].stopYear, dir[7].stopMonth, dir[7].stopDay, dir[7].stopHours, dir[7].stopMinutes, 0);
                        if (comboBoxMarking.SelectedIndex == 0)
                        {
                            dir[7].stop = dir[7].stop.AddSeconds(dir[7].effectiveDuration);
                            //Sommo 60s -Secondi se maggiori di 30
                            if (dir[7].stop.Second > 30) dir[7].stop = dir[7].stop.AddSeconds(60 - dir[7].stop.Second);
                            // Azzera i minuti
                            dir[7].stop = dir[7].stop.AddMinutes(-dir[7].stop.Minute % (dir[7].rateRec / 60));
                        }
                        // Scans every record as for the other archives, but applies each record's
                        // own effective duration before comparing, so start and stop are in the
                        // same marked time as the rows.
                        if (scanFirst)
                        {
                            reader.BaseStream.Seek(dir[7].startOffset + 8, SeekOrigin.Begin);
                            for (i = 0; i < dir[7].recordCount; i++)
                            {
                                year = reader.ReadInt16();
                                day = reader.ReadChar();
                                month = reader.ReadChar();
                                minutes = reader.ReadChar();
                                hours = reader.ReadChar();
                                // Each record's effective duration sits 12 bytes in; after reading
                                // it the reader is 16 bytes in, which the later skip of sizeRec -
                                // 16 accounts for.
                                reader.BaseStream.Seek(6, SeekOrigin.Current);
                                effDur = reader.ReadUInt32();
                                if (effDur > dir[7].rateRec) effDur = (uint)dir[7].rateRec;
                                if (dir[7].rateRec - effDur < 10) effDur = (uint)dir[7].rateRec;
                                // With marking 1 the raw timestamp is compared, matching how
                                // checkValidRpy treats the other archives in that mode.
                                lowestCdt = new DateTime(year, month, day, hours, minutes, 0);
                                if (comboBoxMarking.SelectedIndex == 0)
                                {
                                    lowestCdt = lowestCdt.AddSeconds(effDur);
                                    if (lowestCdt.Second > 30) lowestCdt = lowestCdt.AddSeconds(60 - lowestCdt.Second);
                                    lowestCdt = lowestCdt.AddMinutes(-lowestCdt.Minute % (dir[7].rateRec / 60));
                                }
                                if (lowestCdt < dir[7].start) dir[7].start = lowestCdt;
                                if (lowestCdt > dir[7].stop) dir[7].stop = lowestCdt;
                                // offset 16 bytd
                                reader.BaseStream.Seek(dir[7].sizeRec - 16, SeekOrigin.Current);

                            }
                        }
                    }
                }
                // startDate and stopDate gather the earliest start and latest stop over present
                // archives; result records that the first present archive has seeded them, so
                // later ones only widen the range.
                DateTime startDate = DateTime.MinValue;
                DateTime stopDate = DateTime.MinValue;
                bool result = false;
                if (dir[0].isPresent)
                {
                    startDate = dir[0].start;
                    stopDate = dir[0].stop;
                    result = true;
                }
                if (dir[1].isPresent)
                {
                    if (result)
                    {
                        if(dir[1].start<startDate) startDate = dir[1].start;
                        if (dir[1].stop>stopDate) stopDate = dir[1].stop;
                    } else
                    {
                        startDate = dir[1].start;
                        stopDate = dir[1].stop;
                        result = true;
                    }
                }
                if (dir[2].isPresent)
                {
                    if (result)
                    {
                        if (dir[2].start < startDate) startDate = dir[2].start;
                        if (dir[2].stop > stopDate) stopDate = dir[2].stop;
                    }
                    else
                    {
                        startDate = dir[2].start;
                        stopDate = dir[2].stop;
                        result = true;
                    }
                }
                if (dir[3].isPresent)
                {
                    if (result)
                    {
                        if (dir[3].start < startDate) startDate = dir[3].start;
                        if (dir[3].stop > stopDate) stopDate = dir[3].stop;
                    }
                    else
                    {
                        startDate = dir[3].start;
                        stopDate = dir[3].stop;
                        result = true;
                    }
                }
                if (dir[4].isPresent)
                {
                    if (result)
                    {
                        if (dir[4].start < startDate) startDate = dir[4].start;
                        if (dir[4].stop > stopDate) stopDate = dir[4].stop;
                    }
                    else
                    {
                        startDate = dir[4].start;
                        stopDate = dir[4].stop;
                        result = true;
                    }
                }
                if (dir[5].isPresent)
                {
                    if (result)
                    {
                        if (dir[5].start < startDate) startDate = dir[5].start;
                        if (dir[5].stop > stopDate) stopDate = dir[5].stop;
                    }
                    else
                    {
                        startDate = dir[5].start;
                        stopDate = dir[5].stop;
                        result = true;
                    }
                }
                if (dir[6].isPresent)
                {
                    if (result)
                    {
                        if (dir[6].start < startDate) startDate = dir[6].start;
                        if (dir[6].stop > stopDate) stopDate = dir[6].stop;
                    }
                    else
                    {
                        startDate = dir[6].start;
                        stopDate = dir[6].stop;
                        result = true;
                    }
                }
                if (dir[7].isPresent)
                {
                    if (result)
                    {
                        if (dir[7].start < startDate) startDate = dir[7].start;
                        if (dir[7].stop > stopDate) stopDate = dir[7].stop;
                    }
                    else
                    {
                        startDate = dir[7].start;
                        stopDate = dir[7].stop;
                        result = true;
                    }
                }
                // Closed here on success; the catch closes it on failure.
                reader.Close();
            }
            catch (Exception exp)
            {
                // Any parse failure, from a short file to an impossible date or a zero divisor,
                // rejects the whole file with one message; slots parsed before the failure keep
                // their isPresent flags.
                if (reader != null) reader.Close();
                MessageBox.Show($"Errore in lettura file: {exp.Message}", "Errore", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            // True means the header parsed; isEmpty separately tells ApplicationIdle whether any
            // archive was found.
            return true;
        }
        /// <summary>
        /// Earliest start over present archives, using dir as checkValidRpy or DoWork last left it;
        /// with no archive present it returns default(DateTime), year 1.
        /// </summary>
        private DateTime getMinDate()
        {
            DateTime minDate = new DateTime();
            bool first = true;
            for (int i = 0; i < dir.Length; i++)
            {
                if (dir[i].isPresent)
                {
                    if (first)
                    {
                        minDate = dir[i].start;
                        first = false;
                    }
                    else
                    {
                        if (dir[i].start< minDate)
                            minDate = dir[i].start;
                    }
                }
            }
            return minDate;
        }
        /// <summary>
        /// Latest stop over present archives; like getMinDate it returns year 1 when none is
        /// present.
        /// </summary>
        private DateTime getMaxDate()
        {
            DateTime maxDate = new DateTime();
            bool first = true;
            for (int i = 0; i < dir.Length; i++)
            {
                if (dir[i].isPresent)
                {
                    if (first)
                    {
                        maxDate = dir[i].stop;
                        first = false;
                    }
                    else
                    {
                        if (dir[i].stop > maxDate)
                            maxDate = dir[i].stop;
                    }
                }
            }
            return maxDate;
        }

        /// <summary>
        /// Sets the pickers to the file's first and last record. A date out of the pickers' range,
        /// as for a file with no records, falls back to the current time.
        /// </summary>
        private void setDateRange()
        {
            DateTime dateTime;
            try
            {
                dateTime = getMinDate();
                // Value is assigned first; the catch takes over when Value throws, and Text then
                // shows the current time in the picker's format.
                dateTimePickerStart.Value = dateTime;
                dateTimePickerStart.Text = dateTime.ToString("dd/MM/yyyy HH:mm");
            }
            catch (Exception)
            {
                dateTimePickerStart.Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            }
            try
            {
                dateTime = getMaxDate();
                dateTimePickerStop.Value = dateTime;
                dateTimePickerStop.Text = dateTime.ToString("dd/MM/yyyy HH:mm");
            }
            catch (Exception)
            {
                dateTimePickerStop.Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            }
            // A newly loaded range clears completed, so Convert re-enables even after a previous
            // success.
            completed = false;
            toolStripProgressBar1.Visible = false;
        }

        /// <summary>
        /// Earliest current timestamp (cdt) over archives still present. When every archive has run
        /// out it returns new DateTime(), the same value as DoWork's new DateTime(0), which the
        /// conversion loops use to stop.
        /// </summary>
        private DateTime getLowestDate()
        {
            DateTime lowestDate = new DateTime();
            bool first = true;
            for (int i = 0; i < dir.Length; i++)
            {
                if (dir[i].isPresent)
                {
                    if (first)
                    {
                        lowestDate = dir[i].cdt;
                        first = false;
                    }
                    else
                    {
                        if (dir[i].cdt < lowestDate)
                        {
                            lowestDate = dir[i].cdt;
                        }
                    }
                }
            }
            return lowestDate;
        }

        /// <summary>
        /// Puts an archive on its first record, in file order, whose marked timestamp is not before
        /// dtRef, leaving offset and cdt there. Returns false when the archive is absent, runs out
        /// first, or a read fails; DoWork stores the result as isPresent, so such an archive drops
        /// out of the merge.
        /// </summary>
        private bool seekToDate(int archive, DateTime dtRef, BinaryReader reader)
        {
            if (!dir[archive].isPresent)
            {
                return false;
            }
            int offs = 0;
            // Slot 4's timestamps lie 4 bytes into each record, matching its header layout.
            if (archive == 4) offs = 4;
            try
            {
                // Starts at the first record, past the archive's 8-byte length and count.
                dir[archive].offset = dir[archive].startOffset + 8;
                reader.BaseStream.Seek(dir[archive].offset + offs, SeekOrigin.Begin);
                short year = reader.ReadInt16();
                char day = reader.ReadChar();
                char month = reader.ReadChar();
                char hours = reader.ReadChar();
                char minutes = reader.ReadChar();
                // The fifth byte is the minute and the sixth the hour, as in checkValidRpy: the
                // byte read into hours is passed as the minute argument and the one read into
                // minutes as the hour.
                dir[archive].cdt = new DateTime(year, month, day, minutes, hours, 0);
                // End-of-period marking moves cdt by the full period and snaps the minutes, as
                // checkValidRpy does. For slot 7 the record's effective duration is also read,
                // clamped and kept in dir[7].effectiveDuration for DoWork's zero test, while cdt
                // still moves by rateRec; with marking 1 it is not refreshed here.
                if (markingType == 0)
                {
                    if (archive == 7)
                    {
                        reader.BaseStream.Seek(6, SeekOrigin.Current);
                        dir[archive].effectiveDuration = reader.ReadUInt32();
                        if (dir[archive].effectiveDuration > dir[archive].rateRec) dir[archive].effectiveDuration = (uint)dir[archive].rateRec;
                        if (dir[archive].rateRec - dir[archive].effectiveDuration < 10) dir[archive].effectiveDuration = (uint)dir[archive].rateRec;
                        dir[archive].cdt = dir[archive].cdt.AddSeconds(dir[archive].rateRec);
                    }
                    else dir[archive].cdt = dir[archive].cdt.AddSeconds(dir[archive].rateRec);
                    dir[archive].cdt = dir[archive].cdt.AddMinutes(-dir[archive].cdt.Minute % (dir[archive].rateRec / 60));
                }
                // Steps one record at a time until cdt reaches dtRef or the offset passes the
                // archive's end.
                while (dir[archive].cdt < dtRef)
                {
                    dir[archive].offset += (uint)dir[archive].sizeRec;
                    // The end is startOffset + fileSize, since fileSize covers the 8 header bytes
                    // and all records.
                    if (dir[archive].offset >= dir[archive].startOffset + dir[archive].fileSize) break;
                    // Skip byte date time
                    reader.BaseStream.Seek(dir[archive].offset+offs, SeekOrigin.Begin);
                    year = reader.ReadInt16();
                    day = reader.ReadChar();
                    month = reader.ReadChar();
                    hours = reader.ReadChar();
                    minutes = reader.ReadChar();
                    dir[archive].cdt = new DateTime(year, month, day, minutes, hours, 0);
                    if (markingType == 0)
                    {
                        if (archive == 7)
                        {
                            reader.BaseStream.Seek(6, SeekOrigin.Current);
                            dir[archive].effectiveDuration = reader.ReadUInt32();
                            if (dir[archive].effectiveDuration > dir[archive].rateRec) dir[archive].effectiveDuration = (uint)dir[archive].rateRec;
                            if (dir[archive].rateRec - dir[archive].effectiveDuration < 10) dir[archive].effectiveDuration = (uint)dir[archive].rateRec;
                            dir[archive].cdt = dir[archive].cdt.AddSeconds(dir[archive].rateRec);
                        }
                        else dir[archive].cdt = dir[archive].cdt.AddSeconds(dir[archive].rateRec);
                        dir[archive].cdt = dir[archive].cdt.AddMinutes(-dir[archive].cdt.Minute % (dir[archive].rateRec/60));
                    }

                }
                // True only when the walk stopped on a record inside the archive, one at or after
                // dtRef.
                return (dir[archive].offset < dir[archive].startOffset + dir[archive].fileSize);
            }
            catch (Exception exp)
            {
                showError(exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Advances every present archive whose cdt equals the timestamp just written, so archives
        /// sharing that time move together, and marks an archive absent once its last record has
        /// been used.
        /// </summary>
        private bool gotoNextRecord(DateTime cdt, BinaryReader reader)
        {
            try
            {
                for (int i = 0; i < dir.Length; i++)
                {
                    if (dir[i].isPresent)
                    {
                        if (dir[i].cdt == cdt)
                        {
                            // Example: startOffset 56, fileSize 308, sizeRec 100 put records at
                            // 64, 164 and 264; from 264, 264 + 100 = 364 is not below 56 + 308, so
                            // the archive ends.
                            if (dir[i].offset + dir[i].sizeRec < dir[i].startOffset + dir[i].fileSize)
                            {
                                dir[i].offset += (uint)dir[i].sizeRec;
                                int offs = 0;
                                if (i == 4) offs = 4;
                                reader.BaseStream.Seek(dir[i].offset + offs, SeekOrigin.Begin);
                                short year = reader.ReadInt16();
                                char day = reader.ReadChar();
                                char month = reader.ReadChar();
                                char hours = reader.ReadChar();
                                char minutes = reader.ReadChar();
                                dir[i].cdt = new DateTime(year, month, day, minutes, hours, 0);
                                if (markingType == 0)
                                {
                                    if (i == 7)
                                    {
                                        reader.BaseStream.Seek(6, SeekOrigin.Current);
                                        dir[i].effectiveDuration = reader.ReadUInt32();
                                        if (dir[i].effectiveDuration > dir[i].rateRec) dir[i].effectiveDuration = (uint)dir[i].rateRec;
                                        if (dir[i].rateRec - dir[i].effectiveDuration < 10) dir[i].effectiveDuration = (uint)dir[i].rateRec;
                                        dir[i].cdt = dir[i].cdt.AddSeconds(dir[i].rateRec);
                                    }
                                    else dir[i].cdt = dir[i].cdt.AddSeconds(dir[i].rateRec);
                                    dir[i].cdt = dir[i].cdt.AddMinutes(-dir[i].cdt.Minute % (dir[i].rateRec/60));
                                } 
                            }
                            else
                                dir[i].isPresent = false;
                        }
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Maps an archive slot to an entry of the table, with slots above numArchives mapped as
        /// slot 0. Example: slot 5 gives 6, slot 7 gives 9, slots 8 to 13 give 0.
        /// </summary>
        private int archiveToIndex(int archive)
        {
            int[] convert = { 0, 1, 2, 3, 4, 6, 8, 9, 0,0,0,0,0,0 };
            if (archive > numArchives) archive = 0;
            return convert[archive];
        }

        /// <summary>
        /// Shows an error from the worker on the UI thread and waits for it to be closed.
        /// </summary>
        private void showError(string message)
        {
            // Send blocks the worker until the message box is closed and the status text is set.
            uiContext.Send(delegate
            {
                MessageBox.Show(message, "Errore", System.Windows.Forms.MessageBoxButtons.OK);
                toolStripStatusLabelInfo.Text = "Errore.";
            }, null);
        }

        /// <summary>
        /// When nothing is running, Close triggers FormClosing and so saveSettings. While running
        /// it asks first, then requests cancellation; the worker sees it after the current row,
        /// closes its CSV and returns without setting completed.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            if (!running) Close();
            else
            {
                DialogResult result = MessageBox.Show("Interrompere la conversione del file ?", "Annulla conversione", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // running is cleared at once, so ProgressChanged stops moving the bar while
                    // the worker winds down.
                    backgroundWorker1.CancelAsync();
                    running = false;
                    toolStripStatusLabelInfo.Text = "Operazione interrotta.";
                }
            }
        }

        /// <summary>
        /// True when the selected profile holds any code written to the measures file; it reads the
        /// combo's current index, so it belongs on the UI thread.
        /// </summary>
        private bool measuresToConvert()
        {
            string s = profile[comboBoxProfile.SelectedIndex];
            string[] p = s.Split(';');
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == "V" || p[i] == "I" || p[i] == "P" || p[i] == "Q" || p[i] == "S" ||
                                p[i] == "THDV" || p[i] == "THDI" || p[i] == "FLK" || p[i] == "UNB" || p[i] == "FREQ") return true;
            }
            return false;
        }

        /// <summary>
        /// True when the selected profile holds any energy code; the energy pass also needs slot 7
        /// in the file.
        /// </summary>
        private bool energyToConvert()
        {
            string s = profile[comboBoxProfile.SelectedIndex];
            string[] p = s.Split(';');
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == "WH+" || p[i] == "WH-" || p[i] == "QH1" || p[i] == "QH2" || p[i] == "QH3" || p[i] == "QH4")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match of one code in the profile chosen at Convert. Example: with
        /// P;V;WH+ the code V matches and v does not.
        /// </summary>
        private bool hasMeasure(string m)
        {
            string s = profile[selectedProfile];
            string[] p = s.Split(';');
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == m) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the header in the same code order as writeMeasureCsv builds rows, so each column
        /// lines up with its values; a new code has to go in the same position in both.
        /// </summary>
        private bool writeHeaderMeasures(System.IO.TextWriter writer)
        {
            string record = "Data e ora";
            try
            {
                if (hasMeasure("P"))
                {
                    // record starts as the date column and only grows, so this test is true every
                    // time and each group gets its leading separator.
                    if (record != "") record += separator;
                    record += $"Potenza Attiva fase 1 (W){separator}" +
                              $"Potenza Attiva fase 2 (W){separator}" +
                              $"Potenza Attiva fase 3 (W)";
                }
                if (hasMeasure("V"))
                {
                    if (record != "") record += separator;
                    record += $"Tensioni di fase 1 (V){separator}" +
                              $"Tensione di fase 2 (V){separator}" +
                              $"Tensione di fase 3 (V)";
                }
                if (hasMeasure("THDV"))
                {
                    if (record != "") record += separator;
                    record += $"ThdV fase 1 (%){separator}" +
                              $"ThdV fase 2 (%){separator}" +
                              $"ThdV fase 3 (%)";
                }
                if (hasMeasure("THDI"))
                {
                    if (record != "") record += separator;
                    record += $"ThdI fase 1 (%){separator}" +
                              $"ThdI fase 2 (%){separator}" +
                              $"ThdI fase 3 (%)";
                }
                if (hasMeasure("UNB"))
                {
                    if (record != "") record += separator;
                    record += $"Squilibrio (%)";
                }
                if (hasMeasure("FREQ"))
                {
                    if (record != "") record += separator;
                    record += $"Frequenza (Hz)";
                }
                if (hasMeasure("FLK"))
                {
                    if (record != "") record += separator;
                    record += $"Flicker Pst fase 1{separator}" +
                              $"Flicker Pst fase 2{separator}" +
                              $"Flicker Pst fase 3{separator}" +
                              $"Flicker Plt fase 1{separator}" +
                              $"Flicker Plt fase 2{separator}" +
                              $"Flicker Plt fase 3";
                }
                if (hasMeasure("I"))
                {
                    if (record != "") record += separator;
                    record += $"Corrente fase 1 (A){separator}" +
                              $"Corrente fase 2 (A){separator}" +
                              $"Corrente fase 3 (A)";
                }
                if (hasMeasure("Q"))
                {
                    if (record != "") record += separator;
                    record += $"Potenza Reattiva trifase (VAr)";
                }
                if (hasMeasure("S"))
                {
                    if (record != "") record += separator;
                    record += $"Potenza Apparente trifase (VA)";
                }
                // A write failure is shown through showError and the method gives false.
                writer.WriteLine(record);
                return true;
            }
            catch (Exception exp)
            {
                showError(exp.Message);

            }
            return false;
        }

        /// <summary>
        /// Energy rows start with the date and the effective duration, so those two columns are
        /// fixed and the codes follow in writeEnergyCsv's order.
        /// </summary>
        private bool writeHeaderEnergy(System.IO.TextWriter writer)
        {
            string record = "Data e ora" + separator + "Durata effettiva (sec)";
            try
            {
                if (hasMeasure("WH+"))
                {
                    if (record != "") record += separator;
                    record += $"Energia Attiva prelevata fase 1 (Wh){separator}" +
                              $"Energia Attiva prelevata fase 2 (Wh){separator}" +
                              $"Energia Attiva prelevata fase 3 (Wh)";
                }
                if (hasMeasure("WH-"))
                {
                    if (record != "") record += separator;
                    record += $"Energia Attiva immessa fase 1 (Wh){separator}" +
                              $"Energia Attiva immessa fase 2 (Wh){separator}" +
                              $"Energia Attiva immessa fase 3 (Wh)";
                }
                if (hasMeasure("QH1"))
                {
                    if (record != "") record += separator;
                    record += $"Energia Reattiva Q1 (VArh)";
                }
                if (hasMeasure("QH2"))
                {
                    if (record != "") record += separator;
                    record += $"Energia Reattiva Q2 (VArh)";
                }
                if (hasMeasure("QH3"))
                {
                    if (record != "") record += separator;
                    record += $"Energia Reattiva Q3 (VArh)";
                }
                if (hasMeasure("QH4"))
                {
                    if (record != "") record += separator;
                    record += $"Energia Reattiva Q4 (VArh)";
                }
                writer.WriteLine(record);
                return true;
            }
            catch (Exception exp)
            {
                showError(exp.Message);

            }
            return false;
        }

        /// <summary>
        /// The empty fallback is two separators, so a row keeps one field per header when the
        /// archive has no record at cdt.
        /// </summary>
        private string getActivePower(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[5].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[5].offset + 10, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                // The flag word at +10 sits where checkValidRpy reads wiring. When it is zero,
                // three per-phase values at +100, +112 and +124 are written; otherwise one value
                // from +72 fills the first column and the other two stay empty.
                if (dataQ == 0)
                {
                    reader.BaseStream.Seek(dir[5].offset + 100, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    // Width 10 with three decimals, padded on the left in the current culture's
                    // number format: 230.5 gives three blanks then 230.500 with the culture's
                    // decimal mark, so the separator has to differ from that mark for columns to
                    // split.
                    record = string.Format("{0, 10:f3}", value);
                    reader.BaseStream.Seek(dir[5].offset + 112, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 10:f3}", value);
                    reader.BaseStream.Seek(dir[5].offset + 124, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 10:f3}", value);
                } else
                {
                    reader.BaseStream.Seek(dir[5].offset + 72, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record = string.Format("{0, 10:f3}", value);
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }

        /// <summary>
        /// One column from +36 of slot 5's current record. The empty string on a missed timestamp
        /// still counts as one field, since writeMeasureCsv adds the separator before it.
        /// </summary>
        private string getReactivePower(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[5].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[5].offset + 36, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 10:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }
        /// <summary>
        /// As getReactivePower, reading the float at +48.
        /// </summary>
        private string getApparentPower(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[5].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[5].offset + 48, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 10:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }

        /// <summary>
        /// Reads slot 0's current record: phase 1 at +24 in every case, phases 2 and 3 at +38 and
        /// +52 only when the word at +10 is zero. Each path returns exactly three fields, matching
        /// the three-column header.
        /// </summary>
        private string getVoltage(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[0].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[0].offset + 10, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[0].offset + 24, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 10:f3}", value);
                if (dataQ == 0)
                {
                    reader.BaseStream.Seek(dir[0].offset + 38, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 10:f3}", value);
                    reader.BaseStream.Seek(dir[0].offset + 52, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 10:f3}", value);
                } else
                {
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }

        /// <summary>
        /// Same pattern on slot 5, with phases at +56, +74 and +88.
        /// </summary>
        private string getCurrent(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[5].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[5].offset + 10, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[5].offset + 56, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 10:f3}", value);
                if (dataQ == 0)
                {
                    reader.BaseStream.Seek(dir[5].offset + 74, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 10:f3}", value);
                    reader.BaseStream.Seek(dir[5].offset + 88, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 10:f3}", value);
                } else
                {
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }

        /// <summary>
        /// Slot 3, phases at +24, +38 and +52, printed at width 8 with two decimals.
        /// </summary>
        private string getThdV(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[3].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[3].offset + 10, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[3].offset + 24, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 8:f2}", value);
                if (dataQ == 0)
                {
                    reader.BaseStream.Seek(dir[3].offset + 38, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 8:f2}", value);
                    reader.BaseStream.Seek(dir[3].offset + 52, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 8:f2}", value);
                } else
                {
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }

        /// <summary>
        /// Slot 6, whose flag word is at +6, the position checkValidRpy reads as this archive's
        /// wiring, and whose phases lie 26 bytes apart at +24, +50 and +76.
        /// </summary>
        private string getThdI(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[6].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[6].offset + 6, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[6].offset + 24, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 8:f2}", value);
                if (dataQ == 0)
                {
                    reader.BaseStream.Seek(dir[6].offset + 50, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 8:f2}", value);
                    reader.BaseStream.Seek(dir[6].offset + 76, SeekOrigin.Begin);
                    value = reader.ReadSingle();
                    record += separator + string.Format("{0, 8:f2}", value);
                } else
                {
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }

        /// <summary>
        /// One column from slot 2 at +24, three decimals.
        /// </summary>
        private string getUnb(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[2].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[2].offset + 24, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 8:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }
        /// <summary>
        /// One column from slot 1 at +24, three decimals.
        /// </summary>
        private string getFreq(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[1].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[1].offset + 24, SeekOrigin.Begin);
                value = reader.ReadSingle();
                record = string.Format("{0, 8:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }

        /// <summary>
        /// Slot 4's six floats start at +25 and alternate Pst and Plt per phase, while the columns
        /// put all Pst first, so they are read in file order and written reordered. Offsets count
        /// from the record start, with the flag at +14 where checkValidRpy reads this archive's
        /// wiring.
        /// </summary>
        private string getFlicker(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float pst1, pst2, pst3, plt1, plt2, plt3;
            short dataQ;
            string record = "";
            if (dir[4].cdt != cdt)
            {
                // Five separators give six empty fields, one per flicker column.
                return separator + separator + separator + separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[4].offset + 14, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[4].offset + 25, SeekOrigin.Begin);
                pst1 = reader.ReadSingle();
                record = string.Format("{0, 8:f3}", pst1);
                plt1 = reader.ReadSingle();
                if (dataQ == 0)
                {
                    pst2 = reader.ReadSingle();
                    plt2 = reader.ReadSingle();
                    pst3 = reader.ReadSingle();
                    plt3 = reader.ReadSingle();
                    record += separator + string.Format("{0, 8:f3}", pst2);
                    record += separator + string.Format("{0, 8:f3}", pst3);
                    record += separator + string.Format("{0, 8:f3}", plt1);
                    record += separator + string.Format("{0, 8:f3}", plt2);
                    record += separator + string.Format("{0, 8:f3}", plt3);
                } else
                {
                    // Keeps six columns: Pst 1, two empty, Plt 1, two empty.
                    record += separator + separator + separator + string.Format("{0, 8:f3}", plt1);
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator + separator + separator + separator;

        }

        /// <summary>
        /// Slot 7's three per-phase values are consecutive floats from +62, each multiplied by 1000
        /// and printed at width 13; a nonzero word at +10 keeps only phase 1.
        /// </summary>
        private string getActiveEnergyP(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 10, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[7].offset + 62, SeekOrigin.Begin);
                value = reader.ReadSingle()*1000;
                record = string.Format("{0, 13:f3}", value);
                if (dataQ == 0)
                {
                    value = reader.ReadSingle()*1000;
                    record += separator + string.Format("{0, 13:f3}", value);
                    value = reader.ReadSingle()*1000;
                    record += separator + string.Format("{0, 13:f3}", value);
                } else
                {
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }


        /// <summary>
        /// Same as getActiveEnergyP, starting at +74, right after the three floats it reads.
        /// </summary>
        private string getActiveEnergyM(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            short dataQ;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return separator + separator;
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 10, SeekOrigin.Begin);
                dataQ = reader.ReadInt16();
                reader.BaseStream.Seek(dir[7].offset + 74, SeekOrigin.Begin);
                value = reader.ReadSingle()*1000;
                record = string.Format("{0, 13:f3}", value);
                if (dataQ == 0)
                {
                    value = reader.ReadSingle() * 1000;
                    record += separator + string.Format("{0, 13:f3}", value);
                    value = reader.ReadSingle() * 1000;
                    record += separator + string.Format("{0, 13:f3}", value);
                } else
                {
                    record += separator + separator;
                }
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return separator + separator;
        }

        /// <summary>
        /// The four single-column readers for QH1 to QH4 take consecutive floats at +26, +30, +34
        /// and +38 of slot 7's current record, each multiplied by 1000.
        /// </summary>
        private string getReactiveEnergyQ1(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 26, SeekOrigin.Begin);
                value = reader.ReadSingle()*1000;
                record = string.Format("{0, 13:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }


        private string getReactiveEnergyQ2(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 30, SeekOrigin.Begin);
                value = reader.ReadSingle()*1000;
                record = string.Format("{0, 13:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }


        private string getReactiveEnergyQ3(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 34, SeekOrigin.Begin);
                value = reader.ReadSingle()*1000;
                record = string.Format("{0, 13:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }


        private string getReactiveEnergyQ4(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            float value;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 38, SeekOrigin.Begin);
                value = reader.ReadSingle()*1000;
                record = string.Format("{0, 13:f3}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";
        }

        /// <summary>
        /// Reads the record's own effective duration at +12 and clamps it as checkValidRpy does,
        /// printing whole seconds; empty when slot 7 has no record at cdt.
        /// </summary>
        private string getEffectiveDuration(DateTime cdt, BinaryReader reader, System.IO.TextWriter writer)
        {
            uint value;
            string record = "";
            if (dir[7].cdt != cdt)
            {
                return "";
            }
            try
            {
                reader.BaseStream.Seek(dir[7].offset + 12, SeekOrigin.Begin);
                value = reader.ReadUInt32();
                if (value > dir[7].rateRec) value = (uint)dir[7].rateRec;
                if (dir[7].rateRec - value < 10) value = (uint)dir[7].rateRec;
                record = string.Format("{0}", value);
                return record;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            return "";

        }

        /// <summary>
        /// Each selected code appends a separator and its getter's fields, which are blank when
        /// that archive has no record at cdt, so archives merge by timestamp into one line.
        /// Example: at a time only slot 0 has, a P;V profile gives the date, three empty power
        /// fields, then the three voltages.
        /// </summary>
        private bool writeMeasureCsv(DateTime cdt, BinaryReader binReader, System.IO.TextWriter writer)
        {
            string record = "";
            record = cdt.ToString("dd/MM/yyyy HH:mm");
            try
            {
                if (hasMeasure("P"))
                {
                    record += separator + getActivePower(cdt, binReader, writer);
                }
                if (hasMeasure("V"))
                {
                    record += separator + getVoltage(cdt, binReader, writer);
                }
                if (hasMeasure("THDV"))
                {
                    record += separator + getThdV(cdt, binReader, writer);
                }
                if (hasMeasure("THDI"))
                {
                    record += separator + getThdI(cdt, binReader, writer);
                }
                if (hasMeasure("UNB"))
                {
                    record += separator + getUnb(cdt, binReader, writer);
                }
                if (hasMeasure("FREQ"))
                {
                    record += separator + getFreq(cdt, binReader, writer);
                }
                if (hasMeasure("FLK"))
                {
                    record += separator + getFlicker(cdt, binReader, writer);
                }
                if (hasMeasure("I"))
                {
                    record += separator + getCurrent(cdt, binReader, writer);
                }
                if (hasMeasure("Q"))
                {
                    record += separator + getReactivePower(cdt, binReader, writer);
                }
                if (hasMeasure("S"))
                {
                    record += separator + getApparentPower(cdt, binReader, writer);
                }
                writer.WriteLine(record);
                return true;
            }
            catch (Exception exp)
            {
                showError(exp.Message);

            }
            return false;
        }

        /// <summary>
        /// The energy row is date, effective duration, then the fields of each energy code in
        /// header order.
        /// </summary>
        private bool writeEnergyCsv(DateTime cdt, BinaryReader binReader, System.IO.TextWriter writer)
        {
            string record = "";
            record = cdt.ToString("dd/MM/yyyy HH:mm") + separator + getEffectiveDuration(cdt, binReader, writer);
            try
            {
                if (hasMeasure("WH+"))
                {
                    record += separator + getActiveEnergyP(cdt, binReader, writer);
                }
                if (hasMeasure("WH-"))
                {
                    record += separator + getActiveEnergyM(cdt, binReader, writer);
                }
                if (hasMeasure("QH1"))
                {
                    record += separator + getReactiveEnergyQ1(cdt, binReader, writer);
                }
                if (hasMeasure("QH2"))
                {
                    record += separator + getReactiveEnergyQ2(cdt, binReader, writer);
                }
                if (hasMeasure("QH3"))
                {
                    record += separator + getReactiveEnergyQ3(cdt, binReader, writer);
                }
                if (hasMeasure("QH4"))
                {
                    record += separator + getReactiveEnergyQ4(cdt, binReader, writer);
                }
                writer.WriteLine(record);
                return true;
            }
            catch (Exception exp)
            {
                showError(exp.Message);

            }
            return false;
        }
        /// <summary>
        /// Runs on the worker thread: it reads the settings copied when Convert was pressed, and
        /// shows messages and status through uiContext. It writes the measures CSV and then the
        /// energy CSV, merging archives by time, and sets completed only when both passes finish
        /// without an exception or cancellation.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Same array as the dir field, since Convert passes the field; updates here are what
            // getMinDate, getLowestDate and the getters see.
            Directory[] dir = e.Argument as Directory[];
            e.Result = dir;
            BinaryReader binReader = null;
            // completed becomes true only at the very end, so every early return, cancellation or
            // exception ends without the success message.
            completed = false;

            try
            {
                // A separate reader, held for the whole run and closed in finally.
                binReader = new BinaryReader(File.Open(openFileDialogRpy.FileName, FileMode.Open, FileAccess.Read, FileShare.Read));
                DateTime minDate = getMinDate();
                DateTime maxDate = getMaxDate();
                DateTime startDate = new DateTime(); // Inizializzato per incremento 
                DateTime stopDate = new DateTime(); // Inizializzato per score
                // Tick 0 equals what getLowestDate returns once every archive has run out, so it
                // marks the end of both loops.
                DateTime startPeriodDate = new DateTime(0); // Inizializzato per skip
                //Seleziono data inizio e fine
                startDate = selectedStart;
                // A start before the earliest record, or a stop after the latest, ends the run
                // with a warning instead of clamping; setDateRange's initial picker values equal
                // those bounds.
                if (selectedStart < minDate)
                {
                    startDate = minDate;
                    uiContext.Send(delegate { MessageBox.Show("La data selezionata è inferiore a quella di inizio registrazioni nel file.", "Attenzione", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning); }, null);
                    return;
                }
                if (selectedStop > maxDate)
                {
                    maxDate = selectedStop;
                    uiContext.Send(delegate { MessageBox.Show("La data selezionata è superiore a quella di fine registrazioni nel file.", "Attenzione", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning); }, null);
                    return;
                }
                // A stop earlier than the last record narrows the loop's end, and maxDate also
                // sets the 100% point for progress.
                if (selectedStop < maxDate) maxDate = selectedStop;

                // Every slot is positioned at startDate; an archive with no record at or after it
                // drops out.
                for (int i = 0; i < numArchives; i++) dir[i].isPresent = seekToDate(i, startDate, binReader);

                uiContext.Send(delegate { toolStripStatusLabelInfo.Text = "Conversione misure..."; }, null);
                // The energy archive is kept out of the measures merge, so its timestamps add no
                // rows there; hasE remembers whether the second pass has anything to read.
                bool hasE = dir[7].isPresent;
                dir[7].isPresent = false;
                TextWriter writer;
                TimeSpan elapsedTime;
                DateTime lowestCdt;
                double c;
                int val;
                if (doMeasures)
                {
                    // Progress spans minDate to maxDate, possibly narrowed by the stop picker,
                    // while rows begin at startDate.
                    TimeSpan totalTime = maxDate - minDate;
                    lowestCdt = getLowestDate();
                    // Output is the destination folder, the RPY name and _misure.csv;
                    // File.CreateText overwrites an existing file.
                    string filename = selectedPath + "\\" + Path.GetFileNameWithoutExtension(openFileDialogRpy.FileName) + "_misure.csv";
                    writer = File.CreateText(filename);
                    writeHeaderMeasures(writer);
                    // Each turn takes the earliest pending timestamp, writes one merged row, and
                    // advances the archives that had it, until the time passes maxDate or every
                    // archive has run out.
                    while (lowestCdt <= maxDate && lowestCdt != startPeriodDate)
                    {

                        //Calcolo percentuale
                        if (totalTime.TotalMinutes > 0)
                        {
                            // Example: minDate 08:00, maxDate 18:00 and a row at 13:00 give 300 /
                            // 600 * 100 = 50.
                            elapsedTime = lowestCdt - minDate;
                            c = elapsedTime.TotalMinutes / totalTime.TotalMinutes * 100;
                            val = (int)c;
                            // A value outside 0 to 100 closes the file and ends the run through
                            // the catch below.
                            if (val < 0 || val > 100)
                            {
                                writer.Close();
                                throw new Exception("Percentage error.");
                            }
                            else (sender as BackgroundWorker).ReportProgress(val);
                        }
                        //Salto frazione di minuto 4 1/6)
                        if (lowestCdt != stopDate) writeMeasureCsv(lowestCdt, binReader, writer);
                        // Must follow the write: the getters read each archive at its current
                        // offset, which this call moves on.
                        gotoNextRecord(lowestCdt, binReader);
                        // stopDate keeps the last written time. Under end marking two records of
                        // one period snap to the same time and only the first is written. Example:
                        // period 10 minutes, records at 10:03 and 10:08 both become 10:10.
                        stopDate = lowestCdt;
                        lowestCdt = getLowestDate();
                        // Cancellation is checked once per row, after that row is written and the
                        // archives advanced.
                        if ((sender as BackgroundWorker).CancellationPending)
                        {
                            writer.Close();
                            return;
                        }
                    }
                    writer.Close();
                }

                // Runs only when the file has slot 7 and the profile asks for energy; the measures
                // pass left other slots partly consumed, so all are cleared and slot 7 alone is
                // repositioned.
                if (hasE && doEnergy)
                {
                    uiContext.Send(delegate { toolStripStatusLabelInfo.Text = "Conversione energie..."; }, null);
                    //Reset all archive
                    for (int i = 0; i < numArchives; i++) dir[i].isPresent = false;
                    // With only slot 7 present, getMinDate and getMaxDate give the energy
                    // archive's own range from checkValidRpy.
                    dir[7].isPresent = true;
                    minDate = getMinDate();
                    maxDate = getMaxDate();
                    startDate = selectedStart;
                    // Here a start before the energy range or a stop after it is clamped instead
                    // of aborting the run.
                    if (selectedStart < minDate) startDate = minDate;
                    if (selectedStop < maxDate) maxDate = selectedStop;

                    // Repositioning also refreshes effectiveDuration for the first record under
                    // end marking.
                    dir[7].isPresent = seekToDate(7, startDate, binReader);
                    TimeSpan totalTime = maxDate - minDate;
                    lowestCdt = getLowestDate();
                    string filename = selectedPath + "\\" + Path.GetFileNameWithoutExtension(openFileDialogRpy.FileName) + "_energie.csv";
                    writer = File.CreateText(filename);
                    writeHeaderEnergy(writer);
                    while (lowestCdt <= maxDate && lowestCdt != startPeriodDate)
                    {
                        //Calcolo percentuale
                        if (totalTime.TotalMinutes > 0)
                        {
                            elapsedTime = lowestCdt - minDate;
                            c = elapsedTime.TotalMinutes / totalTime.TotalMinutes * 100;
                            val = (int)c;
                            if (val < 0 || val > 100)
                            {
                                writer.Close();
                                throw new Exception("Percentage error.");
                            }
                            else (sender as BackgroundWorker).ReportProgress(val);
                        }
                        // A record whose effective duration is 0 writes no row but is still
                        // advanced past; the value tested is the one seekToDate or gotoNextRecord
                        // stored for the current record under end marking.
                        if (dir[7].effectiveDuration != 0) writeEnergyCsv(lowestCdt, binReader, writer);
                        else dir[7].effectiveDuration = 0;
                          gotoNextRecord(lowestCdt, binReader);
                        lowestCdt = getLowestDate();
                        if ((sender as BackgroundWorker).CancellationPending)
                        {
                            writer.Close();
                            return;
                        }
                    }
                    writer.Close();
                }
                // Reached only when neither pass returned early or threw.
                completed = true;
            }
            catch (Exception exp)
            {
                showError(exp.Message);
            }
            finally
            {
                // Closes the reader on every path, including the early returns above.
                if (binReader != null) binReader.Close();
            }

        }

        /// <summary>
        /// Runs on the UI thread. running is cleared first so ApplicationIdle restores the buttons;
        /// on success the bar is filled and either batch mode closes the form, which saves
        /// settings, or a message lists the files written.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            running = false;
            if (completed)
            {
                toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                toolStripStatusLabelInfo.Text = "Successo.";
                if (isBatch)
                {
                    Close();
                }
                else if (doMeasures && !doEnergy)
                {
                    // The message rebuilds the file names from textBoxPath and the RPY name the
                    // same way DoWork built them.
                    MessageBox.Show($"Il seguente file in formato .CSV è stato creato:\n{textBoxPath.Text + "\\" + Path.GetFileNameWithoutExtension(openFileDialogRpy.FileName) + "_misure.csv"}", "Informazione", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                if (!doMeasures && doEnergy)
                {
                    MessageBox.Show($"Il seguente file in formato .CSV è stato creato:\n{textBoxPath.Text + "\\" + Path.GetFileNameWithoutExtension(openFileDialogRpy.FileName) + "_energie.csv"}", "Informazione", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show($"I seguenti file in formato .CSV sono stati creati:\nMisure: {textBoxPath.Text + "\\" + Path.GetFileNameWithoutExtension(openFileDialogRpy.FileName) + "_misure.csv"}\nEnergie: {textBoxPath.Text + "\\" + Path.GetFileNameWithoutExtension(openFileDialogRpy.FileName) + "_energie.csv"}", "Informazione", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Ignores reports that arrive after an interrupt, since buttonClose_Click clears running
        /// before the worker stops.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!running) return;
            this.toolStripProgressBar1.Value = e.ProgressPercentage;
        }

        private void toolStripStatusLabel1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Every close, including batch mode's, saves the current profiles, separator, folders and
        /// marking.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            saveSettings();
        }

        /// <summary>
        /// Edits only profile[2]: the dialog starts from its current codes, and on OK the result
        /// replaces them and clears completed so the changed profile can be converted.
        /// </summary>
        private void linkLabelConfigure_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CustomProfile cp = new CustomProfile();
            cp.loadProfile(profile[2]);
            DialogResult result= cp.ShowDialog();
            if (result==DialogResult.OK)
            {
                profile[2] = cp.getProfile();
                completed = false;
                toolStripProgressBar1.Visible = false;
            }
        }
        /// <summary>
        /// Accepts a drop only when the first dragged file's extension is exactly .rpy; the
        /// comparison is case-sensitive, so .RPY is refused.
        /// </summary>
        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // extract the data from the DataObject-Container into a string list
                string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                if (fileList.Length > 0)
                {
                    string tempFileName = fileList[0];
                    if (Path.GetExtension(tempFileName) == ".rpy")
                        e.Effect = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// Repeats the extension test, then loads the file as the browse button does, except that
        /// an empty destination defaults to the documents folder rather than the file's folder.
        /// </summary>
        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if (fileList.Length > 0)
            {
                string tempFileName = fileList[0];
                if (Path.GetExtension(tempFileName) == ".rpy")
                {
                    textBoxRpy.Text = tempFileName;
                    openFileDialogRpy.FileName = tempFileName;
                    openFileDialogRpy.InitialDirectory = Path.GetDirectoryName(tempFileName);
                    isValidRPY = checkValidRpy(openFileDialogRpy.FileName);
                    if (isValidRPY)
                    {
                        setDateRange();
                        if (textBoxPath.Text == "") textBoxPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the folder dialog at the current destination when one is typed.
        /// </summary>
        private void buttonDest_Click(object sender, EventArgs e)
        {
            if (textBoxPath.Text != "") folderBrowserDialog1.SelectedPath = textBoxPath.Text;
            if (folderBrowserDialog1.ShowDialog()==DialogResult.OK)
            {
                textBoxPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void dateTimePickerStop_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Marking changes the computed start and stop of every archive, so the file is re-read and
        /// the pickers reset, which also clears completed through setDateRange.
        /// </summary>
        private void comboBoxMarking_SelectedIndexChanged(object sender, EventArgs e)
        {
            markingType = comboBoxMarking.SelectedIndex;
            if (openFileDialogRpy.FileName != "")
            {
                isValidRPY = checkValidRpy(openFileDialogRpy.FileName);
                if (isValidRPY)
                {
                    setDateRange();
                    if (textBoxPath.Text == "") textBoxPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
        }

        /// <summary>
        /// Opens the destination folder through the shell; any failure, such as a folder that does
        /// not exist, is ignored.
        /// </summary>
        private void pictureBoxOpen_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(textBoxPath.Text);
            }
            catch (Exception) { }
        }
    }
}
