/*
 * Parses the command line into one AppMode. Most modes are answered at once: usage, help, version,
 * template export or check, and changing defaults. Trace modes go through RunOnTrace, which hooks
 * a ProgressTracer to the packager's progress, imports templates first when anonymizing, loads the
 * trace and then calls the packager method for the mode. Main's return value is the exit code, 0
 * on success and 1 on failure. The static constructor sets ConsoleMaxX and ProgressBar before any
 * member runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PacMap.General;
using PacMap.Packet;
using PacMap.Tracer;

namespace PacMap
{
    /// <summary>
    /// The start of Packet Mapper: picks one AppMode from the command line and runs it.
    /// </summary>
    public static class Program
    {
        private const string Version = "1.04";

        static Program()
        {
            try
            {
                // Reading the window width can throw when there is no console window, for example
                // with redirected output; the empty catch leaves the width at 0.
                ConsoleMaxX = Console.WindowWidth;
            }
            catch
            {
            }
            // Both a failed read and a zero width fall back to 80 columns.
            if (ConsoleMaxX <= 0) ConsoleMaxX = 80;
            ProgressBar = new ProgressBar();
        }

        /// <summary>
        /// Console width, 80 when there is no console.
        /// </summary>
        public static int ConsoleMaxX { get; private set; }

        public static ProgressBar ProgressBar { get; private set; }

        public static int Main(string[] args)
        {
            // Each mode below depends on ReadMode's argument count for the indexes it reads, e.g.
            // CreateConfig and ParsingXML always have args[1].
            AppMode mode = ReadMode(args);
            switch (mode)
            {
                case AppMode.None:
                    Console.WriteLine("Packet Mapper {0}: shows, prints and anonymizes packet traces.", Version);
                    Console.WriteLine("Usage: PacMap.exe <trace> [option]   PacMap.exe -h shows the options.");
                    return 0;
                case AppMode.Helper:
                    Console.WriteLine(Help);
                    return 0;
                case AppMode.AdvancedHelper:
                    Console.WriteLine(Help);
                    Console.WriteLine(AdvancedHelp);
                    return 0;
                case AppMode.Version:
                    Console.WriteLine("Packet Mapper {0}", Version);
                    return 0;
                case AppMode.Unspecified:
                    Console.WriteLine("Unknown arguments: {0}. PacMap.exe -h shows the options.", string.Join(" ", args));
                    return 1;
                case AppMode.CreateConfig:
                    // Exports whatever AppSettings.Templates holds at start into the named file.
                    AppSettings.Templates.Export().Save(args[1]);
                    Console.WriteLine("Template file {0} written.", args[1]);
                    return 0;
                case AppMode.ParsingXML:
                    if (!ImportTemplates(args[1])) return 1;
                    Console.WriteLine("Template file {0} is sound.", args[1]);
                    return 0;
                case AppMode.ChangeDefaults:
                    // The "-d" itself is skipped, so only the name=value pairs are passed on.
                    return ChangeDefaults(args.Skip(1).ToArray()) ? 0 : 1;
            }
            // Every mode left over here needs a trace file in args[0].
            return RunOnTrace(mode, args) ? 0 : 1;
        }

        private const string Help =
@"Usage:
  PacMap.exe <trace>                  file name, size, packets and unique communications
  PacMap.exe <trace> -s               the same, then one row a packet
  PacMap.exe <trace> -a               packet browser: enter a packet number, q quits
  PacMap.exe <trace> -p <file>        prints the trace content into the file
  PacMap.exe <trace> -ps <file>       prints the packet rows into the file
  PacMap.exe <trace> -m <template> <file>
                                      anonymizes the trace by the template file into the file
  PacMap.exe -c <template>            writes the current templates as a template file
  PacMap.exe -x <template>            checks a template file
  PacMap.exe -d <name>=<value> ...    changes defaults: FileFormat (TXT, ODT, CSV),
                                      HashingKind (User, MD5, SHA1), HashingKindExtended,
                                      RecalculateChecksums, SetBadChecksumsToBad (true, false)
  PacMap.exe -h | -H | -v             help, detailed help, version";

        private const string AdvancedHelp =
@"
A trace is a capture file (magic D4 C3 B2 A1, version 2.4, Ethernet link type) of
Ethernet II frames carrying IPv4 or IPv6, TCP, UDP and HTTP. The remote side of a frame
is the MAC address that begins with 0x4C.
Printed files are written in the default file format: TXT (bordered table),
ODT (tab-separated) or CSV (semicolon-separated).
A template file holds <templates> of <template> elements: the one named default, and
others for a local-ip, remote-ip, local-port and remote-port. Each has <protocol> elements
(IPv4, TCP, UDP, HTTP) of <option>s whose anon is none, static (with replace), dynamic or
hash, with an optional mask. PacMap.exe -c writes one to start from.
HashingKindExtended is the User hash's operations on each byte, e.g. +5*3.
The defaults are kept in the application-data folder Pacmap.";

        /// <summary>
        /// The mode that the arguments ask for; Unspecified when they fit none.
        /// </summary>
        private static AppMode ReadMode(string[] args)
        {
            // The order of the tests matters: the program options are checked first, with their
            // exact argument counts.
            if (args.Length == 0) return AppMode.None;
            if (args.Length == 1 && args[0] == "-h") return AppMode.Helper;
            if (args.Length == 1 && args[0] == "-H") return AppMode.AdvancedHelper;
            if (args.Length == 1 && args[0] == "-v") return AppMode.Version;
            if (args.Length == 2 && args[0] == "-c") return AppMode.CreateConfig;
            if (args.Length == 2 && args[0] == "-x") return AppMode.ParsingXML;
            if (args.Length >= 2 && args[0] == "-d") return AppMode.ChangeDefaults;
            // Any other leading dash is refused, so a trace name starting with "-" cannot be
            // given.
            if (args[0].StartsWith("-")) return AppMode.Unspecified;
            if (args.Length == 1) return AppMode.ShowTraceFileContent;
            if (args.Length == 2 && args[1] == "-s") return AppMode.ShowSimplePacketInfo;
            if (args.Length == 2 && args[1] == "-a") return AppMode.ShowAdvancedPacketInfo;
            if (args.Length == 3 && args[1] == "-p") return AppMode.PrintTraceFileContent;
            if (args.Length == 3 && args[1] == "-ps") return AppMode.PrintAdvancedPacketInfo;
            // "a.pcap -m t.xml out.pcap" gives AnonMappings, with the template file in args[2] and
            // the output in args[3].
            if (args.Length == 4 && args[1] == "-m") return AppMode.AnonMappings;
            return AppMode.Unspecified;
        }

        private static bool RunOnTrace(AppMode mode, string[] args)
        {
            // The tracer is subscribed before LoadFile, so loading already reports progress.
            IPacketPackager packager = new PacketPackager();
            var tracer = new ProgressTracer();
            packager.ProgressChanged += tracer.Status;
            try
            {
                if (!File.Exists(args[0]))
                {
                    Console.WriteLine("The trace file {0} does not exist.", args[0]);
                    return false;
                }
                // the templates are chosen for each communication while the trace loads
                if (mode == AppMode.AnonMappings && !ImportTemplates(args[2])) return false;
                // A false result means the file is not read as a trace, and the run ends with exit
                // code 1.
                if (!packager.LoadFile(args[0]))
                {
                    Console.WriteLine("The file {0} is not a packet trace.", args[0]);
                    return false;
                }
                switch (mode)
                {
                    case AppMode.ShowTraceFileContent:
                        packager.ShowTraceFileContent();
                        return true;
                    case AppMode.ShowSimplePacketInfo:
                        packager.ShowSimplePacketInfo();
                        return true;
                    case AppMode.ShowAdvancedPacketInfo:
                        packager.ShowAdvancedPacketInfo();
                        return true;
                    case AppMode.AnonMappings:
                        packager.Anonmap();
                        packager.Save(args[3]);
                        Console.WriteLine("Anonymized trace saved into {0}.", args[3]);
                        return true;
                    case AppMode.PrintTraceFileContent:
                        return Printed(packager.PrintTraceFileContent(new FileInfo(args[2])), args[2]);
                    default:
                        // The default branch serves PrintAdvancedPacketInfo, which is the "-ps"
                        // option.
                        return Printed(packager.PrintSimplePacketInfo(new FileInfo(args[2])), args[2]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads a template file into AppSettings.Templates; lists the faults found.
        /// </summary>
        private static bool ImportTemplates(string file)
        {
            try
            {
                // A file that is not well-formed XML throws here and is reported as unreadable.
                AppSettings.Templates.Import(XElement.Load(file));
            }
            catch (Exception e)
            {
                Console.WriteLine("Template file {0} cannot be read: {1}", file, e.Message);
                return false;
            }
            foreach (string error in AppSettings.Errors) Console.WriteLine(error);
            if (AppSettings.Errors.Count > 0) Console.WriteLine("Template file {0} has {1} faults.", file, AppSettings.Errors.Count);
            // The import counts as sound only when AppSettings.Errors is empty afterwards.
            return AppSettings.Errors.Count == 0;
        }

        private static bool ChangeDefaults(string[] settings)
        {
            foreach (string setting in settings)
            {
                // Splitting at the first "=" only keeps any later "=" in the value:
                // "HashingKindExtended=a=b" gives the name "HashingKindExtended" and the value
                // "a=b".
                string[] pair = setting.Split(new[] { '=' }, 2);
                // The first bad pair returns before SaveDefaults, so the settings file stays
                // untouched even if earlier pairs were already accepted.
                if (pair.Length != 2 || !AppSettings.Change(pair[0], pair[1]))
                {
                    Console.WriteLine("Unknown default {0}; nothing is changed.", setting);
                    return false;
                }
            }
            // The settings are saved only after every pair is accepted; the folder is created if
            // needed.
            AppSettings.SaveDefaults();
            Console.WriteLine("Defaults: FileFormat={0} HashingKind={1} HashingKindExtended={2} RecalculateChecksums={3} SetBadChecksumsToBad={4}",
                AppSettings.FileFormat, AppSettings.HashingKind, AppSettings.HashingKindExtended, AppSettings.RecalculateChecksums, AppSettings.SetBadChecksumsToBad);
            return true;
        }

        /// <summary>
        /// Reports the result of a print, and passes the result on as the run's outcome.
        /// </summary>
        private static bool Printed(bool ok, string file)
        {
            Console.WriteLine(ok ? "Printed into {0}." : "Cannot print into {0}.", file);
            return ok;
        }
    }
}
