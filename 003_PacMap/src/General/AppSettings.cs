using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PacMap.Additionals.Exporting;
using PacMap.Anonymize;
using PacMap.Anonymize.Templates;

namespace PacMap.General
{
    /// <summary>
    /// The settings of a run: output format, hashing, checksums and anonymization templates.
    /// The defaults are kept in a settings file in the application-data folder Pacmap.
    /// </summary>
    public static class AppSettings
    {
        private static readonly IList<string> errors = new List<string>();

        private static readonly string settingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Pacmap", "settings.xml");

        static AppSettings()
        {
            FileFormat = FileFormat.TXT;
            HashingKind = HashType.User;
            HashingKindExtended = "";
            RecalculateChecksums = true;
            SetBadChecksumsToBad = false;
            Templates = new TemplatesCollection();
            if (File.Exists(settingsFile))
                foreach (XAttribute setting in XElement.Load(settingsFile).Attributes())
                    Change(setting.Name.LocalName, setting.Value);
        }

        public static FileFormat FileFormat { get; set; }

        public static HashType HashingKind { get; set; }

        /// <summary>
        /// The user operations of the User hash, e.g. "+5*3".
        /// </summary>
        public static string HashingKindExtended { get; set; }

        public static bool RecalculateChecksums { get; set; }

        public static bool SetBadChecksumsToBad { get; set; }

        public static TemplatesCollection Templates { get; set; }

        /// <summary>
        /// The faults found while a template file was imported.
        /// </summary>
        public static IList<string> Errors
        {
            get { return errors; }
        }

        public static void AddNewError(string text)
        {
            errors.Add(text);
        }

        /// <summary>
        /// Sets the default of that name; false when the name or the value is not known.
        /// </summary>
        public static bool Change(string name, string value)
        {
            FileFormat format;
            HashType hashing;
            bool on;
            switch (name)
            {
                case "FileFormat":
                    if (!Enum.TryParse(value, true, out format) || !Enum.IsDefined(typeof(FileFormat), format)) return false;
                    FileFormat = format;
                    return true;
                case "HashingKind":
                    if (!Enum.TryParse(value, true, out hashing) || !Enum.IsDefined(typeof(HashType), hashing)) return false;
                    HashingKind = hashing;
                    return true;
                case "HashingKindExtended":
                    HashingKindExtended = value;
                    return true;
                case "RecalculateChecksums":
                    if (!bool.TryParse(value, out on)) return false;
                    RecalculateChecksums = on;
                    return true;
                case "SetBadChecksumsToBad":
                    if (!bool.TryParse(value, out on)) return false;
                    SetBadChecksumsToBad = on;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the defaults for later runs.
        /// </summary>
        public static void SaveDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            new XElement("settings",
                new XAttribute("FileFormat", FileFormat),
                new XAttribute("HashingKind", HashingKind),
                new XAttribute("HashingKindExtended", HashingKindExtended),
                new XAttribute("RecalculateChecksums", RecalculateChecksums),
                new XAttribute("SetBadChecksumsToBad", SetBadChecksumsToBad)).Save(settingsFile);
        }
    }
}
