/*
 * Runs the built program through ScannerRun with input that fails at a different stage each time:
 * an unreadable CSV, a merge flag that doesn't parse, too few fields, or an unreadable source.
 * Each test then checks the report, the production file and Log.txt. Every run packs the CSV path,
 * the production path, a third field and the batch name into one comma-separated argument, and the
 * batch name picks the report Report/<name>.txt.
 */
using System.IO;
using Xunit;

namespace Scanner.Tests
{
    /// <summary>
    /// The error paths that the jobs rest on: each is logged, and the batch goes on where it can.
    /// </summary>
    public class BranchTests
    {
        [Fact]
        public void CsvThatCannotBeReadGivesABatchOfNoFiles()
        {
            using (ScannerRun run = new ScannerRun())
            {
                // The CSV path names a file that is never written, so the Batch1 report is still
                // made but counts zero files.
                run.Start("", Path.Combine(run.Dir, "missing.csv") + "," + Path.Combine(run.Dir, "out.pst") + ",secret,Batch1");

                Assert.Contains("-- File(s)           : 0", run.Report("Batch1"));
                Assert.Contains("| Scanner | GetFiles |", run.Log());
            }
        }

        [Fact]
        public void MergeFlagThatDoesNotParseIsLoggedAndMergingKept()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string csv = run.Write("list.csv", "Path", run.Write("a.nsf", "Folder,Inbox"), run.Write("b.nsf", "Folder,Sent"));
                string production = Path.Combine(run.Dir, "out.pst");

                // The fifth field, "maybe", is the merge flag; the test expects it logged under
                // Start while both sources are still written, in CSV order, into the one
                // production file.
                run.Start("", csv + "," + production + ",secret,Batch1,maybe");

                Assert.Contains("| Scanner | Start |", run.Log());
                Assert.Equal(new[] { "Folder,Inbox", "Folder,Sent" }, File.ReadAllLines(production));
            }
        }

        [Fact]
        public void FewerThanFourFieldsProcessNothing()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string csv = run.Write("list.csv", "Path", run.Write("a.nsf", "Folder,Inbox"));
                string production = Path.Combine(run.Dir, "out.pst");

                // With only three fields the run logs under Start and stops before it creates
                // either the production file or the Report folder.
                run.Start("", csv + "," + production + ",secret");

                Assert.Contains("| Scanner | Start |", run.Log());
                Assert.False(File.Exists(production));
                Assert.False(run.HasReport);
            }
        }

        [Fact]
        public void SourceThatCannotBeReadKeepsItsStartBlockAndTheBatchGoesOn()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string missing = Path.Combine(run.Dir, "missing.nsf");
                string a = run.Write("a.nsf", "Folder,Inbox", "Mail,Inbox");
                string csv = run.Write("list.csv", "Path", missing, a);
                string production = Path.Combine(run.Dir, "out.pst");

                // missing.nsf comes first in the CSV and the stub reader's File.ReadAllLines
                // throws on it, so its block opens but never closes, while a.nsf after it is still
                // scanned and written.
                run.Start("", csv + "," + production + ",secret,Batch1");

                string report = run.Report("Batch1");
                Assert.Contains("-- Scanning Started : " + missing, report);
                Assert.DoesNotContain("-- Scanning done     : " + missing, report);
                Assert.Contains("-- Scanning done     : " + a, report);
                Assert.Equal(new[] { "Folder,Inbox", "Mail,Inbox" }, File.ReadAllLines(production));
                Assert.Contains("| ScannerProcess | ProcessFile |", run.Log());
            }
        }
    }
}
