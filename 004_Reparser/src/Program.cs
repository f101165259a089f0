using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Reparser
{
    public class Program
    {
        //Format: [Reparser.exe] [File In] [File Out] [Find] [Replace]
        //Find and replace anything between $'s (open, find/replace, close)
        public static void Main(string[] args)
        {
            // The array includes the program path at index 0, so the four user arguments are at
            // indexes 1 to 4 and the count check expects 5.
            args = Environment.GetCommandLineArgs();

            //If the wrong number of arguments is passed, quit
            if (args.Count() != 5)
            { return; }
            
            string filein       = args[1];
            string fileout      = args[2];
            string find         = args[3];
            string replace      = args[4];

            FileInfo retSettingsFileInfo        = new FileInfo(filein);
            FileInfo retSettingsFileOutInfo        = new FileInfo(fileout);

            if (!retSettingsFileInfo.Exists)
            { return; }

            //Get all the lines from ret_settings to process
            string[] retSettingsList = File.ReadAllLines(retSettingsFileInfo.FullName);

            //Process each line
            IList<string> retSetOut = new List<string>();
            foreach (string line in retSettingsList)
            {
                string lineOut = line;
                // A line that is only "!" has nothing to parse and is copied as is.
                if(line.Length > 1)
                {
                    //Only process lines starting with "!"
                    if(line.Substring(0, 1) == "!")
                    {
                        string processLine = line.Substring(1, line.Length - 1);

                        // Empty pieces are dropped, so a line with no text before the first "$"
                        // splits into too few pieces and is copied unchanged.
                        string[] checkSplit = processLine.Split(new string[1] { "$" }, StringSplitOptions.RemoveEmptyEntries);

                        string before = "";
                        string after = "";
                        string findThis = "";
                        bool doStuff = false;

                        if (checkSplit.Count() == 2)
                        {
                            doStuff = true;
                            before = checkSplit[0];
                            findThis = checkSplit[1];
                        }
                        else if (checkSplit.Count() == 3)
                        {
                            doStuff = true;
                            before = checkSplit[0];
                            findThis = checkSplit[1];
                            after = checkSplit[2];
                        }

                        //If we have two get $'d items
                        if (doStuff)
                        {
                            if (findThis == find)
                            {
                                findThis = replace;
                                // The rewritten line drops the leading "!" and both "$" signs. For
                                // example, "!key=$old$;" with find "old" and replace "new" splits
                                // into "key=", "old" and ";", and becomes "key=new;".
                                lineOut = string.Format("{0}{1}{2}", before, findThis, after);
                            }
                        }
                    }
                }
                
                // Every input line is written out once, in its original order, whether or not it
                // was rewritten.
                retSetOut.Add(lineOut);
            }

            //Write the lines back to the file
            File.WriteAllLines(retSettingsFileOutInfo.FullName, retSetOut);
        }
    }
}
