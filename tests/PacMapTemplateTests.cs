using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using PacMap.Anonymize;
using PacMap.Anonymize.HTTPRotator;
using PacMap.Anonymize.Templates;
using PacMap.Anonymize.Transactions;
using PacMap.General;
using PacMap.General.Masks;
using Xunit;

namespace Tests
{
    /// <summary>Template files, anonymized traces and kept defaults, each from Packet Mapper's start command.</summary>
    public class PacMapTemplateTests
    {
        /// <summary>Addresses are hashed, but their masks keep every digit: nothing changes.</summary>
        private const string Unchanging =
            @"<option name=""local-ip"" anon=""hash"" mask=""XXX.XXX.XXX.XXX"" />
              <option name=""remote-ip"" anon=""hash"" mask=""XXX.XXX.XXX.XXX"" />";

        /// <summary>
        /// Every template starts with Unchanging, so the local-ip and remote-ip options are always
        /// present, with full masks; extra protocols go after IPv4.
        /// </summary>
        private static string Template(string ipv4Options, string protocols = "")
        {
            return @"<templates><template name=""default""><protocol name=""IPv4"">" + Unchanging + ipv4Options
                + "</protocol>" + protocols + "</template></templates>";
        }

        /// <summary>Anonymizes the trace by the template into the returned file; output is what the run wrote.</summary>
        private static string Anonymize(string template, string configHome, out string output, string trace = null)
        {
            // Each run gets its own folder, so files from one test never meet another's.
            string dir = Run.TempDir();
            File.WriteAllText(Path.Combine(dir, "template.xml"), template);
            // Without a trace argument, the shared sample is anonymized. The returned path may not
            // exist if the run refused to write.
            output = Run.PacMap(configHome, dir, trace ?? Run.Sample, "-m", "template.xml", "anon.pcap");
            return Path.Combine(dir, "anon.pcap");
        }

        private static string Details(string trace, int packet)
        {
            return PacMapRulesTests.Details(PacMapRulesTests.Load(trace), packet);
        }

        [Fact]
        public void CreateConfig_WritesTemplatesThatImportAsTheyAre()
        {
            string dir = Run.TempDir();
            // A fresh config home keeps saved defaults from other runs out of the written file.
            Assert.Contains("written", Run.PacMap(Run.TempDir(), dir, "-c", "templates.xml"));
            string file = Path.Combine(dir, "templates.xml");
            Assert.Contains(@"<option name=""local-ip"" anon=""hash"" mask=""none"" />", File.ReadAllText(file));
            Assert.Contains("is sound", Run.PacMap(Run.TempDir(), dir, "-x", "templates.xml"));

            var templates = new TemplatesCollection();
            templates.Import(XElement.Load(file));
            // Import then Export must give back the file exactly, so the written file is a
            // complete round trip.
            Assert.Equal(XElement.Load(file).ToString(), templates.Export().ToString());
        }

        [Fact]
        public void ParsingXML_ListsEachFaultOrWhyTheFileCannotBeRead()
        {
            string dir = Run.TempDir();
            // Two faults on purpose: a bad anon value on tos, and a too-short mask on source-ip.
            // Both must be listed, not just the first.
            File.WriteAllText(Path.Combine(dir, "bad.xml"), Template(
                @"<option name=""tos"" anon=""scramble"" /><option name=""source-ip"" anon=""hash"" mask=""XX.X"" />"));
            File.WriteAllText(Path.Combine(dir, "prose.xml"), "not a template at all");

            string output = Run.PacMap(Run.TempDir(), dir, "-x", "bad.xml");
            Assert.Contains("IPv4 TOS AnonMapping has bad value", output);
            Assert.Contains("IPv4 Source IP - Mask string has to be 12 character long", output);
            Assert.Contains("has 2 faults", output);
            Assert.Contains("prose.xml cannot be read", Run.PacMap(Run.TempDir(), dir, "-x", "prose.xml"));
            // A faulty template stops -m before anything is written, so out.pcap must not appear.
            Assert.Contains("bad.xml has 2 faults", Run.PacMap(Run.TempDir(), dir, Run.Sample, "-m", "bad.xml", "out.pcap"));
            Assert.False(File.Exists(Path.Combine(dir, "out.pcap")));
        }

        [Fact]
        public void AnonMappings_WithATemplateThatChangesNothingKeepsTheTrace()
        {
            string output;
            // With only Unchanging in the template, the output must match the sample byte for
            // byte, checksums included.
            string anonymized = Anonymize(Template(""), Run.TempDir(), out output);
            Assert.Contains("Making Anonmapping", output);
            Assert.Contains("Saving file", output);
            Assert.Equal(File.ReadAllBytes(Run.Sample), File.ReadAllBytes(anonymized));
        }

        [Fact]
        public void AnonMappings_ChangesTheChosenFields()
        {
            string output;
            string anonymized = Anonymize(@"<templates><template name=""default"">
                <protocol name=""IPv4"">
                  <option name=""local-ip"" anon=""static"" replace=""10.0.0.1"" />
                  <option name=""remote-ip"" anon=""hash"" mask=""XXX.XXX.---.---"" />
                  <option name=""ttl"" value-action=""-10"" />
                  <option name=""tos"" anon=""static"" replace=""16"" />
                </protocol>
                <protocol name=""TCP""><option name=""sequence-number"" anon=""hash"" /></protocol>
                <protocol name=""HTTP"">
                  <command name=""requests""><GET>
                    <option name=""target"" string-action=""'/hidden'"" />
                    <option name=""cookie"" string-action=""REPLACE(*)"" />
                    <rotator><item name=""rotator-item"" rotate=""User-Agent:test#hidden"" /></rotator>
                  </GET></command>
                  <command name=""response""><option name=""data"" anon=""static"" replace=""0x2A"" /></command>
                </protocol></template></templates>", Run.TempDir(), out output);

            var packets = PacMapRulesTests.Load(anonymized).Items.ToList();
            // Anonymizing keeps the packet count and order, so indexes here and packet numbers in
            // Details line up: packets[1] is packet 2.
            Assert.Equal(6, packets.Count);
            Assert.Equal("10.0.0.1", packets[1].IPSource);
            // The mask keeps the first two octets of the hashed address and replaces the rest, so
            // only the 93.184. prefix survives.
            Assert.StartsWith("93.184.", packets[1].IPDestination);
            Assert.NotEqual("93.184.216.34", packets[1].IPDestination);
            string request = Details(anonymized, 2);
            Assert.Contains("Time to live: 54", request);
            // A TOS of 16 is 0b00010000: DSCP is the top six bits (16 >> 2 = 4) and ECN the low
            // two (0).
            Assert.Contains("(DSCP 0x04, ECN 0x00)", request);
            Assert.Contains("Sequence number: 1616917014", request);
            // Changing the header must still leave a correct checksum with default settings.
            Assert.Contains("[correct]", request);
            Assert.Contains("GET /hidden HTTP/1.1", request);
            // REPLACE(*) stars "id" and "42" but keeps the "=".
            Assert.Contains("Cookie: **=**", request);
            Assert.Contains("User-Agent: hidden", request);
            // 0x2A is '*'. The 5-byte body "hello" becomes five stars after the blank line, so the
            // body keeps its length.
            Assert.EndsWith("\r\n\r\n*****", packets[2].Save().ConvertToString());
            // The IPv6 packet is untouched by IPv4 options.
            Assert.Equal("2001:db8::1", packets[5].IPSource);
        }

        [Theory]
        [InlineData(@"anon=""static"" replace=""7""", new[] { 7, 7 })]
        [InlineData(@"anon=""hash""", new[] { 0x60A6, 0x60EC })]
        public void EachAnonymizationTypeOnTheIdentification(string setting, int[] identifications)
        {
            string output;
            string anonymized = Anonymize(Template(@"<option name=""identification"" " + setting + " />"), Run.TempDir(), out output);
            // The added newline makes the number end the line, so "7" cannot match a longer value
            // like "70", even on the last line.
            Assert.Contains("Identification: " + identifications[0] + "\n", Details(anonymized, 1) + "\n");
            Assert.Contains("Identification: " + identifications[1] + "\n", Details(anonymized, 2) + "\n");
        }

        [Fact]
        public void DynamicAnonymizationDrawsNewValues()
        {
            string output;
            string anonymized = Anonymize(Template(@"<option name=""identification"" anon=""dynamic"" />"), Run.TempDir(), out output);
            // Single throws if a packet has no Identification line, or more than one.
            var identifications = Enumerable.Range(1, 5).Select(packet => Details(anonymized, packet).Split('\n').Single(line => line.StartsWith("Identification: "))).ToList();
            // Packets 1 to 5 carry identifications 1 to 5 in the sample. Dynamic values must not
            // all equal them.
            Assert.NotEqual(new[] { "1", "2", "3", "4", "5" }.Select(id => "Identification: " + id), identifications);
        }

        [Fact]
        public void ChangeDefaults_KeepsThemForLaterRuns()
        {
            string configHome = Run.TempDir();
            string dir = Run.TempDir();
            // One unknown key rejects the whole command, so the valid HashingKind is not saved
            // either and no folder is made.
            Assert.Contains("Unknown default FileFormat=PDF", Run.PacMap(configHome, dir, "-d", "HashingKind=SHA1", "FileFormat=PDF"));
            Assert.False(Directory.Exists(Path.Combine(configHome, "Pacmap")));

            // The reply echoes the saved defaults in a fixed order, whatever order they were given
            // in.
            Assert.Contains("FileFormat=CSV HashingKind=SHA1", Run.PacMap(configHome, dir, "-d", "FileFormat=CSV", "HashingKind=SHA1"));
            Run.PacMap(configHome, dir, Run.Sample, "-ps", "rows.csv");
            // CSV rows use ';' between columns.
            Assert.Contains("4;192.168.1.10;8.8.8.8;UDP;53000 > domain", File.ReadAllLines(Path.Combine(dir, "rows.csv")));

            string output;
            string anonymized = Anonymize(Template(@"<option name=""identification"" anon=""hash"" />"), configHome, out output);
            byte[] digest = new SHA1Managed().ComputeHash(new byte[] { 0, 1 });
            // Identification 1 is bytes 0,1. The hashed value puts the digest's last byte high and
            // the one before it low.
            Assert.Contains("Identification: " + (digest[19] << 8 | digest[18]) + "\n", Details(anonymized, 1) + "\n");
        }

        [Theory]
        [InlineData(true, "", "SetBadChecksumsToBad=true", "0x0000 [bad]")]
        [InlineData(true, "", "SetBadChecksumsToBad=false", "0x43bd [bad]")]
        [InlineData(true, "", "RecalculateChecksums=true", "0x4342 [correct]")]
        [InlineData(false, @"<option name=""identification"" anon=""static"" replace=""7"" />", "RecalculateChecksums=false", "0x4342 [bad]")]
        [InlineData(false, @"<option name=""identification"" anon=""static"" replace=""7"" />", "RecalculateChecksums=true", "0x433c [correct]")]
        public void ChecksumsFollowTheSettings(bool badChecksum, string ipv4Options, string setting, string checksum)
        {
            string configHome = Run.TempDir();
            // The setting comes after RecalculateChecksums=false, so it wins where both name the
            // same key.
            Run.PacMap(configHome, Run.TempDir(), "-d", "RecalculateChecksums=false", setting);
            string output;
            string anonymized = Anonymize(Template(ipv4Options), configHome, out output,
                badChecksum ? PacMapRulesTests.SampleWithBadChecksum() : Run.Sample);
            // Identification going from 1 to 7 adds 6 to the header sum, so the checksum drops by
            // 6: 0x4342 - 6 = 0x433c.
            Assert.Contains("Header checksum: " + checksum, Details(anonymized, 1));
        }

        [Fact]
        public void HashTypesMapEachByte()
        {
            // Each byte is worked on its own, modulo 256: (10+5)*3 = 45, and (100+5)*3 = 315,
            // which wraps to 59.
            Assert.Equal(new byte[] { 45, 59 }, new HashFunction(HashType.User, "+5*3").HashThis(new byte[] { 10, 100 }));
            Assert.Equal(new byte[] { 96, 166 }, new HashFunction(HashType.User, "+-3").HashThis(new byte[] { 0, 1 }));

            byte[] input = Enumerable.Range(0, 25).Select(i => (byte)i).ToArray();
            byte[] digest = new SHA1Managed().ComputeHash(input);
            // The output is as long as the input. For 25 bytes, the 20-byte digest is followed by
            // the first 5 bytes of the reversed digest.
            Assert.Equal(digest.Concat(digest.Reverse().Take(5)), new HashFunction(HashType.SHA1, "").HashThis(input));

            // Division by zero must not throw. The byte still gets a value.
            Assert.Equal(new byte[] { 166 }, new HashFunction(HashType.User, "+5/0").HashThis(new byte[] { 1 }));

            byte[] md5 = new HashFunction(HashType.MD5, "").HashThis(new byte[40]);
            Assert.Equal(MD5.Create().ComputeHash(new byte[40]), md5.Take(16));
            // For 40 bytes, the 16-byte digest comes twice, then 8 bytes of it reversed.
            Assert.Equal(md5.Take(16), md5.Skip(16).Take(16));
            Assert.Equal(md5.Take(16).Reverse().Take(8), md5.Skip(32));

            object hashed;
            new Anonymizator(HashType.SHA1, "").AnonMap("2001:db8::1", out hashed, AnonymizationType.Hash, null, AnonimizatorInput.IPv6);
            // A hashed IPv6 address must still parse as an address.
            Assert.NotEqual("2001:db8::1", System.Net.IPAddress.Parse((string)hashed).ToString());
        }

        [Fact]
        public void MasksKeepTheMarkedDigits()
        {
            MaskIPv4Address address = MaskIPv4Address.Parse("XXX.XXX.---.--X");
            Assert.True(address.IsCorrect);
            // X keeps the first address's digit; '-' takes the second's. The last octet, "010"
            // against "044", gives 0, 4, 0, which is 40.
            Assert.Equal(new byte[] { 192, 168, 30, 40 }, address.Proceed(new byte[] { 192, 168, 1, 10 }, new byte[] { 10, 20, 30, 44 }));
            // The "none" mask takes all of the second address.
            Assert.Equal(new byte[] { 10, 20, 30, 44 }, MaskIPv4Address.Parse("none").Proceed(new byte[] { 192, 168, 1, 10 }, new byte[] { 10, 20, 30, 44 }));
            Assert.False(MaskIPv4Address.Parse("XXX.XXX").IsCorrect);

            MaskPorts ports = MaskPorts.Parse("XX---");
            // The mask works on five-digit ports: 0x3039 = 12345 and 0x03E7 = 00999. Keeping "12"
            // and taking "999" gives 12999.
            Assert.Equal(12999, ports.Proceed(new byte[] { 0x30, 0x39 }, new byte[] { 0x03, 0xE7 }).ConvertToPortNumber());
            Assert.False(MaskPorts.Parse("XX").IsCorrect);
            // A hex mask string also counts as correct.
            Assert.True(MaskIPv4Address.Parse("0xffff000b").IsCorrect);

            MaskURI host = MaskURI.Parse("X.-.-");
            Assert.Equal("X.-.-", host.ToString());
            // The mask works per dot-separated label: www is kept, example and com are taken from
            // the second name.
            Assert.Equal("www.other.net", host.Proceed("www.example.com".ConvertStringToBytes(), "ftp.other.net".ConvertStringToBytes()).ConvertToString());
            Assert.False(MaskURI.Parse("..").IsCorrect);
        }

        [Fact]
        public void RequestHeadersAreRewrittenByRotatorsAndStringTransactions()
        {
            Rotator rotator = Rotator.Import(XElement.Parse(
                @"<rotator><item name=""rotator-item"" rotate=""User-Agent:test#hidden"" /><item name=""rotator-item"" rotate=""Accept:'text'#!AST('*/*')"" /></rotator>"));
            Assert.True(rotator.IsCorrect);
            // The unquoted match "test" replaces a value that starts with it. The quoted 'text'
            // does not match "text/html". Other lines and their order are kept.
            Assert.Equal(new[] { "GET / HTTP/1.1", "User-Agent: hidden", "Accept: text/html", "Host: a" },
                rotator.Rotate(new[] { "GET / HTTP/1.1", "User-Agent: test/1.0", "Accept: text/html", "Host: a" }));
            // A quoted match replaces a value that equals it exactly.
            Assert.Equal(new[] { "Accept: */*" }, rotator.Rotate(new[] { "Accept: text" }));
            Assert.False(Rotator.Import(XElement.Parse(@"<rotator><item name=""rotator-item"" rotate=""nothing"" /></rotator>")).IsCorrect);
            // An unclosed quote still counts as correct.
            Assert.True(Rotator.Import(XElement.Parse(@"<rotator><item name=""rotator-item"" rotate=""Accept:'#x"" /></rotator>")).IsCorrect);

            Assert.Equal("**=**", new AnonStringTransaction("REPLACE(*)").Run("id=42"));
            Assert.Equal("**=42", new AnonStringTransaction("REPLACE(1,2,*)").Run("id=42"));
            Assert.Equal("fixed", new AnonStringTransaction("'fixed'").Run("id=42"));
            // A malformed rule leaves the input as it was instead of failing.
            Assert.Equal("id=42", new AnonStringTransaction("REPLACE(*").Run("id=42"));
            Assert.Equal("**=42", new AnonStringTransaction("REPLACE(abc,*)").Run("id=42"));
        }

        [Fact]
        public void DateAndValueRulesReplaceOnlyWhatTheyName()
        {
            var date = new AnonDateTransaction("(2014-01-01;2014-12-31):(2015-06-01)");
            Assert.True(date.IsCorrect);
            Assert.Contains("Jun 2015", date.Run("2014-05-05"));
            // A date outside the named range is returned unchanged.
            Assert.Equal("2016-01-01", date.Run("2016-01-01"));

            Assert.False(new AnonValueTransaction("RANDOM(5,1)").IsCorrect);
            // A rule with a non-numeric part is rejected as well.
            Assert.False(new AnonValueTransaction("RANDOM(1,Y,5)").IsCorrect);
        }

        [Fact]
        public void EachTemplateKeepsItsOwnSettingsThroughExportAndImport()
        {
            var file = XElement.Parse(@"<templates>
                <template name=""default"">
                  <protocol name=""general"" anon=""static"" replace=""0x2A"" />
                  <protocol name=""IPv4""><option name=""tos"" anon=""static"" replace=""0x10"" /><option name=""identification"" anon=""static"" replace=""0x1F"" />
                    <option name=""flags"" anon=""static"" replace=""0x2"" /><option name=""fragment-offset"" anon=""static"" replace=""0x3"" /><option name=""content"" content-anon=""static"" replace=""0x5"" /></protocol>
                  <protocol name=""UDP""><option name=""content"" content-anon=""static"" replace=""0x7"" /></protocol>
                </template>
                <template name=""dns"" local-ip=""192.168.1.10"" remote-ip=""8.8.8.8"" local-port=""53000"" remote-port=""53"">
                  <protocol name=""UDP""><option name=""content"" content-anon=""hash"" /></protocol>
                </template></templates>");
            var templates = new TemplatesCollection();
            templates.Import(file);
            var exported = new TemplatesCollection();
            // Exporting twice shows settings survive being read back from an export, not only from
            // hand-written XML.
            exported.Import(templates.Export());
            string text = exported.Export().ToString();

            Assert.Contains(@"<protocol name=""general"" anon=""static"" replace=""0x2A"" />", text);
            foreach (string option in new[] { @"""tos"" anon=""static"" replace=""0x10""", @"""identification"" anon=""static"" replace=""0x1F""",
                @"""flags"" anon=""static"" replace=""0x2""", @"""fragment-offset"" anon=""static"" replace=""0x3""", @"""content"" content-anon=""static"" replace=""0x5""" })
                Assert.Contains(@"<option name=" + option, text);
            Assert.Equal(AnonContentType.Static, exported.Default.UDP.Content);
            // Each template keeps its own UDP content setting; the dns one does not take the
            // default's.
            Assert.Equal(AnonContentType.Hash, exported.GetAdditionalTemplate("dns").UDP.Content);
        }

        [Fact]
        public void AddressAndPortRulesKeepTheirMasks()
        {
            string output;
            string anonymized = Anonymize(Template(@"<option name=""source-ip"" anon=""static"" replace=""10.9.9.9"" />",
                @"<protocol name=""TCP""><option name=""local-port"" value-action=""1234"" mask=""XX---"" /></protocol>"), Run.TempDir(), out output);
            Assert.Equal("10.9.9.9", PacMapRulesTests.Load(anonymized).Items.First().IPSource);
            // The new port 1234 is read as 01234, and "XX" keeps "50" from 50000. 50 + 234 gives
            // 50234.
            Assert.Contains("Source Port: 50234 (50234)", Details(anonymized, 1));
        }

        [Fact]
        public void ResponseBodiesKeepTheirEmptyLines()
        {
            string output;
            string anonymized = Anonymize(Template("", @"<protocol name=""HTTP""><command name=""requests"" /><command name=""response""><option name=""data"" anon=""static"" replace=""0x2A"" /></command></protocol>"),
                Run.TempDir(), out output, PacMapRulesTests.SampleWith("\r\n\r\nhello", "\r\n\r\n\r\n\r\nh"));
            // Those five bytes, CRLFs included, become stars, so the empty line inside the body is
            // starred instead of being taken as the header end.
            Assert.EndsWith("\r\n\r\n*****", PacMapRulesTests.Load(anonymized).Items.ElementAt(2).Save().ConvertToString());
        }
    }
}
