using System.Collections.Generic;
using PacMap.Additionals.Exporting;
using PacMap.Anonymize;
using PacMap.Anonymize.Templates;

namespace PacMap.General
{
    /// <summary>
    /// The settings of a run: output format, hashing, checksums and anonymization templates.
    /// </summary>
    public static class AppSettings
    {
        private static readonly IList<string> errors = new List<string>();

        static AppSettings()
        {
            FileFormat = FileFormat.TXT;
            HashingKind = HashType.User;
            HashingKindExtended = "";
            RecalculateChecksums = true;
            SetBadChecksumsToBad = false;
            Templates = new TemplatesCollection();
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
    }
}
