using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Starts a built program under Mono, as its README start command does.</summary>
    public static class Run
    {
        public static string Bin(string exe)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
        }

        public static string Program(string exe, string workDir, params string[] args)
        {
            return ProgramWithInput(exe, workDir, "", args);
        }

        public static string ProgramWithInput(string exe, string workDir, string input, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Bin(exe) + "\"")
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            foreach (var a in args) psi.Arguments += " \"" + a.Replace("\"", "\\\"") + "\"";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>The trace made for the tests (data/make_sample.py).</summary>
        public static string Sample
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.pcap"); }
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
