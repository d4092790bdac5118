/*
 * Runs the built program as its own mono process with the -b argument and a fresh HOME. Home
 * writes the settings file into that HOME first, so a batch run uses the Base profile, a comma
 * separator and the given CSV folder. One test expects the process to exit and both CSV files to
 * hold the recorded values. The other points the CSV folder at a folder that does not exist and
 * expects an Errore box and no output.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Rpy2Csv.Tests
{
    public class BatchTests
    {
        static readonly DateTime T0 = ConversionTests.T0;
        static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>A home folder whose saved settings choose Base, ",", Istante inizio periodo and the CSV folder.</summary>
        static string Home(string csvPath)
        {
            string home = Ui.NewFolder();
            System.IO.Directory.CreateDirectory(Path.Combine(home, "RalleLin", "Rpy2Csv"));
            // RECORDMARKING 1 marks each row with its record's own stamp, so the rows are expected
            // to start at T0 rather than at the end of a period.
            File.WriteAllText(Path.Combine(home, "RalleLin", "Rpy2Csv", "rpy2csv.xml"), "<PARAMS><PROFILES><PROFILE NAME=\"Base\" ACTIVE=\"1\">" + ConversionTests.Base +
                "</PROFILE></PROFILES><CSVSEPARATOR>,</CSVSEPARATOR><CSVPATH>" + csvPath + "</CSVPATH><RECORDMARKING>1</RECORDMARKING></PARAMS>");
            return home;
        }

        [Fact]
        public void BatchConvertsWithTheSavedSettingsAndCloses()
        {
            string dir = Ui.NewFolder();
            string rpy = Rpy.Write(Path.Combine(Ui.NewFolder(), "rec.rpy"), 10, Rpy.Times(T0, 10, 3));
            var p = Ui.Start(Home(dir), Path.Combine(Built, "Rpy2Csv.exe"), rpy, "-b");
            // If the process has not exited within a minute, it is killed so it does not outlive
            // the test.
            try { Assert.True(p.WaitForExit(60000)); } finally { if (!p.HasExited) p.Kill(); }
            Csv.Check(Path.Combine(dir, "rec_misure.csv"), ConversionTests.Base, false, Rpy.Times(T0, 10, 3)[0], sep: ",");
            Csv.Check(Path.Combine(dir, "rec_energie.csv"), ConversionTests.Base, true, Rpy.Times(T0, 10, 3)[0], sep: ",");
        }

        [Fact]
        public async Task BatchIntoAMissingFolderShowsTheErrorAndWritesNothing()
        {
            string dir = Ui.NewFolder();
            string rpy = Rpy.Write(Path.Combine(dir, "rec.rpy"), 10, Rpy.Times(T0, 10, 3));
            // This starts the test launcher rather than Rpy2Csv.exe. The launcher answers message
            // boxes and prints their captions on standard output, which this test reads.
            var p = Ui.Start(Home(Path.Combine(dir, "missing")), Path.Combine(Built, "Rpy2Csv.Tests.exe"), rpy, "-b");
            try
            {
                Task<string> box = p.StandardOutput.ReadLineAsync();
                // Assert.Same fails when the one-minute delay wins the race, meaning no caption
                // line arrived.
                Assert.Same(box, await Task.WhenAny(box, Task.Delay(60000)));
                Assert.Equal("Errore", await box);
            }
            finally { p.Kill(); }
            // Only the input file may remain anywhere under the folder: no missing subfolder was
            // created and no CSV was written.
            Assert.Equal(new[] { rpy }, System.IO.Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
        }
    }
}
