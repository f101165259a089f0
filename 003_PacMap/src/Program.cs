using System;
using System.IO;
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
                ConsoleMaxX = Console.WindowWidth;
            }
            catch
            {
            }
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
            }
            return RunOnTrace(mode, args) ? 0 : 1;
        }

        private const string Help =
@"Usage:
  PacMap.exe <trace>                  file name, size, packets and unique communications
  PacMap.exe <trace> -s               the same, then one row a packet
  PacMap.exe <trace> -a               packet browser: enter a packet number, q quits
  PacMap.exe <trace> -p <file>        prints the trace content into the file
  PacMap.exe <trace> -ps <file>       prints the packet rows into the file
  PacMap.exe -h | -H | -v             help, detailed help, version";

        private const string AdvancedHelp =
@"
A trace is a capture file (magic D4 C3 B2 A1, version 2.4, Ethernet link type) of
Ethernet II frames carrying IPv4 or IPv6, TCP, UDP and HTTP. The remote side of a frame
is the MAC address that begins with 0x4C.
Printed files are written in the default file format: TXT (bordered table),
ODT (tab-separated) or CSV (semicolon-separated).";

        /// <summary>
        /// The mode that the arguments ask for; Unspecified when they fit none.
        /// </summary>
        private static AppMode ReadMode(string[] args)
        {
            if (args.Length == 0) return AppMode.None;
            if (args.Length == 1 && args[0] == "-h") return AppMode.Helper;
            if (args.Length == 1 && args[0] == "-H") return AppMode.AdvancedHelper;
            if (args.Length == 1 && args[0] == "-v") return AppMode.Version;
            if (args[0].StartsWith("-")) return AppMode.Unspecified;
            if (args.Length == 1) return AppMode.ShowTraceFileContent;
            if (args.Length == 2 && args[1] == "-s") return AppMode.ShowSimplePacketInfo;
            if (args.Length == 2 && args[1] == "-a") return AppMode.ShowAdvancedPacketInfo;
            if (args.Length == 3 && args[1] == "-p") return AppMode.PrintTraceFileContent;
            if (args.Length == 3 && args[1] == "-ps") return AppMode.PrintAdvancedPacketInfo;
            return AppMode.Unspecified;
        }

        private static bool RunOnTrace(AppMode mode, string[] args)
        {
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
                    case AppMode.PrintTraceFileContent:
                        return Printed(packager.PrintTraceFileContent(new FileInfo(args[2])), args[2]);
                    default:
                        return Printed(packager.PrintSimplePacketInfo(new FileInfo(args[2])), args[2]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
                return false;
            }
        }

        private static bool Printed(bool ok, string file)
        {
            Console.WriteLine(ok ? "Printed into {0}." : "Cannot print into {0}.", file);
            return ok;
        }
    }
}
