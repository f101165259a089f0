/*
 * Reads a script file split into sections headed by bracketed titles and runs each section as one
 * traced task: plain lines go to /bin/bash one at a time, while lines starting with ';' are parsed
 * as Test checks. Initialize turns the file into an ordered list of title and command-list pairs.
 * Start walks that list, calling RunCommands for each task; RunCommands reports to the shared
 * ProgressBar and stores its outcome in the allright field. A failed test or an exception stops
 * the rest of that task and every later task, after which Start prints the test's message and the
 * captured stdout, then deletes the capture file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

using UnixSetuper.Tracer;

namespace UnixSetuper
{
    public class Basher
    {
        private int consoleMaxX = 0;
        private int consoleMaxY = 0;

        private OldProgram oldProgram = null;
        private ProgressBar tracer = null;

        private string executable = "/bin/bash";
        /// <summary>
        /// Ordered pairs of section title, with brackets removed, and its command lines; duplicate
        /// titles stay as separate entries.
        /// </summary>
        private IList<KeyValuePair<string, IList<string>>> tasks = null;

        private DirectoryInfo workingDirectory = null;
        /// <summary>
        /// Outcome of the most recent RunCommands; Start runs no further task once it is false.
        /// </summary>
        private bool allright = true;
        /// <summary>
        /// Set only from a failed test's message, so it stays empty when the failure came from an
        /// exception.
        /// </summary>
        private string lastError = "";
        /// <summary>
        /// Relative file name: bash resolves it inside workingDirectory, while Start resolves it
        /// against the process's current directory.
        /// </summary>
        private string output = "error.___";

        public Basher(OldProgram environment, string path)
        {
            this.consoleMaxX = environment.ConsoleMaxX;
            this.consoleMaxY = environment.ConsoleMaxY;
            this.oldProgram = environment;
            this.tracer = environment.ProgressBar;

            string d = Directory.GetCurrentDirectory();
            workingDirectory = new DirectoryInfo(d);

            Initialize(path);
        }

        private void Initialize(string path)
        {
            string[] lines = System.IO.File.ReadAllLines(path);
            IList<IList<string>> sections = new List<IList<string>>();
            bool isTextFlow = false;
            IList<string> buffer = new List<string>();
            // Keeps a reference to the first buffer so the lines before the first title can be
            // dropped at the end; with no title at all this is the only buffer and no task is
            // built.
            IList<string> untitledLines = buffer;

            foreach (string input in lines)
            {
                if(CheckForTitle(input) == true)
                {
                    sections.Add(buffer);
                    buffer = new List<string>();
                    buffer.Add(input);
                    isTextFlow = false;
                }
                else
                {
                    if(CheckForTitle(input) == false && isTextFlow == false)
                    {
                        buffer.Add(input);
                    }
                }
            }

            sections.Add(buffer);
            // Remove compares these lists by reference, so it drops exactly this buffer even if
            // another section holds the same lines.
            sections.Remove(untitledLines);

            this.tasks = new List<KeyValuePair<string, IList<string>>>();

            foreach(IList<string> section in sections)
            {
                // A title with no following lines yields no task; blank lines count as commands,
                // so a title followed by an empty line still does.
                if(section.Count() >= 2)
                {
                    string title = section[0];

                    // CheckForTitle already guaranteed a bracket at each end, so "[Install]"
                    // becomes "Install".
                    if(title.Length > 2) title = title.Substring(1, title.Length - 2);

                    IList<string> commands = new List<string>();

                    for(int i = 2; i <= section.Count; i++) commands.Add(section[i-1]);

                    KeyValuePair<string, IList<string>> s = new KeyValuePair<string, IList<string>>(title, commands);

                    this.tasks.Add(s);
                }
            }
        }

        /// <summary>
        /// True only for lines longer than two characters that open with '[' and close with ']', so
        /// "[]" or a title with surrounding spaces is not one.
        /// </summary>
        private bool CheckForTitle(string input)
        {
            bool r = false;

            if(input.Length > 2)
            {
                string first = input.Substring(0, 1);
                string last = input.Substring(input.Length - 1, 1);

                if(first == "[" && last == "]")
                    r = true;
            }

            return r;
        }

        private void RunCommands(string name, IList<string> commands)
        {
            tracer.NewOperation(name);

            // Once a test fails, later iterations skip both execution and progress updates, though
            // the loop still runs to the end.
            bool allRight = true;

            try
            {
                for(int i = 1; i <= commands.Count; i++)
                {
                    string cmd = commands[i-1];

                    if(allRight == true)
                    {
                        if(this.CheckForTest(cmd) == false)
                        {
                            using (Process p = new Process())
                            {
                                ProcessStartInfo psi = new ProcessStartInfo(this.executable);
                                // The command is wrapped in single quotes, each of its own single
                                // quotes written as '\'' so that bash gets the line as it is. Every
                                // command sends stdout to the same file, which each run overwrites.
                                psi.Arguments = String.Format("-c '{0} > {1}'", cmd.Replace("'", "'\\''"), output);
                                psi.WorkingDirectory = workingDirectory.FullName;
                                psi.UseShellExecute = false;
                                psi.CreateNoWindow = false;

                                p.StartInfo = psi;

                                try
                                {
                                    // Failures to start or wait are ignored and the exit code is
                                    // not read, so only a failed test or an exception outside this
                                    // inner try changes allRight.
                                    p.Start();
                                    p.WaitForExit();
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            Test test = new Test(cmd);

                            // A test line that does not parse is skipped without affecting
                            // allRight, yet still counts toward progress.
                            if(test.IsCorrect == true)
                            {
                                test.Run();

                                if(test.IsFine == false)
                                {
                                    this.lastError = test.WriteErrors();
                                    allRight = false;
                                }
                            }
                        }

                        Update(i, commands.Count);
                    }
                }
            }
            catch
            {
                // Any other exception in the loop, for example from parsing a test line, marks the
                // whole task as failed.
                allRight = false;
            }

            tracer.CompleteOperation(allRight);

            this.allright = allRight;
        }

        /// <summary>
        /// Checks whether or not the given string is an operation.
        /// 
        /// Operation:     ;Test.Exists(target)["description"]
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool CheckForTest(string input)
        {
            bool r = false;

            if(input.Length > 1)
            {
                if(input.Substring(0,  1) == ";")
                    r = true;
            }

            return r;
        }

        private void Update(int index, long all)
        {
            // The 2nd of 3 commands gives 0.666..., reported as 66; the last command always gives
            // 100.
            double val = ((double)index / all);
            int current = (int)(val * 100);

            this.Update(current);
        }

        private void Update(int percentage)
        {
            this.tracer.ShowProgressOperation(this, new ProgressChangedEventArgs(percentage, null));
        }

        public void Start()
        {
            foreach(KeyValuePair<string, IList<string>> s in this.tasks)
            {
                if(allright == true)
                    this.RunCommands(s.Key, s.Value);
            }

            FileInfo outputFile = new FileInfo(output);

            if(!allright)
            {
                Console.WriteLine("Error :: {0}", lastError);

                // Each bash run overwrites the capture, so it holds only the stdout of the last
                // command that ran.
                if(outputFile.Exists)
                {
                    string msg = File.ReadAllText(outputFile.FullName);

                    Console.WriteLine(msg);
                }
            }

            if(outputFile.Exists)
            {
                try
                {
                    // The capture is removed whether or not the tasks succeeded; a failed delete
                    // is ignored.
                    File.Delete(outputFile.FullName);
                }
                catch { }
            }
        }
    }
}
