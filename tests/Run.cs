/*
 * Starts a built test target under mono with the given working directory, passes it arguments and
 * standard input, and returns everything it wrote to standard output. Each start sets
 * XDG_CONFIG_HOME to a fresh temporary folder, and the caller's environment entries are applied
 * after that, so they win.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Starts a built program under Mono, as its README start command does.</summary>
    public static class Run
    {
        /// <summary>
        /// No input is given, so the program's stdin is closed at once and reads see end of stream.
        /// </summary>
        public static string Program(string exe, string workDir, params string[] args)
        {
            return Start(exe, workDir, "", null, args);
        }

        public static string ProgramWithInput(string exe, string workDir, string input, params string[] args)
        {
            return Start(exe, workDir, input, null, args);
        }

        /// <summary>Packet Mapper with the application-data folder under configHome.</summary>
        public static string PacMap(string configHome, string workDir, params string[] args)
        {
            // This entry replaces the fresh folder set in Start, because caller entries are
            // applied afterwards.
            return Start("PacMap.exe", workDir, "", new Dictionary<string, string> { { "XDG_CONFIG_HOME", configHome } }, args);
        }

        public static string Start(string exe, string workDir, string input, IDictionary<string, string> environment, string[] args)
        {
            // The executable path is quoted so that a base directory containing spaces still
            // reaches mono as one argument.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\"")
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            // Packet Mapper keeps its defaults in the application-data folder: each run gets its own.
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = TempDir();
            if (environment != null)
                foreach (var pair in environment) psi.EnvironmentVariables[pair.Key] = pair.Value;
            // Each argument is wrapped in quotes with inner quotes backslash-escaped, so a"b
            // becomes "a\"b" and 'a  b' stays one argument.
            foreach (var a in args) psi.Arguments += " \"" + a.Replace("\"", "\\\"") + "\"";
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Write(input);
                // Closing stdin after the input lets a program that reads until end of stream
                // finish instead of waiting.
                p.StandardInput.Close();
                // Stdout is read to the end before WaitForExit, so a full output pipe cannot stall
                // the child.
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
            // The "N" GUID format gives 32 hex digits with no hyphens, so each call returns a new,
            // unique directory.
            string dir = Path.Combine(Path.GetTempPath(), "pm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
