using System;
using System.Diagnostics;
using System.IO;

namespace Scanner.Tests
{
    /// <summary>
    /// Runs the built Scanner.exe under Mono, as a user starts it, from a copy in a folder of its
    /// own, so that each test has its own Report folder and Log.txt.
    /// </summary>
    public class ScannerRun : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "scanner-" + Guid.NewGuid().ToString("N"));
        private readonly string _string_app;

        public ScannerRun()
        {
            _string_app = Path.Combine(Dir, "app");
            Directory.CreateDirectory(_string_app);
            string built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in new[] { "Scanner.exe", "Stubs.dll" })
                File.Copy(Path.Combine(built, file), Path.Combine(_string_app, file));
        }

        /// <summary>Writes a file under the run's folder and returns its path.</summary>
        public string Write(string name, params string[] lines)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Starts the program in the run's folder, with these arguments and console input; returns
        /// its output.
        /// </summary>
        public string Start(string input, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(_string_app, "Scanner.exe") + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public bool HasReport
        {
            get { return Directory.Exists(Path.Combine(_string_app, "Report")); }
        }

        public string Report(string name)
        {
            return File.ReadAllText(Path.Combine(_string_app, "Report", name + ".txt"));
        }

        public string Log()
        {
            return File.ReadAllText(Path.Combine(_string_app, "Log.txt"));
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
