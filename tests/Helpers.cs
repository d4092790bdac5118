using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Rpy2Csv.Tests
{
    /// <summary>Writes RPY files to the layout that Form1 reads (../shared/rpy-layout.md).</summary>
    static class Rpy
    {
        // Archives 0 to 7: slot in the offset table, record size, offsets of quality word and period.
        static readonly int[] Slot = { 0, 1, 2, 3, 4, 6, 8, 9 };
        static readonly int[] Size = { 56, 28, 28, 56, 48, 128, 80, 88 };
        static readonly int[] QualityAt = { 10, 10, 10, 10, 10, 10, 6, 10 };
        static readonly int[] PeriodAt = { 14, 14, 14, 14, 12, 14, 10, 16 };
        static readonly int[][] ValuesAt = { new[] { 24, 38, 52 }, new[] { 24 }, new[] { 24 }, new[] { 24, 38, 52 },
            new[] { 21, 25, 29, 33, 37, 41 }, new[] { 36, 48, 56, 74, 88, 100, 112, 124 }, new[] { 24, 50, 76 },
            new[] { 26, 30, 34, 38, 62, 66, 70, 74, 78, 82 } };

        /// <summary>The value stored in field f of record r of archive a.</summary>
        public static float Value(int a, int f, int r) => (a + 1) * 100 + f * 10 + r;

        /// <summary>The same record times in every archive, one period apart.</summary>
        public static DateTime[][] Times(DateTime first, int period, int count) =>
            Enumerable.Range(0, 8).Select(a => Enumerable.Range(0, count).Select(r => first.AddMinutes(r * period)).ToArray()).ToArray();

        /// <summary>
        /// times[a] holds the stamps of archive a (null leaves it out); quality 0 writes three-phase records;
        /// durations are archive 7's effective durations in seconds, the full period where not given.
        /// </summary>
        public static string Write(string path, int period, DateTime[][] times, short quality = 0, uint[] durations = null)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(new byte[56]);
            for (int a = 0; a < 8; a++)
            {
                if (times[a] == null) continue;
                long o = ms.Position;
                ms.Position = Slot[a] * 4;
                w.Write((uint)o);
                ms.Position = o;
                w.Write(8 + times[a].Length * Size[a]);
                w.Write(times[a].Length);
                if (a == 4) w.Write(Size[4]);
                for (int r = 0; r < times[a].Length; r++)
                {
                    long s = ms.Position;
                    DateTime t = times[a][r];
                    w.Write((short)t.Year); w.Write((byte)t.Day); w.Write((byte)t.Month); w.Write((byte)t.Minute); w.Write((byte)t.Hour);
                    ms.Position = s + QualityAt[a]; w.Write(quality);
                    ms.Position = s + PeriodAt[a]; w.Write((short)period);
                    if (a == 7) { ms.Position = s + 12; w.Write(durations?[r] ?? (uint)period * 60); }
                    for (int f = 0; f < ValuesAt[a].Length; f++) { ms.Position = s + ValuesAt[a][f]; w.Write(Value(a, f, r)); }
                    // A single-phase record keeps its one active power at 72.
                    if (a == 5 && quality != 0) { ms.Position = s + 72; w.Write(Value(5, 5, r)); }
                    ms.Position = s + Size[a];
                }
            }
            File.WriteAllBytes(path, ms.ToArray());
            return path;
        }
    }

    /// <summary>Reads the CSV files that Form1 writes and checks them against the values of Rpy.</summary>
    static class Csv
    {
        static (string head, int a, int f, int phase)[] Phases(string head, int a, int f) =>
            new[] { (head, a, f, 1), (head, a, f + 1, 2), (head, a, f + 2, 3) };

        /// <summary>Header word, archive, field and phase (0: not a phase) of each column of a code, in CSV order.</summary>
        static readonly Dictionary<string, (string head, int a, int f, int phase)[]> Columns = new Dictionary<string, (string, int, int, int)[]>
        {
            ["P"] = Phases("Potenza Attiva", 5, 5), ["V"] = Phases("Tension", 0, 0), ["THDV"] = Phases("ThdV", 3, 0),
            ["THDI"] = Phases("ThdI", 6, 0), ["UNB"] = new[] { ("Squilibrio", 2, 0, 0) }, ["FREQ"] = new[] { ("Frequenza", 1, 0, 0) },
            ["FLK"] = new[] { ("Pst", 4, 0, 1), ("Pst", 4, 2, 2), ("Pst", 4, 4, 3), ("Plt", 4, 1, 1), ("Plt", 4, 3, 2), ("Plt", 4, 5, 3) },
            ["I"] = Phases("Corrente", 5, 2), ["Q"] = new[] { ("Reattiva", 5, 0, 0) }, ["S"] = new[] { ("Apparente", 5, 1, 0) },
            ["WH+"] = Phases("prelevata", 7, 4), ["WH-"] = Phases("immessa", 7, 7), ["QH1"] = new[] { ("Q1", 7, 0, 0) },
            ["QH2"] = new[] { ("Q2", 7, 1, 0) }, ["QH3"] = new[] { ("Q3", 7, 2, 0) }, ["QH4"] = new[] { ("Q4", 7, 3, 0) },
        };
        /// <summary>The files that Form1 writes beside the RPY file.</summary>
        public static string Measures(string rpy) => Path.ChangeExtension(rpy, null) + "_misure.csv";
        public static string Energies(string rpy) => Path.ChangeExtension(rpy, null) + "_energie.csv";

        static readonly string[] Order = { "P", "V", "THDV", "THDI", "UNB", "FREQ", "FLK", "I", "Q", "S", "WH+", "WH-", "QH1", "QH2", "QH3", "QH4" };

        /// <summary>
        /// Checks the file against the profile: the header, then one row per time holding the next record of every
        /// archive from record first on (energies in Wh); single leaves phases 2 and 3 empty; missing is an archive
        /// that lacks the last record. Returns the rows, header first.
        /// </summary>
        public static string[][] Check(string file, string profile, bool energy, DateTime[] times, int first = 0, string sep = ";", bool single = false, int missing = -1)
        {
            var cols = Order.Where(c => profile.Split(';').Contains(c) && (Array.IndexOf(Order, c) >= 10) == energy).SelectMany(c => Columns[c]).ToArray();
            int skip = energy ? 2 : 1;
            string[][] rows = File.ReadAllLines(file).Select(l => l.Split(new[] { sep }, StringSplitOptions.None)).ToArray();
            Assert.Equal(cols.Length + skip, rows[0].Length);
            for (int c = 0; c < cols.Length; c++)
                Assert.True(rows[0][c + skip].Contains(cols[c].head) && (cols[c].phase == 0 || rows[0][c + skip].Contains("fase " + cols[c].phase)), rows[0][c + skip]);
            Assert.Equal(times.Length + 1, rows.Length);
            for (int r = 0; r < times.Length; r++)
            {
                Assert.Equal(times[r].ToString("dd/MM/yyyy HH:mm"), rows[r + 1][0]);
                var expected = cols.Select(c => (single && c.phase > 1) || (c.a == missing && r == times.Length - 1) ? null
                    : (double?)Rpy.Value(c.a, c.f, first + r) * (c.a == 7 ? 1000 : 1));
                Assert.Equal(expected, rows[r + 1].Skip(skip).Select(v => v == "" ? null : (double?)double.Parse(v)));
            }
            return rows;
        }
    }

    /// <summary>Runs Form1 and answers its message boxes, keeping their captions.</summary>
    static class Ui
    {
        public static readonly List<string> Boxes = new List<string>();
        static readonly HashSet<Form> answered = new HashSet<Form>();
        public static readonly string Settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "RalleLin", "Rpy2Csv", "rpy2csv.xml");

        static bool watching;

        /// <summary>Answers Yes or OK to every message box, on any thread, and prints its caption.</summary>
        public static void AnswerBoxes()
        {
            if (watching) return;
            watching = true;
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(50);
                    try
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                            if (f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && answered.Add(f))
                            {
                                lock (Boxes) Boxes.Add(f.Text);
                                Console.WriteLine(f.Text);
                                f.BeginInvoke(new Action(() => f.DialogResult = DialogResult.Yes));
                            }
                    }
                    catch (Exception) { } // the list changed while it was read: look again
                }
            }) { IsBackground = true }.Start();
        }

        // Mono posts every WindowsFormsSynchronizationContext callback to the thread that made the first one,
        // so all the windows of the tests run one after the other on that one thread.
        static readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();
        static Thread uiThread;

        /// <summary>
        /// Runs a new Form1 as Program does, in Application.Run, with body working on it from within the window's
        /// message loop; closing the window at the end saves the settings.
        /// </summary>
        public static void Window(Func<Form1, Task> body, bool keepSettings = false)
        {
            if (!keepSettings) File.Delete(Settings);
            AnswerBoxes();
            if (uiThread == null)
            {
                uiThread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    foreach (Action job in jobs.GetConsumingEnumerable()) job();
                }) { IsBackground = true };
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start();
            }
            Exception error = null;
            lock (Boxes) Boxes.Clear();
            var done = new ManualResetEventSlim();
            jobs.Add(() =>
            {
                var f = new Form1();
                f.Load += async (s, e) =>
                {
                    try { await body(f); } catch (Exception x) { error = x; }
                    f.Close();
                };
                Application.Run(f);
                done.Set();
            });
            if (!done.Wait(120000)) throw new TimeoutException("the window did not finish");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Lets the window run its message loop until done holds.</summary>
        public static async Task Until(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > 60000) throw new TimeoutException();
                await Task.Delay(10);
            }
        }

        public static T Get<T>(this object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        public static object Call(this Form1 f, string name, params object[] args) =>
            typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);

        /// <summary>Drops the file on the window.</summary>
        public static void Drop(this Form1 f, string file) =>
            f.Call("Form1_DragDrop", f, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

        /// <summary>Drops the file on the window and sends the CSV files beside it.</summary>
        public static void Open(this Form1 f, string file)
        {
            f.Drop(file);
            f.Get<TextBox>("textBoxPath").Text = Path.GetDirectoryName(file);
        }

        /// <summary>Lets the window go idle a few times, which refreshes its buttons.</summary>
        public static Task Idle() => Task.Delay(200);

        /// <summary>Acts on the next dialog of type T once it is shown, from within its own modal loop.</summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (d == null) return;
                timer.Stop();
                act(d);
            };
            timer.Start();
        }

        /// <summary>
        /// Presses Converti once the window enables it, does whileRunning right after, and waits for the
        /// conversion to end.
        /// </summary>
        public static async Task Convert(this Form1 f, Action whileRunning = null)
        {
            await Until(() => f.Get<Button>("buttonConvert").Enabled);
            f.Get<Button>("buttonConvert").PerformClick();
            whileRunning?.Invoke();
            await Until(() => !f.Get<BackgroundWorker>("backgroundWorker1").IsBusy && !f.Get<bool>("running"));
            await Idle();
        }

        public static string NewFolder()
        {
            string d = Path.Combine(Path.GetTempPath(), "rpy2csv-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Starts a program of the build under mono, with its own home folder.</summary>
        public static Process Start(string home, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["HOME"] = home;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }
    }

    /// <summary>
    /// Started by the tests as "mono Rpy2Csv.Tests.exe ...": the program's own start then sees these arguments and
    /// this folder, where the build puts Rpy2Csv.exe and help.rtf. Message boxes are answered and their captions printed.
    /// </summary>
    static class Launcher
    {
        [STAThread]
        static void Main(string[] args)
        {
            Ui.AnswerBoxes();
            if (args[0] == "help") Console.WriteLine(new HintForm().Get<RichTextBox>("richTextBoxHelp").Text);
            else typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
        }
    }
}
