/*
 * Checks the main window around a conversion: the start-up state without settings, how dropped
 * files set or refuse the date range, settings saved on close and restored at the next start, the
 * custom profile dialog, and the help text. Each Ui.Window call runs a fresh window on the shared
 * UI thread and, unless keepSettings is true, deletes the settings file first. With keepSettings,
 * a later window reads what the previous one saved. The help test runs the launcher as its own
 * process and reads what it prints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace Rpy2Csv.Tests
{
    public class WindowTests
    {
        static readonly DateTime T0 = ConversionTests.T0;

        [Fact]
        public void StartShowsTheIconsAndTheBuiltInProfilesWithoutSettings()
        {
            Ui.Window(async f =>
            {
                await Ui.Idle();
                Assert.NotNull(f.Icon);
                Assert.Equal(16, f.Get<PictureBox>("pictureBoxOpen").Image.Width);
                Assert.Equal(new[] { "Base", "Esteso", "Personalizzato" }, f.Get<ComboBox>("comboBoxProfile").Items.Cast<string>());
                Assert.Equal(0, f.Get<ComboBox>("comboBoxProfile").SelectedIndex);
                // No file is open yet, so Converti stays disabled.
                Assert.False(f.Get<Button>("buttonConvert").Enabled);
            });
            Assert.Empty(Ui.Boxes);
        }

        [Fact]
        public void OpeningAFileSetsTheRangeAndRefusesWhatItCannotRead()
        {
            string dir = Ui.NewFolder();
            // The four records are stamped T0+2 to T0+47, 15 minutes apart. For the stop, the last
            // stamp plus 15 is T0+62, rounded down to the quarter hour at T0+60.
            string rpy = Rpy.Write(Path.Combine(dir, "rec.rpy"), 15, Rpy.Times(T0.AddMinutes(2), 15, 4));
            string other = Path.Combine(dir, "rec.txt");
            File.Copy(rpy, other);
            string empty = Path.Combine(dir, "empty.rpy");
            // Only the 56-byte offset table is written, with no archive in it, so there is nothing
            // to convert. The window is expected to disable Converti without showing a message
            // box.
            File.WriteAllBytes(empty, new byte[56]);
            string noRecords = Rpy.Write(Path.Combine(dir, "none.rpy"), 15, Rpy.Times(T0, 15, 1));
            byte[] bytes = File.ReadAllBytes(noRecords);
            // Archive 0's block starts right after the 56-byte table: first its byte length, then
            // its record count at +4. Zeroing the count leaves an archive with no records, which
            // is expected to give one Errore box and disable both pickers.
            Array.Clear(bytes, 56 + 4, 4);
            File.WriteAllBytes(noRecords, bytes);
            Ui.Window(async f =>
            {
                var start = f.Get<DateTimePicker>("dateTimePickerStart");
                var stop = f.Get<DateTimePicker>("dateTimePickerStop");
                var convert = f.Get<Button>("buttonConvert");
                f.Drop(rpy);
                // Istante fine periodo: 10:02 plus 15 minutes, down to the quarter hour.
                Assert.Equal(new[] { T0.AddMinutes(15), T0.AddMinutes(60) }, new[] { start.Value, stop.Value });
                // Switching the marking moves the range to the record stamps without reopening the
                // file.
                f.Get<ComboBox>("comboBoxMarking").SelectedIndex = 1;
                Assert.Equal(new[] { T0.AddMinutes(2), T0.AddMinutes(47) }, new[] { start.Value, stop.Value });
                await Ui.Idle();
                Assert.True(convert.Enabled && start.Enabled);

                // DragEnter refuses a file that does not end in .rpy. Dropping it anyway keeps the
                // previously opened path.
                var drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { other }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                f.Call("Form1_DragEnter", f, drag);
                Assert.Equal(DragDropEffects.None, drag.Effect);
                f.Drop(other);
                Assert.Equal(rpy, f.Get<TextBox>("textBoxRpy").Text);

                f.Drop(empty);
                await Ui.Idle();
                Assert.False(convert.Enabled);
                Assert.Empty(Ui.Boxes);
                // Changing the marking must not re-enable Converti while the empty file is open.
                f.Get<ComboBox>("comboBoxMarking").SelectedIndex = 0;
                await Ui.Idle();
                Assert.False(convert.Enabled);

                f.Drop(noRecords);
                await Ui.Idle();
                Assert.Equal(new[] { "Errore" }, Ui.Boxes);
                Assert.False(start.Enabled || stop.Enabled);
            });
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndRestoredAtTheNextStart()
        {
            string dir = Ui.NewFolder();
            string rpy = Rpy.Write(Path.Combine(dir, "rec.rpy"), 10, Rpy.Times(T0, 10, 2));
            Ui.Window(async f =>
            {
                f.Open(rpy);
                // The custom string is set directly in slot 2, without going through the dialog.
                f.Get<string[]>("profile")[2] = "V;QH2";
                f.Get<ComboBox>("comboBoxProfile").SelectedIndex = 1;
                f.Get<TextBox>("textBoxSeparator").Text = ",";
                f.Get<ComboBox>("comboBoxMarking").SelectedIndex = 1;
                await Ui.Idle();
            });
            var saved = XDocument.Load(Ui.Settings).Root;
            Assert.Equal(new[] { "Base", "Esteso", "Personalizzato" }, saved.Descendants("PROFILE").Select(p => (string)p.Attribute("NAME")));
            Assert.Equal("Esteso", saved.Descendants("PROFILE").Single(p => (string)p.Attribute("ACTIVE") == "1").Attribute("NAME").Value);
            // Leaf elements come in document order: the three profile strings, the separator, the
            // folder twice, and marking 1. The folder is restored below both as the open dialog's
            // initial folder and as the CSV path.
            Assert.Equal(new[] { ConversionTests.Base, ConversionTests.Esteso, "V;QH2", ",", dir, dir, "1" },
                saved.Descendants().Where(e => !e.HasElements).Select(e => e.Value));
            Ui.Window(async f =>
            {
                Assert.Equal(new[] { ConversionTests.Base, ConversionTests.Esteso, "V;QH2" }, f.Get<string[]>("profile").Take(3));
                Assert.Equal(1, f.Get<ComboBox>("comboBoxProfile").SelectedIndex);
                Assert.Equal(",", f.Get<TextBox>("textBoxSeparator").Text);
                Assert.Equal(dir, f.Get<OpenFileDialog>("openFileDialogRpy").InitialDirectory);
                Assert.Equal(dir, f.Get<TextBox>("textBoxPath").Text);
                Assert.Equal(1, f.Get<ComboBox>("comboBoxMarking").SelectedIndex);
                await Ui.Idle();
            }, keepSettings: true);
            // An unreadable settings file is expected to give the built-in profiles, Base as the
            // custom string, and the ";" separator.
            File.WriteAllText(Ui.Settings, "not xml");
            Ui.Window(async f =>
            {
                await Ui.Idle();
                Assert.Equal(new[] { "Base", "Esteso", "Personalizzato" }, f.Get<ComboBox>("comboBoxProfile").Items.Cast<string>());
                Assert.Equal(new[] { ConversionTests.Base, ConversionTests.Esteso, ConversionTests.Base }, f.Get<string[]>("profile").Take(3));
                Assert.Equal(";", f.Get<TextBox>("textBoxSeparator").Text);
            }, keepSettings: true);
        }

        [Fact]
        public void ConfiguraSetsTheCustomProfileUnlessCancelled()
        {
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "rec.rpy"), 10, Rpy.Times(T0, 10, 2));
            var shown = new List<string>();
            Ui.Window(async f =>
            {
                f.Open(rpy);
                // Index 2 is Personalizzato, the choice for which the Configura link is expected
                // to be visible.
                f.Get<ComboBox>("comboBoxProfile").SelectedIndex = 2;
                await Ui.Idle();
                Assert.True(f.Get<LinkLabel>("linkLabelConfigure").Visible);
                foreach (string press in new[] { "Annulla", "OK" })
                {
                    // The callback is armed before the dialog is shown and acts on it from inside
                    // the dialog's modal loop.
                    Ui.WhenShown<CustomProfile>(d =>
                    {
                        var boxes = d.Controls.OfType<CheckBox>().ToArray();
                        shown.AddRange(boxes.Where(b => b.Checked).Select(b => b.Name));
                        // Each pass ticks only V and FREQ before pressing its button, so only the
                        // OK pass should keep that choice.
                        foreach (CheckBox b in boxes) b.Checked = b.Name == "checkBoxV" || b.Name == "checkBoxFREQ";
                        d.Controls.OfType<Button>().Single(b => b.Text == press).PerformClick();
                    });
                    f.Call("linkLabelConfigure_LinkClicked", null, null);
                }
                await f.Convert();
            });
            string names = "checkBoxP checkBoxV checkBoxTHDV checkBoxTHDI checkBoxWH+ checkBoxWH-";
            // Base's six boxes are expected ticked at both openings, in code order, which shows
            // that the Annulla pass discarded V;FREQ.
            Assert.Equal((names + " " + names).Split(' '), shown);
            // V;FREQ holds only measure codes, so no energy file is expected.
            Assert.False(File.Exists(Csv.Energies(rpy)));
            Csv.Check(Csv.Measures(rpy), "V;FREQ", false, Rpy.Times(T0.AddMinutes(10), 10, 2)[0]);
            Assert.Equal("V;FREQ", XDocument.Load(Ui.Settings).Descendants("PROFILE").Single(p => (string)p.Attribute("NAME") == "Personalizzato").Value);
        }

        [Fact]
        public void HelpShowsTheProfileGuideFromTheBuiltFolder()
        {
            // With the help argument, the launcher prints the text of the help form's rich text
            // box. The test expects the three profile names to appear in it.
            var p = Ui.Start(Ui.NewFolder(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rpy2Csv.Tests.exe"), "help");
            Assert.True(p.WaitForExit(60000));
            string text = p.StandardOutput.ReadToEnd();
            Assert.True(new[] { "Base", "Esteso", "Personalizzato" }.All(text.Contains), text);
        }
    }
}
