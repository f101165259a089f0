/*
 * Entry point: takes the single script path from the command line and, if that file exists, clears
 * the console and hands the file to Basher to run.
 */
using System;
using System.Linq;
using System.IO;

using UnixSetuper.Tracer;

namespace UnixSetuper
{
    public static class Program
    {
        private static OldProgram environment = null;
        private static string target = null;

        public static void Main(string[] args)
        {
            if (ParseCMDLine() == true)
            {
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.Clear();

                environment = new OldProgram();
                Basher basher = new Basher(environment, target);
                basher.Start();
            }
        }

        private static bool ParseCMDLine()
        {
            bool r = false;

            string[] cmdargs = Environment.GetCommandLineArgs();

            // GetCommandLineArgs puts the program itself at index 0, so this accepts exactly one
            // user argument.
            if(cmdargs.Count() == 2)
            {
                FileInfo file = new FileInfo(cmdargs[1]);

                if(file.Exists)
                {
                    r = true;
                    target = file.FullName;
                }
            }

            return r;
        }
    }
}
