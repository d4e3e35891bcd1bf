/*
 * Runs the built program end to end through ScannerRun for each job and checks the production
 * output, the Batch1 report and the console together. The sources are text files in the stub
 * reader's line form, and the stub writer writes items back in that same form, so the expected
 * production lines can be written as source lines. The jobs covered are merging into one file, one
 * PST per source, a destination typed at the console, per-type success and failure counts, CSV
 * cleaning and a wrong argument count.
 */
using System.IO;
using Xunit;

namespace Scanner.Tests
{
    /// <summary>
    /// One test for each job in JOBS.md, run as a user runs the program.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void MergedBatchConvertsEverySourceIntoTheOneProductionFile()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string a = run.Write("a.nsf", "Folder,Inbox", "Mail,Inbox");
                string b = run.Write("b.nsf", "Folder,Sent", "Calendar,Sent");
                string csv = run.Write("list.csv", "Path", a, b);
                string production = Path.Combine(run.Dir, "out.pst");

                // Four fields and no fifth: both sources are expected merged into out.pst with a's
                // lines before b's, since the stub writer only appends.
                string console = run.Start("", csv + "," + production + ",secret,Batch1");

                Assert.Equal(new[] { "Folder,Inbox", "Mail,Inbox", "Folder,Sent", "Calendar,Sent" }, File.ReadAllLines(production));
                string report = run.Report("Batch1");
                Assert.Contains("-- Batch Started     : Batch1", console);
                Assert.Contains("-- Batch Started     : Batch1", report);
                Assert.Contains("-- File(s)           : 2", report);
                foreach (string source in new[] { a, b })
                {
                    Assert.Contains("-- Scanning Started : " + source, report);
                    Assert.Contains("-- Scanning done     : " + source, report);
                    Assert.Contains("-- Scanning done     : " + source, console);
                }
                // Four fields and no merge flag: merging, and nothing logged for the flag.
                Assert.DoesNotContain("| Scanner | Start |", run.Log());
            }
        }

        [Fact]
        public void FalseMergeFlagWritesOnePstPerSourceIntoTheProductionFolder()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string a = run.Write("a.nsf", "Folder,Inbox", "Mail,Inbox");
                string b = run.Write("b.nsf", "Folder,Sent", "Mail,Sent");
                string csv = run.Write("list.csv", "Path", a, b);
                string folder = Directory.CreateDirectory(Path.Combine(run.Dir, "out")).FullName;

                // A production folder relative to the working directory, as the README's example has.
                run.Start("", csv + ",out,secret,Batch1,False");

                // Each source gets a file named after it, with .pst in place of .nsf, and "out"
                // resolves against the run folder because ScannerRun starts the program there.
                Assert.Equal(new[] { "Folder,Inbox", "Mail,Inbox" }, File.ReadAllLines(Path.Combine(folder, "a.pst")));
                Assert.Equal(new[] { "Folder,Sent", "Mail,Sent" }, File.ReadAllLines(Path.Combine(folder, "b.pst")));
                Assert.Contains("-- File(s)           : 2", run.Report("Batch1"));
            }
        }

        [Fact]
        public void EmptyProductionAsksForTheDestinationAtTheConsole()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string a = run.Write("a.nsf", "Folder,Inbox", "Mail,Inbox");
                string csv = run.Write("list.csv", "Path", a);
                string folder = Directory.CreateDirectory(Path.Combine(run.Dir, "typed")).FullName;

                // The second field is empty, so the program prompts, and the folder sent on
                // standard input then receives a.pst even though no merge flag was given.
                string console = run.Start(folder + "\n", csv + ",,secret,Batch1");

                Assert.Contains("-- Enter Destination location.", console);
                Assert.Equal(new[] { "Folder,Inbox", "Mail,Inbox" }, File.ReadAllLines(Path.Combine(folder, "a.pst")));
            }
        }

        [Fact]
        public void ItemsTheWriterTakesAreCountedByTypeAndRefusedOnesAsFailed()
        {
            using (ScannerRun run = new ScannerRun())
            {
                // The last mail's folder line never comes, so the writer refuses it.
                string a = run.Write("a.nsf", "Folder,Inbox", "Folder,Calendar", "Mail,Inbox", "Mail,Inbox",
                    "Mail,Inbox", "Calendar,Calendar", "Mail,Lost");
                string csv = run.Write("list.csv", "Path", a);
                string production = Path.Combine(run.Dir, "out.pst");

                run.Start("", csv + "," + production + ",secret,Batch1");

                string report = run.Report("Batch1");
                // Seven source lines: the two Folder lines are not counted, the three Inbox mails
                // and the one calendar make Success 4, and the mail in Lost makes Failed 1.
                // Carriage returns are dropped so the check holds for either line ending.
                Assert.Contains("-- Success           : 4\nMail      : 3\nCalendar  : 1\nFailed    : 1", report.Replace("\r", ""));
                Assert.DoesNotContain("Mail,Lost", File.ReadAllLines(production));
            }
        }

        [Fact]
        public void CsvDropsItsHeaderAndBlankFirstFieldsAndTrimsTheRest()
        {
            using (ScannerRun run = new ScannerRun())
            {
                string a = run.Write("a.nsf", "Folder,Inbox");
                string b = run.Write("b.nsf", "Folder,Sent");
                // The first CSV line, a's path, is the header and is dropped; b's line keeps only
                // its trimmed first field; ",blank" has an empty first field and the last line is
                // empty, which leaves one file.
                string csv = run.Write("list.csv", a, "  " + b + "  ,first", ",blank", "");

                run.Start("", csv + "," + Path.Combine(run.Dir, "out.pst") + ",secret,Batch1");

                string report = run.Report("Batch1");
                Assert.Contains("-- File(s)           : 1", report);
                Assert.Contains("-- Scanning done     : " + b + "\n", report.Replace("\r", ""));
                Assert.DoesNotContain("-- Scanning Started : " + a, report);
            }
        }

        [Fact]
        public void WrongArgumentCountIsLoggedNotThrown()
        {
            using (ScannerRun run = new ScannerRun())
            {
                // Two process arguments instead of one: the log records the count 2, the console
                // shows no exception text and no Report folder is made.
                string console = run.Start("", "list.csv,out.pst", "secret");

                Assert.Contains("| Program (NSF_To_PST) | Main | Incorrect arguments 2", run.Log());
                Assert.DoesNotContain("Exception", console);
                Assert.False(run.HasReport);
            }
        }
    }
}
