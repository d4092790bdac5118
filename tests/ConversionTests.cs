/*
 * Drives the main window inside the test process through Ui.Window. Each test writes an RPY file
 * with Rpy.Write, converts it, and checks the resulting _misure and _energie files with Csv.Check.
 * In the profile combo, index 1 is Esteso and index 2 is the custom profile. The tests cover
 * profile choice, separator, date range, record marking, single-phase and missing records, and
 * stopping a long run. Private fields are reached by name through reflection, so renaming them
 * breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Rpy2Csv.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// These are the profile strings of the first two built-in profiles. Csv.Check derives the
        /// expected columns and headers from them.
        /// </summary>
        internal const string Base = "P;V;THDV;THDI;WH+;WH-", Esteso = "P;V;THDV;THDI;UNB;FREQ;FLK;I;Q;S;WH+;WH-";
        internal static readonly DateTime T0 = new DateTime(2026, 3, 1, 10, 0, 0);

        /// <summary>
        /// Rpy.Times gives every archive the same stamps, so archive 0's array is enough. Every(T0,
        /// 3) is T0, T0+10 and T0+20 minutes.
        /// </summary>
        static DateTime[] Every(DateTime first, int count) => Rpy.Times(first, 10, count)[0];

        [Fact]
        public void ConvertWritesMeasuresAndEnergiesWithTheRecordedValues()
        {
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "rec.rpy"), 10, Rpy.Times(T0, 10, 3));
            Ui.Window(async f =>
            {
                f.Open(rpy);
                f.Get<ComboBox>("comboBoxProfile").SelectedIndex = 1;
                // The worker leaves the window's controls to the UI thread, as Windows demands under a
                // debugger, and a separator typed meanwhile waits for the next conversion.
                Control.CheckForIllegalCrossThreadCalls = true;
                try { await f.Convert(() => f.Get<TextBox>("textBoxSeparator").Text = ","); }
                finally { Control.CheckForIllegalCrossThreadCalls = false; }
            });
            // Only the information box of a finished run may appear.
            Assert.Equal(new[] { "Informazione" }, Ui.Boxes);
            // The file is checked with the default ";" separator, because the "," typed during the
            // run did not apply. With the default marking at period end, records stamped from T0
            // appear from T0+10.
            Csv.Check(Csv.Measures(rpy), Esteso, false, Every(T0.AddMinutes(10), 3));
            Csv.Check(Csv.Energies(rpy), Esteso, true, Every(T0.AddMinutes(10), 3));
        }

        [Fact]
        public void RowsLineUpWithTheHeaderForSinglePhaseRecordsAndMissingRecords()
        {
            string dir = Ui.NewFolder();
            // quality 1 writes single-phase records. For these, single: true expects the columns
            // of phases 2 and 3 to be empty.
            string single = Rpy.Write(Path.Combine(dir, "single.rpy"), 10, Rpy.Times(T0, 10, 2), quality: 1);
            var times = Rpy.Times(T0, 10, 3);
            // Archive 0 keeps two of its three records. missing: 0 therefore expects the V
            // columns, which come from archive 0, to be empty in the last row, while the other
            // columns still fill it.
            times[0] = times[0].Take(2).ToArray();
            string missing = Rpy.Write(Path.Combine(dir, "missing.rpy"), 10, times);
            Ui.Window(async f =>
            {
                // The profile and separator are set once, before either file is opened, and apply
                // to both conversions.
                f.Get<ComboBox>("comboBoxProfile").SelectedIndex = 1;
                f.Get<TextBox>("textBoxSeparator").Text = ",";
                f.Open(single);
                await f.Convert();
                f.Open(missing);
                await f.Convert();
            });
            foreach (bool energy in new[] { false, true })
            {
                Csv.Check(energy ? Csv.Energies(single) : Csv.Measures(single), Esteso, energy, Every(T0.AddMinutes(10), 2), sep: ",", single: true);
                Csv.Check(energy ? Csv.Energies(missing) : Csv.Measures(missing), Esteso, energy, Every(T0.AddMinutes(10), 3), sep: ",", missing: 0);
            }
        }

        [Fact]
        public void OnlyRecordsInsideTheChosenRangeAreWritten()
        {
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "rec.rpy"), 10, Rpy.Times(T0, 10, 6));
            string measures = Csv.Measures(rpy), energies = Csv.Energies(rpy);
            Ui.Window(async f =>
            {
                f.Open(rpy);
                // Records are stamped T0, T0+10 and so on. A range from T0+30 to T0+40 keeps the
                // periods of the records stamped T0+20 and T0+30, so first: 2 makes Csv.Check
                // expect the values of records 2 and 3.
                f.Get<DateTimePicker>("dateTimePickerStart").Value = T0.AddMinutes(30);
                f.Get<DateTimePicker>("dateTimePickerStop").Value = T0.AddMinutes(40);
                await f.Convert();
                Csv.Check(measures, Base, false, Every(T0.AddMinutes(30), 2), first: 2);
                Csv.Check(energies, Base, true, Every(T0.AddMinutes(30), 2), first: 2);
                File.Delete(measures);
                File.Delete(energies);
                // Clearing Boxes lets the final assertion see only the second run's box.
                Ui.Boxes.Clear();
                f.Open(rpy);
                // The file's first time is 10:10, the end of the first period.
                f.Get<DateTimePicker>("dateTimePickerStart").Value = T0;
                // With the start before the file's first time, this run is expected to show only
                // Attenzione and to write neither file again.
                await f.Convert();
            });
            Assert.Equal(new[] { "Attenzione" }, Ui.Boxes);
            Assert.False(File.Exists(measures) || File.Exists(energies));
        }

        [Fact]
        public void MarkingWritesStampsOrPeriodEndsAndEffectiveDurations()
        {
            DateTime first = T0.AddMinutes(7);
            // The first record is stamped T0+7. durations sets archive 7's effective seconds for
            // each record, and the full 600 applies where no duration is given.
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "rec.rpy"), 10, Rpy.Times(first, 10, 4), durations: new uint[] { 700, 595, 500, 600 });
            string measures = Csv.Measures(rpy), energies = Csv.Energies(rpy);
            Ui.Window(async f =>
            {
                f.Open(rpy);
                // Index 1 marks rows with the record stamps from T0+7. Index 0, used below, marks
                // the period end: T0+7 plus 10 minutes, rounded down to the 10-minute grid, is
                // T0+10.
                f.Get<ComboBox>("comboBoxMarking").SelectedIndex = 1;
                await f.Convert();
                Csv.Check(measures, Base, false, Every(first, 4));
                // Skip(1) drops the header, and r[1] is the column after the time. The assertion
                // expects 700 and 595 to be written as 600.
                Assert.Equal(new[] { "600", "600", "500", "600" }, Csv.Check(energies, Base, true, Every(first, 4)).Skip(1).Select(r => r[1]));
                f.Get<ComboBox>("comboBoxMarking").SelectedIndex = 0;
                await f.Convert();
            });
            Csv.Check(measures, Base, false, Every(T0.AddMinutes(10), 4));
            Assert.Equal(new[] { "600", "600", "500", "600" }, Csv.Check(energies, Base, true, Every(T0.AddMinutes(10), 4)).Skip(1).Select(r => r[1]));
        }

        [Fact]
        public void ProfilesChooseTheColumnsAndTheFiles()
        {
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "rec.rpy"), 10, Rpy.Times(T0, 10, 2));
            string measures = Csv.Measures(rpy), energies = Csv.Energies(rpy);
            Ui.Window(async f =>
            {
                f.Open(rpy);
                await f.Convert();
                Csv.Check(measures, Base, false, Every(T0.AddMinutes(10), 2));
                Csv.Check(energies, Base, true, Every(T0.AddMinutes(10), 2));
                File.Delete(measures);
                File.Delete(energies);
                // profile holds the window's profile strings, and slot 2 backs Personalizzato.
                // QH1;QH4 holds only energy codes, so no measures file is expected.
                f.Get<string[]>("profile")[2] = "QH1;QH4";
                f.Get<ComboBox>("comboBoxProfile").SelectedIndex = 2;
                await f.Convert();
            });
            Assert.False(File.Exists(measures));
            Csv.Check(energies, "QH1;QH4", true, Every(T0.AddMinutes(10), 2));
        }

        [Fact]
        public void InterrompiStopsTheConversion()
        {
            // 20000 one-minute records give the conversion enough work to still be running when
            // the stop button is pressed.
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "big.rpy"), 1, Rpy.Times(T0, 1, 20000));
            Ui.Window(async f =>
            {
                f.Open(rpy);
                await Ui.Until(() => f.Get<Button>("buttonConvert").Enabled);
                f.Get<Button>("buttonConvert").PerformClick();
                // While the conversion runs, Annulla reads Interrompi and asks first; the question is answered Yes.
                f.Get<Button>("buttonClose").PerformClick();
                await Ui.Until(() => !f.Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy);
                await Ui.Idle();
                // After the stop, exactly one box is expected, and both buttons are expected back
                // in their idle state.
                Assert.Equal(new[] { "Annulla conversione" }, Ui.Boxes);
                Assert.Equal("Annulla", f.Get<Button>("buttonClose").Text);
                Assert.True(f.Get<Button>("buttonConvert").Enabled);
            });
            // The folder holding the large file is removed once the window is closed.
            System.IO.Directory.Delete(Path.GetDirectoryName(rpy), true);
        }
    }
}
