/*
 * Runs the Packet Mapper program on the sample trace and checks its text output for each start
 * command: the trace summary, the simple packet table (-s), writing to files (-p, -ps), the
 * interactive packet browser (-a), the help and version options and the fault messages. Every run
 * gets a fresh empty working directory from Run, so files the program writes cannot leak between
 * tests.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Packet Mapper's jobs, each from its start command.</summary>
    public class PacMapTests
    {
        /// <summary>
        /// Each call runs in a new temporary directory, so relative paths resolve there and nothing
        /// is shared between calls.
        /// </summary>
        private static string PacMap(params string[] args)
        {
            return Run.Program("PacMap.exe", Run.TempDir(), args);
        }

        [Fact]
        public void HelpAndVersion()
        {
            // With no arguments at all, the program only prints a hint that points to -h.
            Assert.Contains("PacMap.exe -h shows the options", PacMap());
            string help = PacMap("-h");
            Assert.Contains("<trace> -ps <file>", help);
            // The lowercase -h help leaves out text that the uppercase -H help includes, so -H is
            // the longer help.
            Assert.DoesNotContain("0x4C", help);
            Assert.Contains("0x4C", PacMap("-H"));
            Assert.Equal("Packet Mapper 1.04", PacMap("-v").Trim());
        }

        [Fact]
        public void ShowTraceFileContent()
        {
            string output = PacMap(Run.Sample);
            Assert.Contains("File: sample.pcap", output);
            Assert.Contains("Size: 640 bytes", output);
            Assert.Contains("Total Packets: 6", output);
            Assert.Contains("Unique Communications: 4", output);
            // The " +" runs allow any column padding, so only the order of the values is fixed.
            // Here the two addresses, ports 50000 and 80, and a count of 3 must appear on one row.
            Assert.Matches(@"192\.168\.1\.10 +93\.184\.216\.34 +50000 +80 +3", output);
            // The IPv6 pair shows ports 0 and 0, which matches packet 6 carrying no next header
            // (see the -s check below).
            Assert.Matches(@"2001:db8::1 +2001:db8::2 +0 +0 +1", output);
        }

        [Fact]
        public void ShowSimplePacketInfo()
        {
            string output = PacMap(Run.Sample, "-s");
            Assert.Contains("Total Packets: 6", output);
            // The "│" box-drawing separators frame the packet number, source, destination,
            // protocol and info columns of the simple table.
            Assert.Matches(@"│ 2 +│ 192\.168\.1\.10 +│ 93\.184\.216\.34 +│ HTTP +│ GET /index\.html HTTP/1\.1 +│", output);
            Assert.Matches(@"│ 4 +│ 192\.168\.1\.10 +│ 8\.8\.8\.8 +│ UDP +│ 53000 > domain +│", output);
            Assert.Matches(@"│ 5 +│ 192\.168\.1\.10 +│ 8\.8\.8\.8 +│ ICMP +│", output);
            Assert.Matches(@"│ 6 +│ 2001:db8::1 +│ 2001:db8::2 +│ IPv6 +│ IPv6 No Next Header +│", output);
        }

        [Fact]
        public void PrintTraceFileContentAndPackets()
        {
            string dir = Run.TempDir();
            // -p writes the summary and -ps writes the packet table. Both runs share dir, so both
            // output names resolve in the same place.
            Run.Program("PacMap.exe", dir, Run.Sample, "-p", "content.txt");
            Run.Program("PacMap.exe", dir, Run.Sample, "-ps", "packets.txt");

            string[] content = File.ReadAllLines(Path.Combine(dir, "content.txt"));
            Assert.Contains("Total Packets: 6", content);
            // The lines are joined with "\n" and (?m) makes ^ and $ match at each line, so this
            // row must fill a whole line of the file.
            Assert.Matches(@"(?m)^│ 192\.168\.1\.10 +│ 8\.8\.8\.8 +│ 53000 +│ 53 +│ 1 +│$", string.Join("\n", content));
            string packets = File.ReadAllText(Path.Combine(dir, "packets.txt"));
            Assert.Matches(@"│ 3 +│ 93\.184\.216\.34 +│ 192\.168\.1\.10 +│ HTTP +│ HTTP/1\.1 200 OK +│", packets);
            Assert.DoesNotContain("$", packets);
        }

        [Fact]
        public void ShowAdvancedPacketInfo_BrowsesChosenPackets()
        {
            // The input shows packet 3, then asks for 9, which does not exist, then q ends
            // browsing. The trailing 1 is never acted on, which is why "Packet 1" must be absent
            // at the end.
            string output = Run.ProgramWithInput("PacMap.exe", Run.TempDir(), "3\n9\nq\n1\n", Run.Sample, "-a");
            Assert.Contains("Packet 3", output);
            Assert.Contains("Ethernet II, Src: 4c:01:02:03:04:05, Dst: 00:11:22:33:44:55", output);
            Assert.Contains("Internet Protocol Version 4, Src: 93.184.216.34, Dst: 192.168.1.10", output);
            Assert.Contains("    Header checksum: 0x42c8 [correct]", output);
            Assert.Contains("        .1.. .... = Don't fragment: Set", output);
            Assert.Contains("    Set-Cookie: id=42", output);
            // TCP spans bytes 51-70, which is 20 bytes, and HTTP follows at 71-190, which is 120
            // bytes.
            Assert.Matches(@"TCP +bytes 51-70", output);
            Assert.Matches(@"HTTP +bytes 71-190", output);
            // A hex-dump line at offset 0x00B0 (176) must show exactly these bytes.
            Assert.Contains("00B0  69 64 3d 34 32 0d 0a 0d 0a 68 65 6c 6c 6f", output);
            Assert.Contains("No packet 9.", output);
            Assert.DoesNotContain("Packet 1\n", output);
        }

        [Fact]
        public void FaultsGiveMessages()
        {
            string dir = Run.TempDir();
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "no trace in here, just some words");
            Assert.Contains("is not a packet trace", Run.Program("PacMap.exe", dir, "notes.txt"));
            Assert.Contains("does not exist", Run.Program("PacMap.exe", dir, "missing.pcap", "-s"));
            // Both an unknown flag (-q) and -p given without a file name are reported as unknown
            // arguments.
            Assert.Contains("Unknown arguments", Run.Program("PacMap.exe", dir, "notes.txt", "-q"));
            Assert.Contains("Unknown arguments", Run.Program("PacMap.exe", dir, "-p"));
        }
    }
}
