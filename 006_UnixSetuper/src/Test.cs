/*
 * Parses one check line of the form ;Test.Exists(path)["message"] and can then verify it. The
 * constructor fills isCorrect, type and the data map with "target" and "msg"; Run sets isFine when
 * the target file exists, and WriteErrors returns the message when it does not. Callers check
 * IsCorrect before Run and call Run before WriteErrors, since isFine starts false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace UnixSetuper
{
    public class Test
    {
        private bool isFine = false;
        private bool isCorrect = false;
        private TestType type = TestType.Unspecified;

        /// <summary>
        /// Holds "target" and "msg" only after a successful parse; Run and WriteErrors read these
        /// keys only for an Exists test.
        /// </summary>
        private IDictionary<string, string> data = null;

        /// <summary>
        /// Construct a test, using a "function-like" formula.
        /// </summary>
        /// <param name="formula"></param>
        public Test(string formula)
        {
            this.data = new Dictionary<string, string>();
            this.Initialize(formula);
        }

        public bool IsFine { get { return this.isFine; } }
        public bool IsCorrect { get { return this.isCorrect; } }

        /// <summary>
        /// Read the formula and store its target and message.
        /// </summary>
        /// <param name="formula"></param>
        private void Initialize(string formula)
        {
            if(formula.Length > 6)
            {
                if(formula.Substring(0, 6) == ";Test.")
                {
                    string body = formula.Substring(6, formula.Length - 6);

                    // Takes the text before the first '('; if the body is only '(' characters the
                    // split is empty and First() throws.
                    string verb = body.Split(new char[] { '(' }, StringSplitOptions.RemoveEmptyEntries).First();

                    if(verb == "Exists")
                    {
                        if(body.Length > 6)
                        {
                            // Skips the six letters of "Exists". Trace for
                            // ;Test.Exists(/tmp/a)["no a"]: formulaLess is (/tmp/a)["no a"], start
                            // is 0 and stop is 7.
                            string formulaLess = body.Substring(6, body.Length - 6);

                            if(formulaLess.Contains('(') && formulaLess.Contains(')'))
                            {
                                int start = formulaLess.IndexOf('(');
                                // Uses the first ')', so a path containing ')' is cut there and
                                // the rest falls into the descriptor.
                                int stop = formulaLess.IndexOf(')');

                                // Requires at least one character between the parentheses.
                                if(stop > start + 1)
                                {
                                    // Keeps both parentheses, giving (/tmp/a) in the trace.
                                    string path = formulaLess.Substring(start, (stop - start) + 1);

                                    if(formulaLess.Length > stop)
                                    {
                                        string descriptor = formulaLess.Substring(stop+1, formulaLess.Length - stop - 1);

                                        // The message must sit inside [" and "] with at least one
                                        // character: ["no a"] becomes no a, while [""] is
                                        // rejected.
                                        if(descriptor.Length > 4)
                                        {
                                            if(descriptor.Substring(0, 2) == "[\"" && descriptor.Substring(descriptor.Length - 2, 2) == "\"]")
                                            {
                                                descriptor = descriptor.Substring(2, descriptor.Length - 4);

                                                if(path.Length > 2)
                                                {
                                                    if(path.Substring(0, 1) == "(" &&  path.Substring(path.Length - 1, 1) == ")")
                                                    {
                                                        // Strips the parentheses, leaving /tmp/a; only at
                                                        // this point does the test become correct.
                                                        path = path.Substring(1, path.Length - 2);

                                                        this.isCorrect = true;
                                                        this.type = TestType.Exists;
                                                        data["target"] = path;
                                                        data["msg"] = descriptor;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the test.
        /// </summary>
        public void Run()
        {
            if(this.isCorrect == true)
            {
                if(this.type == TestType.Exists)
                {
                    // A relative target resolves against the process's current directory, and
                    // FileInfo.Exists is false for a directory, so a directory target fails the
                    // check.
                    FileInfo file = new FileInfo(data["target"]);

                    if(file.Exists)
                    {
                        this.isFine = true;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the message of the test.
        /// </summary>
        /// <returns></returns>
        public string WriteErrors()
        {
            // Stays empty when the test passed or never parsed.
            string msg = "";

            if(this.isFine == false)
            {
                if(this.type == TestType.Exists)
                {
                    msg = this.data["msg"];
                }
            }

            return msg;
        }

        /// <summary>
        /// The type of Test, to be executed.
        /// 
        /// Exists = check if the specified file exists.
        /// </summary>
        public enum TestType
        {
            Unspecified, Exists
        }
    }
}
