using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DevTools.Tests
{
    /// <summary>Runs a built program under mono as a user would; it shares the tests' own HOME and
    /// registry (test.runsettings).</summary>
    public class ProgramRun
    {
        /// <summary>
        /// Each run works in a folder of its own unless a test sets another.
        /// </summary>
        public string WorkingDirectory = NewFolder();
        public Dictionary<string, string> Environment = new Dictionary<string, string>();
        public string Output, Error;
        public int ExitCode;

        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "devtools-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static string RepositoryRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test output folder to the folder holding DevTools.sln.
                while (!File.Exists(Path.Combine(dir, "DevTools.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        public static string Built(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public ProgramRun Run(string exePath, params string[] args)
        {
            // Each argument is wrapped in double quotes so paths with spaces stay one argument.
            var info = new ProcessStartInfo("mono", "\"" + exePath + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
                StandardErrorEncoding = System.Text.Encoding.UTF8,
                WorkingDirectory = WorkingDirectory,
            };
            // Mono then writes the console as UTF-8, matching the decoding below; it is set first
            // so a test's Environment can override it.
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            foreach (var pair in Environment)
                info.EnvironmentVariables[pair.Key] = pair.Value;
            using (var process = Process.Start(info))
            {
                // Standard error drains in the background while standard output is read; reading
                // them one after the other could block the child once the unread pipe fills.
                var error = process.StandardError.ReadToEndAsync();
                Output = process.StandardOutput.ReadToEnd();
                // Both streams have been read to their end, so only the exit remains to wait for
                // before ExitCode can be read.
                process.WaitForExit();
                Error = error.Result;
                ExitCode = process.ExitCode;
            }
            return this;
        }
    }
}
