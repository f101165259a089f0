/*
 * Decides what the setup should do from registry state and builds the ordered job lists for
 * installing and uninstalling one application. IfInstalledBefore reads HKLM\Software\Pacmap, which
 * the install job writes with a name, a path and a two-byte version, and compares that version
 * with VERSION to choose install, upgrade, uninstall or no action. Install and Uninstall do no
 * work themselves: they return pairs of an action, a cumulative percentage and an error message,
 * which the caller runs in order. All these actions read the static DESTINATION when they run, so
 * it must be set before then. The install list also registers the product under the Windows
 * Uninstall key and copies the running setup executable next to that entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace First
{
    public static class Installer
    {
        #region Enum
        /// <summary>
        /// The result of IfInstalledBefore, telling the caller which job list applies.
        /// </summary>
        public enum WhatToDo
        {
            Install,
            Upgrade,
            Uninstall,
            NoAction
        }
        #endregion

        #region Static Variables

        #region Public
        private static string name = "Packet Mapper";
        /// <summary>
        /// Identifies the entry under the Windows Uninstall key, where it is written upper-case
        /// inside braces.
        /// </summary>
        private static Guid guid = new Guid("542019FB-E25B-4480-BA66-4CA947F26179");
        /// <summary>
        /// Stored as two bytes, the integer part and two decimal digits, so only two fractional
        /// digits survive a round trip; 1.04 becomes {1, 4}.
        /// </summary>
        private static double version = 1.04;
        /// <summary>
        /// Set by the caller or, on upgrade, from the stored path; every file job and the Uninstall
        /// entry read it when they run.
        /// </summary>
        private static string destination = "";
        #endregion

        #region Private
        /// <summary>
        /// These values are written into the Windows Uninstall entry by WindowsInstaller_Make; the
        /// empty strings are written as empty values.
        /// </summary>
        private static string authCDFPrefix ="";
        private static string comments = "";
        private static string contact = "";
        private static string displayName = "Packet Mapper";
        private static long estimatedSize = 283000;
        private static string helpLink ="http://www.product.example";
        private static string helpTelephone = "";
        private static long language = 1033;
        private static string localPackage = "";
        private static bool noModify = true;
        private static string publisher = "Jiří Ixvovio";
        private static string readme="";
        private static string size="";
        private static string urlInfoAbout ="http://www.product.example/";
        private static string urlUpdateInfo="";
        private static long buildVersion = 1039999;
        #endregion

        #endregion

        #region Members

        #region Public

        #region Name
        public static string NAME
        {
            get
            {
                return name;
            }
        }
        #endregion

        #region Guid
        /// <summary>
        /// Guid.ToString gives the lower-case form without braces; WindowsInstaller_Make
        /// upper-cases it and adds the braces.
        /// </summary>
        public static string GUID
        {
            get { return guid.ToString(); }
        }
        #endregion

        #region Version
        public static double VERSION
        {
            get { return version; }
        }
        #endregion

        #region Destination
        public static string DESTINATION
        {
            get { return destination; }
            set { destination = value; }
        }
        #endregion
        #endregion

        #region Private

        #region Pacmap
        /// <summary>
        /// The name of the subkey under HKLM\Software and of the folder under the user's
        /// application data.
        /// </summary>
        private static string pacmap = "Pacmap";
        #endregion

        #region Appdata
        /// <summary>
        /// Filled in by the folder jobs with the application data path plus \Pacmap.
        /// </summary>
        private static string appdata = "";
        #endregion
        #endregion

        #endregion

        #region Methods

        #region Public

        #region IfInstalledBefore
        /// <summary>
        /// Defaults to Install. With the Pacmap key present, a stored version above VERSION gives
        /// NoAction, a lower one gives Upgrade and points DESTINATION at the stored path, and an
        /// equal one gives Uninstall. If the stored version is not a binary value, GetVersion
        /// fails, none of the three matches and the result stays Install.
        /// </summary>
        public static WhatToDo IfInstalledBefore()
        {
            WhatToDo toDo = WhatToDo.Install;

            if (IsAlreadyInstalled())
            {
                if (IsInstalledHigherVersion())
                    toDo = WhatToDo.NoAction;
                else if (IsInstalledLowerVersion())
                {
                    toDo = WhatToDo.Upgrade;
                    string path;
                    // If the path cannot be read, DESTINATION keeps its previous value.
                    if (GetPath(out path))
                        DESTINATION = path;
                }
                else if (IsUpToDate())
                    toDo = WhatToDo.Uninstall;
            }
            return toDo;
        }
        #endregion
        #endregion

        #region Private
        /// <summary>
        /// Returns false when the Pacmap key is missing, because OpenSubKey then returns null and
        /// the GetValue call throws into the catch. Only the presence of the key counts: a missing
        /// name value reads as null and still yields true.
        /// </summary>
        private static bool IsAlreadyInstalled()
        {
            bool result = true;
            RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", false);
            try
            {
                // The using block closes the Software key right after opening its child; software
                // then refers to the child, which the finally block closes.
                using (RegistryKey root = software)
                    software = root.OpenSubKey(pacmap);
                string s = (string)software.GetValue("name");
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (software != null)
                    software.Close();
            }
            return result;
        }
        /// <summary>
        /// Reads the stored install path. It returns false with path empty when the key is missing,
        /// and true with a null path when the key exists but has no path value.
        /// </summary>
        public static bool GetPath(out string path)
        {
            bool result = true;
            path = "";
            RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", false);
            try
            {
                using (RegistryKey root = software)
                    software = root.OpenSubKey(pacmap);
                path = (string)software.GetValue("path");
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (software != null)
                    software.Close();
            }

            return result;
        }
        /// <summary>
        /// Decodes the two-byte version value; it returns false with result 0 when the key is
        /// missing or the value is not a byte array.
        /// </summary>
        private static bool GetVersion(out double result)
        {
            bool res = true;
            result = 0;
            byte[] bytes = new byte[2];
            RegistryKey software = Registry.LocalMachine.OpenSubKey("Software", false);
            try
            {
                using (RegistryKey root = software)
                    software = root.OpenSubKey(pacmap);
                bytes = (byte[])software.GetValue("version");
            }
            catch
            {
                res = false;
            }
            finally
            {
                if (software != null)
                    software.Close();
            }
            if (res)
            {
                result = ConvertToDouble(bytes);
            }
            return res;
        }

        /// <summary>
        /// Each of the three comparisons opens the registry again through GetVersion.
        /// </summary>
        private static bool IsInstalledLowerVersion()
        {
            bool result = false;
            double v;
            if (GetVersion(out v) && VERSION > v)
                result = true;

            return result;
        }

        private static bool IsInstalledHigherVersion()
        {
            bool result = false;
            double v;
            if (GetVersion(out v) && VERSION < v)
                result = true;

            return result;
        }

        /// <summary>
        /// Exact equality works for values written by ConvertToByte, because decoding the bytes {1,
        /// 4} gives back exactly 1.04.
        /// </summary>
        private static bool IsUpToDate()
        {
            bool result = false;
            double v;
            if (GetVersion(out v) && VERSION == v)
                result = true;

            return result;

        }

        
        #endregion

        #region Public
        /// <summary>
        /// Returns six jobs in run order with cumulative percentages 15, 35, 40, 45, 95 and 100;
        /// the two empty actions only advance the progress. Nothing runs here, so DESTINATION is
        /// read when the caller invokes each action, not when the list is built.
        /// </summary>
        public static IList<KeyValuePair<Action, KeyValuePair<int, string>>> Install()
        {
            IList<KeyValuePair<Action, KeyValuePair<int, string>>> result = new List<KeyValuePair<Action, KeyValuePair<int, string>>>();
            // Create folders
            // Create binary folder and create appdata folder
            Action a;
            a = () =>
            {
                // Create leaves an existing folder unchanged; the application data folder is the
                // roaming ApplicationData path plus \Pacmap.
                DirectoryInfo destination = new DirectoryInfo(DESTINATION);
                destination.Create();

                appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                appdata += "\\Pacmap";

                DirectoryInfo appDataFolder = new DirectoryInfo(appdata);
                appDataFolder.Create();
            };
            result.Add(CreatePair(a, 15, "Cannot create installation folder"));

            // Create software registry key for application 
            a = () =>
            {
                RegistryKey software = Registry.LocalMachine;
                // Opened writable. Any existing Pacmap key is deleted first, with failures
                // ignored, so the values are written into a fresh key.
                software = software.OpenSubKey("Software", true);
                
                try
                {
                    software.DeleteSubKey(pacmap);
                }
                catch { }
                software = software.CreateSubKey(pacmap);
                // These three values are what IsAlreadyInstalled, GetPath and GetVersion read
                // back.
                software.SetValue("version", ConvertToByte(VERSION), RegistryValueKind.Binary);
                software.SetValue("name", NAME, RegistryValueKind.String);
                software.SetValue("path", DESTINATION, RegistryValueKind.String);

            };
            result.Add(CreatePair(a, 35, "Cannot create registry key \"HKLM/Software/Pacmap\""));


            // Registry key for user's settings - nothing to do
            a = () =>
            {
            }; 
            result.Add(CreatePair(a, 40, "Cannot create registry key \"HKCU/Software/Pacmap\""));

            // Application data settings file - nothing to do

            a = () =>
            {
            };
            result.Add(CreatePair(a, 45, "Cannot create application settings file"));

            // Copying binary
            a = () =>
            {
                // Writes the embedded executable bytes to DESTINATION\PacMap.exe, replacing any
                // existing file.
                Copy(Properties.Resources.install_PacMap,"PacMap.exe");
            };
            result.Add(CreatePair(a, 95, "Cannot make binaries"));

            // Register application in Windows

            a = () =>
            {
                // Registers the Uninstall entry and copies the setup executable; it runs last, at
                // 100 percent.
                WindowsInstaller_Make();
            };
            result.Add(CreatePair(a, 100, "Fatal error occured in completing installation"));


            return result;
        }
        #endregion

        #region Uninstall
        /// <summary>
        /// Works through the install steps in reverse, with percentages 20, 32, 44, 46, 75 and 100;
        /// like Install it only builds the list.
        /// </summary>
        public static IList<KeyValuePair<Action, KeyValuePair<int, string>>> Uninstall()
        {
            IList<KeyValuePair<Action, KeyValuePair<int, string>>> result = new List<KeyValuePair<Action, KeyValuePair<int, string>>>();
            // Delete binary
            Action a;
            a = () =>
                {
                    FileInfo info = new FileInfo(DESTINATION + "\\PacMap.exe");
                    // FileInfo.Delete does not throw when the file is already absent.
                    info.Delete();
                    
                };
            result.Add(CreatePair(a, 20, "Cannot delete binaries"));

            // Application data settings file - nothing to do

            a = () =>
            {
            };
            result.Add(CreatePair(a, 32, "Cannot delete application settings file"));


            // Registry key for user's settings - nothing to do

            a = () =>
            {
            };
            result.Add(CreatePair(a, 44, "Cannot delete registry key \"HKCU/Software/Pacmap\""));

            // Delete software register key for application
            a = () =>
            {
                RegistryKey software = Registry.LocalMachine;
                software = software.OpenSubKey("Software", true);
                // Unlike the install job, this throws when the Pacmap key is missing, so the job
                // fails with its message.
                software.DeleteSubKey(pacmap);
            };
            result.Add(CreatePair(a, 46, "Cannot delete registry key \"HKLM/Software/Pacmap\""));

            // Delete folders
            // Delete binary folder and all content in it 
            a = () =>
            {
                DirectoryInfo destination = new DirectoryInfo(DESTINATION);
                try
                {
                    // Both deletes are recursive, and their failures are ignored so the job still
                    // reaches the application data folder and the next job.
                    destination.Delete(true);
                }
                catch { }

                appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                appdata += "\\Pacmap";

                DirectoryInfo appDataFolder = new DirectoryInfo(appdata);
                try
                {
                    appDataFolder.Delete(true);
                }
                catch { }
                
            };
            result.Add(CreatePair(a, 75, "Cannot delete installation folder"));

            // Unregister application in Windows
            a = () =>
            {
                WindowsInstaller_Unmake();
            };
            result.Add(CreatePair(a, 100, "Fatal error occured in completing uninstallation"));


            return result;
            
        }
        #endregion

        #region Helper methods

        #region Conversion

        #region toByte
        /// <summary>
        /// Keeps the integer part and two truncated decimal digits, one byte each, storing only the
        /// low 8 bits of each. For 1.04: i = 1, and (1.04 - 1) * 100 evaluates to just above 4 and
        /// truncates to 4, giving {1, 4}.
        /// </summary>
        private static byte[] ConvertToByte(double number)
        {
            byte[] result = new byte[2];

            int i = (int)number;
            int j = (int)((number - i) * 100);

            result[0] = (byte)(i & 0xff);
            result[1] = (byte)(j & 0xff);

            return result;
        }
        
        #endregion

        #region toDouble

        /// <summary>
        /// Inverse of ConvertToByte: {1, 4} becomes 4 / 100.0 + 1 = 1.04. It reads the first two
        /// bytes of input.
        /// </summary>
        private static double ConvertToDouble(byte[] input)
        {
            double result = 0;

            int number = input[0];
            int fraction = input[1];

            result = (fraction/100.0) + number;
            return result;
        }
        #endregion

        #endregion

        #region Copy
        /// <summary>
        /// Resolves the file name against DESTINATION at call time; File.WriteAllBytes creates the
        /// file or overwrites it.
        /// </summary>
        private static void Copy(byte[] bytes, string pathOutput)
        {
            FileInfo output = new FileInfo(DESTINATION + "\\" + pathOutput);
            Copy(bytes, output);
        }

        private static void Copy(byte[] bytes, FileInfo file)
        {
            File.WriteAllBytes(file.FullName , bytes);
        }
        #endregion

        #region CreatePair
        /// <summary>
        /// Packs an action with its cumulative percentage and the message that is shown if the
        /// action throws.
        /// </summary>
        private static KeyValuePair<Action, KeyValuePair<int, string>> CreatePair(Action action, int percentage, string error)
        {
            return new KeyValuePair<Action, KeyValuePair<int, string>>(action, new KeyValuePair<int, string>(percentage, error));
        }
        #endregion

        #region toDWORD
        /// <summary>
        /// Splits the low 32 bits of input into four bytes, most significant first.
        /// </summary>
        private static byte[] toDWORD(long input)
        {
            // 4 byte
            return new byte[] {	(byte)((input & 0xFF000000) >> 24), 
								(byte)((input & 0x00FF0000) >> 16), 
								(byte)((input & 0x0000FF00) >>  8),
								(byte)((input & 0x000000FF) )};
        }
        #endregion

        #region WindowsInstaller_Unmake
        /// <summary>
        /// Opens the Uninstall key writable and deletes the product's braced, upper-case GUID
        /// entry, ignoring failure if the entry is absent.
        /// </summary>
        private static void WindowsInstaller_Unmake()
        {
            RegistryKey box = Registry.LocalMachine.OpenSubKey("Software", true);
            box = box.OpenSubKey("Microsoft", true);
            box = box.OpenSubKey("Windows", true);
            box = box.OpenSubKey("CurrentVersion", true);
            box = box.OpenSubKey("Uninstall", true);

            string subfolder = "{" + GUID.ToUpper() + "}";

            // Třída uninstall: Odregistrovat aplikaci ve Windows
            try
            {
                box.DeleteSubKey(subfolder);
            }
            catch { }

            box.Close();
        }
        #endregion

        #region WindowsInstaller_Make
        // Implement own Uninstaller
        private static void WindowsInstaller_Make()
        {
            // The Windows folder locates both the setup copy and the UninstallString that points
            // to it.
            string windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            RegistryKey box = Registry.LocalMachine.OpenSubKey("Software", true);
            box = box.OpenSubKey("Microsoft", true);
            box = box.OpenSubKey("Windows", true);
            box = box.OpenSubKey("CurrentVersion", true);
            box = box.OpenSubKey("Uninstall", true);

            string subfolder = "{" + GUID.ToUpper() + "}";
            // CreateSubKey opens the entry if it already exists, so reinstalling overwrites its
            // values.
            box = box.CreateSubKey(subfolder);

            box.SetValue("AuthorizedCDFPrefix", authCDFPrefix);
            box.SetValue("Comments", comments);
            box.SetValue("Contact", contact);
            box.SetValue("DisplayName", displayName);
            box.SetValue("DisplayVersion", VERSION.ToString());
            box.SetValue("EstimatedSize", (int)estimatedSize, RegistryValueKind.DWord);
            box.SetValue("HelpLink", helpLink);
            box.SetValue("HelpTelephone", helpTelephone);
            DateTime now = DateTime.Now;
            // InstallDate is built from the local date as a four-digit year followed by a
            // two-digit month and a two-digit day.
            string datum = String.Format("{0:0000}{1:00}{2:00}",now.Year,now.Month,now.Day);
            box.SetValue("InstallDate",datum);
            box.SetValue("InstallLocation", destination);
            box.SetValue("InstallSource", "");
            box.SetValue("Language", language, RegistryValueKind.DWord);
            box.SetValue("LocalPackage", localPackage);
            box.SetValue("NoModify",noModify, RegistryValueKind.DWord);
            box.SetValue("Publisher",publisher);
            box.SetValue("Readme", readme);
            box.SetValue("Size", size);
            box.SetValue("URLInfoAbout", urlInfoAbout);
            box.SetValue("URLUpdateInfo", urlUpdateInfo);
            box.SetValue("Version", (int)buildVersion, RegistryValueKind.DWord);
            
            // Same split as ConvertToByte: 1.04 gives VersionMajor 1 and VersionMinor 4.
            int i = (int)version;
            int j = (int)((version - i) * 100);

            box.SetValue("VersionMajor", i, RegistryValueKind.DWord);
            box.SetValue("VersionMinor", j, RegistryValueKind.DWord);
            box.SetValue("WindowsInstaller", 0, RegistryValueKind.DWord);

            // Points at the setup copy made below, using the path exactly as it is built here with
            // forward slashes.
            box.SetValue("UninstallString", windowsFolder+"/installer/"+subfolder+"/setup.exe" , RegistryValueKind.ExpandString);
            box.Close();


            // Copy binary files and create uninstaller shortcut
            string[] args = Environment.GetCommandLineArgs();
            // The first command-line argument is the running program's path; the copy happens only
            // when that file exists.
            FileInfo binary = new FileInfo(args.First());
            if (binary.Exists)
            {
                DirectoryInfo installerProduct = new DirectoryInfo(windowsFolder + "/installer");
                try
                {
                    // If creating the subfolder throws, the fallback only builds the path of the
                    // same subfolder without creating it.
                    installerProduct = installerProduct.CreateSubdirectory(subfolder);
                }
                catch
                {
                    installerProduct = new DirectoryInfo(windowsFolder + "/installer/" + subfolder);
                }


                FileInfo outputSetup = new FileInfo(installerProduct+"/setup.exe");

                // copy
                try
                {
                    // An existing copy is deleted first because File.Copy with two arguments does
                    // not overwrite; any copy failure is ignored, so this job still succeeds.
                    if (outputSetup.Exists)
                        File.Delete(outputSetup.FullName);
                    File.Copy(binary.FullName, outputSetup.FullName);
                }
                catch { }

            }
        }
        #endregion

        #endregion

        #endregion

    }}
