/*
 * Runs one batch by splitting a single comma-separated argument into a CSV path, production path,
 * password, report name and optional merge flag. It reads the source file list from the CSV,
 * writes a batch banner to the console and to a report file beside the executable, then processes
 * each listed file with its own ScannerProcess. Exceptions are logged and not rethrown, so a bad
 * CSV line or a failed file does not stop the rest of the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;

namespace Scanner
{
    public class Scanner
    {
        /// <summary>
        /// Source label passed to every log entry from this class.
        /// </summary>
        private string _CLASS_NAME = " Scanner ";
        /// <summary>
        /// Defaults to merging into one PST when the flag is absent or cannot be parsed as a boolean.
        /// </summary>
        private bool _merge = true;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start(string inputData)
        {
            List<string> files = null;
            ScannerProcess scannerProcess = null;
            string csvFile = null;
            string productionFile = null;
            string password = string.Empty;
            string report = string.Empty;
            string reportFile = string.Empty;
            try
            {
                // The argument is split as csv,production,password,report[,merge]. With fewer than
                // four fields, indexing throws, the error is logged, and no file is processed.
                string[] param = inputData.Split(',');
                csvFile = param[0];
                productionFile = param[1];
                password = param[2];
                report = param[3];
                try
                {
                    // The merge flag is the optional fifth field. A failed parse is logged only,
                    // and the default flag above is kept.
                    if (param.Length > 4)
                        _merge = Convert.ToBoolean(param[4]);
                }
                catch (Exception ex)
                {
                    Program._object_LogFile.LogError(_CLASS_NAME, " Start ", ex);
                }

                // If the CSV cannot be opened, GetFiles logs the error and still returns its empty
                // list, so the banner below is written with a file count of 0.
                files = GetFiles(csvFile);

                if (files != null)
                {
                    // Both paths are built from the executable's folder rather than the current
                    // directory, so report name batch1 gives <exe folder>\Report\batch1.txt.
                    string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Report\\";

                    reportFile = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Report\\" + report + ".txt";

                    // AppendAllLines creates a missing file but not a missing folder, so the
                    // folder is made first.
                    if (!System.IO.Directory.Exists(path))
                        System.IO.Directory.CreateDirectory(path);
                    Console.WriteLine("\n\n\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n\n");

                    Console.WriteLine("-- Batch Started     : " + report);
                    Console.WriteLine("-- File(s)           : " + files.Count);
                    Console.WriteLine("-- Time              : " + DateTime.Now.ToString());

                    Console.WriteLine("\n-----------------------------------------------------------\n");

                    // Lines are appended, so reusing a report name adds this batch after earlier
                    // ones in the same file.
                    File.AppendAllLines(reportFile, new string[] 
                    {
                         "\"\n\n\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n\n\"",
                         "-- Batch Started     : " + report,
                         "-- File(s)           : " + files.Count,
                         "-- Time             : " + DateTime.Now.ToString(),
                         "\n\n-----------------------------------------------------------\n\n" });

                    // A new ScannerProcess per file keeps the counters, reader and writer fresh
                    // for each file, while every file shares the report path, production path,
                    // merge flag and password.
                    for (int i = 0; i < files.Count; i++)
                    {
                        scannerProcess = new ScannerProcess()
                        {
                           _string_report = reportFile
                        };

                        // ProcessFile catches its own exceptions, so a failing file is logged and
                        // the loop moves on to the next one.
                        scannerProcess.ProcessFile(files[i], productionFile, _merge, password);
                        scannerProcess = null;

                    }
                }

            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Start ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProductionFile(ref string productionFile)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " ProductionFile ", ex);
            }
        }
        /// <summary>
        /// Skips the first line as a header and keeps the trimmed first column of each later line,
        /// dropping lines whose first field is empty; lines 'Path,Size', 'C:\a\one.dat ,10' and
        /// ',5' yield just 'C:\a\one.dat'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetFiles(string csvFile)
        {
            List<string> files = null;
            StreamReader sr = null;
            bool header = true;
            try
            {
                files = new List<string>();
                sr = new StreamReader(File.OpenRead(csvFile));

                while (!sr.EndOfStream)
                {
                    // A line that fails is logged and reading goes on with the next one.
                    try
                    {
                        string line = sr.ReadLine();
                        if (header)
                        {
                            header = false;
                            continue;
                        }
                        string[] values = line.Split(',');
                        if (values != null && values.Length >= 1)
                        {
                            if (!string.IsNullOrEmpty(values[0]))
                                files.Add(values[0].Trim());
                        }
                    }
                    catch (Exception ex)
                    {
                        Program._object_LogFile.LogError(_CLASS_NAME, " GetFiles ", ex);
                    }
                }
                if (sr != null)
                    sr.Close();
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " GetFiles ", ex);
            }
            return files;
        }
    }
}
