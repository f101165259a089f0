/*
 * Loads a binary trace file into per-packet objects, groups them into communications, and prints,
 * filters, anonymizes and saves them. LoadFile must succeed first: it validates the 24-byte file
 * header, scans 16-byte record headers to find each record's offset, slices the file into one
 * MemoryStream per record, builds Packet objects, and then CheckForUniqueCommunications groups the
 * packets and binds a Template to each one. The print paths, Anonmap and Save throw unless
 * IsCorrect holds. Anonmap, Save and LoadFile refuse to start unless innerState is Ready, and set
 * it to their own status while they run. Progress is reported as a percentage through
 * ProgressChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PacMap.Packet.Exceptions;
using System.IO;
using System.Linq;
using PacMap.Additionals.Exporting;
using PacMap.Anonymize.Templates;
using PacMap.General;
using PacMap.Tracer;
using System.Drawing;

namespace PacMap.Packet
{
    public class PacketPackager : IPacketPackager
    {
        #region Attributes

        /// <summary>
        /// Packet list built by LoadFile in file order; it stays null until a load succeeds, so
        /// Count throws before that.
        /// </summary>
        private IList<Packet> packets;
 
        private long totalLength;
        /// <summary>
        /// The first 24 bytes of the loaded file, kept once CheckFileHeader accepts them and
        /// written back unchanged by Save.
        /// </summary>
        private byte[] header;

        /// <summary>
        /// Set to false at the start of LoadFile and never reset, so each instance loads at most
        /// one file, even when that load is rejected.
        /// </summary>
        private bool isEmpty = true;
        private bool isCorrect = true;

        private string originalName = "";

        private AppStatus innerState;

        /// <summary>
        /// Key is ((local IP, remote IP), (local port, remote port)); each value is an
        /// IList&lt;Packet&gt; stored as object and cast back wherever it is read.
        /// </summary>
        private IDictionary<KeyValuePair<KeyValuePair<string, string>, KeyValuePair<int, int>>, object> uniqueCommunications;

        /// <summary>
        /// Maps every loaded packet to the template of its communication; Anonmap indexes it once
        /// per packet.
        /// </summary>
        private IDictionary<Packet, Template> templateCollection;

        #endregion

        #region Properties

        public IEnumerable<Packet> Items
        {
            get { return packets; }
        }

        public int Count
        {
            get { return packets.Count; }
        }

        /// <summary>
        /// True only after a load has finished: a fresh instance is empty, and LoadFile clears
        /// isCorrect until it completes.
        /// </summary>
        public bool IsCorrect
        {
            get { return isCorrect && !isEmpty; }
        }

        public string OriginalName
        {
            get { return originalName; }
        }

        public long Size
        {
            get { return totalLength; }
        }

        public AppStatus InnerState
        {
            get { return innerState; }
        }

        #endregion

        #region Binding Properties

        public event ProgressChangedEventHandler ProgressChanged;

        #endregion

        #region Constructor

        public PacketPackager() { }

        #endregion

        #region File Content Printing

        /// <summary>
        /// Writes the summary (file name, size, packet count, unique communication count) and, when
        /// showOnlySimple is true, a table of communications with their packet counts. With
        /// isPrinting false, output goes to the console with color codes and side markers; with
        /// isPrinting true, CleanColors strips the codes and lines go to writer, formatted for
        /// AppSettings.FileFormat.
        /// </summary>
        private void ExportTraceFileContent(TextWriter writer,bool showOnlySimple,bool isPrinting)
        {
            if (!IsCorrect)
            {
                throw new PacketPackagerNotCorrectException("Packet Packager is not in correct state!");
            }

            int right = Program.ConsoleMaxX - 3;

            // Console only: draws a marker at column right, then carriage-returns and draws a
            // matching marker at the start of the line, so the text that follows sits between
            // them.
            Action printDecorationLineSymbol = () =>
                                                   {
                                                       if (!isPrinting)
                                                       {
                                                           Console.CursorLeft = right;
                                                           ConsoleGraphics.ColoredWrite("$08==\r== ");
                                                       }
                                                   };

            GeneralExt.MakeConsoleLine(isPrinting, true, writer);

            // Label/value separator: tab for ODT, semicolon for CSV, otherwise a space; e.g. CSV
            // turns the size line into "Size:;$07..." before its colors are stripped.
            string separator = " ";

            if (AppSettings.FileFormat == Additionals.Exporting.FileFormat.ODT)
            {
                separator = "\t";
            }

            if (AppSettings.FileFormat == Additionals.Exporting.FileFormat.CSV)
            {
                separator = ";";
            }

            IList<string> messages = new List<string>();

            // "$07" is a ConsoleGraphics color code; file output removes it through CleanColors.
            messages.Add(String.Format("File:{1}$07{0}", originalName, separator));
            messages.Add(String.Format("Size:{1}$07{0}", GeneralExt.ByteSize(totalLength), separator));
            messages.Add(String.Format("Total Packets:{1}$07{0}", packets.Count, separator));

            if (!isPrinting)
            {
                for (int i = 1;i <= 3;i++)
                {
                    printDecorationLineSymbol();
                    ConsoleGraphics.ColoredWriteLine(messages[i-1]);
                }
            }
            else
            {
                for (int i = 1; i <= 3; i++)
                {
                   writer.WriteLine(ConsoleGraphics.CleanColors(messages[i-1]));
                }
            }
            if (showOnlySimple && !isPrinting) GeneralExt.MakeConsoleLine();
            string message = String.Format("Unique Communications:{1}$07{0}", uniqueCommunications.Count, separator);
            if (!isPrinting)
            {
                printDecorationLineSymbol();
                ConsoleGraphics.ColoredWriteLine(message);
            }
            else
            {
                writer.WriteLine(ConsoleGraphics.CleanColors(message));
                writer.WriteLine("---");
            }
            if (showOnlySimple)
            {
                printDecorationLineSymbol();
                if (!isPrinting)
                {
                    writer.WriteLine();
                }
                IList<String> IPLocals = new List<string>();
                IList<String> IPRemotes = new List<string>();
                IList<String> PortLocals = new List<string>();
                IList<String> PortRemotes = new List<string>();
                IList<String> CountPackets = new List<string>();
                int num = 0;
                // Flattens each communication into parallel column lists; item.Value is cast back
                // to IList<Packet> to count its packets.
                foreach (var item in uniqueCommunications)
                {
                    num++;
                    var localIP = item.Key.Key.Key;
                    var remoteIP = item.Key.Key.Value;
                    var localPort = item.Key.Value.Key;
                    var remotePort = item.Key.Value.Value;
                    var count = ((IList<Packet>)item.Value).Count.ToString();

                    IPLocals.Add(localIP);
                    IPRemotes.Add(remoteIP);
                    PortLocals.Add(localPort.ToString());
                    PortRemotes.Add(remotePort.ToString());
                    CountPackets.Add(count);
                }
                Table table;
                table = new ArrowTable();
                table.AddColumn("Local address", IPLocals);
                table.AddColumn("Remote address", IPRemotes);
                table.AddColumn("Local port", PortLocals);
                table.AddColumn("Remote port", PortRemotes);
                table.AddColumn("Packets", CountPackets);
                table.MaxWidth = Program.ConsoleMaxX - 1;
                table.ChangeColumnWidth(3, 0.13);
                table.ChangeColumnWidth(4, 0.14);
                table.ChangeColumnWidth(5, 0.12);
                if (!isPrinting)
                {
                    table.Print();
                }
                else
                {
                    table.Print(AppSettings.FileFormat,writer);
                }
            }
        }

        /// <summary>
        /// Prints the summary without the communication table (showOnlySimple is false), then one
        /// row per packet, numbered from 1.
        /// </summary>
        private void ExportSimplePacketInfo(TextWriter writer,bool isPrinting)
        {
            if (!IsCorrect)
            {
                throw new PacketPackagerNotCorrectException("Packet Packager is not in correct state!");
            }

            ExportTraceFileContent(writer,false,isPrinting);
            
            IList<String> Nos = new List<string>();
            IList<String> Sources = new List<string>();
            IList<String> Destinations = new List<string>();
            IList<String> Protocols = new List<string>();
            IList<String> Infos = new List<string>();
            int num = 0;
            foreach(var x in packets)
            {
                num++;
                var Source = x.IPSource;
                var Destination = x.IPDestination;
                var Protocol = x.Protocol;
                var Info = x.Info;
                // A packet without Info falls back to the first non-empty line of PortInfo,
                // prefixed with color code "$08". If PortInfo yields no such line, the indexer
                // throws and the catch leaves Info empty.
                if (Info == "")
                {
                    try
                    {
                        Info = x.PortInfo.Split(new char[] { '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries).ToList()[0];
                        Info = "$08" + Info;
                    }
                    catch
                    {
                    }
                }
                Nos.Add(num.ToString());
                Sources.Add(Source);
                Destinations.Add(Destination);
                Protocols.Add(Protocol);
                Infos.Add(Info);
            }
            Table table;
            table = new Table();
            table.AddColumn("No", Nos);
            table.AddColumn("Source", Sources);
            table.AddColumn("Destination", Destinations);
            table.AddColumn("Protocol", Protocols);
            table.AddColumn("Information", Infos);
            table.MaxWidth = Program.ConsoleMaxX - 1;
            table.ChangeColumnWidth(1, 0.1);
            table.ChangeColumnWidth(2, 0.22);
            table.ChangeColumnWidth(3, 0.22);
            table.ChangeColumnWidth(4, 0.1);
            if (!isPrinting)
            {
                table.Print();
            }
            else
            {
                table.Print(AppSettings.FileFormat,writer);
            }
        }

        /// <summary>
        /// Writes the summary and communication table to the given file, overwriting it. Any
        /// exception, including the one thrown for an unloaded packager, yields false instead of
        /// propagating.
        /// </summary>
        public bool PrintTraceFileContent(FileInfo input)
        {
            bool ok = true;
            try
            {
                using (TextWriter writer = new StreamWriter(input.FullName))
                {
                    ExportTraceFileContent(writer,true,true);
                }
            }
            catch
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Same wrapper as PrintTraceFileContent, but for the per-packet table.
        /// </summary>
        public bool PrintSimplePacketInfo(FileInfo input)
        {
            bool ok = true;
            try
            {
                using (TextWriter writer = new StreamWriter(input.FullName))
                {
                    ExportSimplePacketInfo(writer,true);
                }
            }
            catch
            {
                ok = false;
            }
            return ok;
        }
        
        public void ShowTraceFileContent()
        {
            ExportTraceFileContent(Console.Out,true,false);
        }
        
        public void ShowSimplePacketInfo()
        {
            ExportSimplePacketInfo(Console.Out,false);
        }
        
        /// <summary>
        /// Hands this packager to PacketBrowser for interactive browsing.
        /// </summary>
        public void ShowAdvancedPacketInfo()
        {
            PacketBrowser browser = new PacketBrowser(this);
            browser.Start();
        }

        #endregion

        #region Filtering

        /// <summary>
        /// Selects packets by 1-based inclusive positions span.X through span.Y; e.g. span (2,4) on
        /// 10 packets returns the packets at list indexes 1, 2 and 3. Returns false with newList
        /// null when X is below 1 or Y exceeds Count. When X is greater than Y, the result is true
        /// with an empty list.
        /// </summary>
        public bool Filter(System.Drawing.Point span, out IList<Packet> newList)
        {
            bool ok = false;
            int left = span.X;
            int right = span.Y;
            newList = null;
            if (left >= 1 && right <= packets.Count)
            {
                ok = true;
                newList = new List<Packet>();
                for (int part = 1; part <= packets.Count; part++)
                {
                    var x = packets[part-1];
                    if (left <= part && part <= right)
                    {
                        newList.Add(x);
                    }
                }
            }
            return ok;
        }
        #endregion

        #region Operation Monents

        /// <summary>
        /// Anonymizes each packet in place with the template bound to it by
        /// CheckForUniqueCommunications, reporting progress from 0 to 100. Throws when nothing is
        /// loaded or another operation holds innerState.
        /// </summary>
        public bool Anonmap()
        {
            if (!IsCorrect)
            {
                throw new PacketPackagerNotCorrectException("Packet Packager is not in correct state!");
            }

            bool ok = false;

            if (innerState != AppStatus.Ready)
            {
                throw new PacketPackagerCrossThreadsException("Packaget Packeger is already running operation!");
            }
            innerState = AppStatus.AnonMappings;
            int num = 0;
            foreach (var x in packets)
            {
                num++;
                // templateCollection has an entry for every packet, because each packet lands in
                // exactly one communication group.
                x.Anonymize(templateCollection[x]);
                OnProgressChanged(num,packets.Count,0,100);
            }
            innerState = AppStatus.Ready;
            ok = true;
            return ok;
        }
        
        /// <summary>
        /// Writes the stored 24-byte header followed by each packet's serialized bytes, in list
        /// order; FileMode.Create truncates an existing file.
        /// </summary>
        public bool Save(string filename)
        {
            if (!IsCorrect)
            {
                throw new PacketPackagerNotCorrectException("Packet Packager is not in correct state!");
            }
            bool ok = false;

            if (innerState != AppStatus.Ready)
            {
                throw new PacketPackagerCrossThreadsException("Packaget Packeger is already running operation!");
            }
            innerState = AppStatus.SavingFile;
            
            using (FileStream to = new FileStream(filename, FileMode.Create))
            {
                to.Position = 0;
                to.Write(header, 0, header.Length);
                int num = 0;
                foreach (var item in packets)
                {
                    num++;
                    var bytes = item.Save();
                    to.Write(bytes, 0, bytes.Length);
                    OnProgressChanged(num,packets.Count,0,100);
                }
            }
            innerState = AppStatus.Ready;
            ok = true;
            return ok;
        }

        #endregion

        #region File Content Initialization

        /// <summary>
        /// A missing file marks the packager incorrect without marking it non-empty, so a later
        /// call with an existing file is still allowed.
        /// </summary>
        public bool LoadFile(string filename)
        {
            FileInfo file = new FileInfo(filename);
            if (file.Exists)
            {
                return LoadFile(file);
            }
            isCorrect = false;
            return false;
        }

        /// <summary>
        /// Throws if a file was loaded before or another operation is running. Returns false when
        /// the header check fails or no record is found; in both cases isEmpty stays false, so this
        /// instance cannot load again.
        /// </summary>
        public bool LoadFile(FileInfo filename)
        {
            bool ok = false;
            if (!isEmpty)
            {
                throw new PacketPackagerNotEmptyException("Packet Packager is not empty for additional loading file!");
            }
            if (innerState != AppStatus.Ready)
            {
                throw new PacketPackagerCrossThreadsException("Packaget Packeger is already running operation!");
            }
            innerState = AppStatus.ReadingFile;
            isEmpty = false;
            isCorrect = false;
            originalName = filename.Name;
            FileStream from = File.OpenRead(filename.FullName);
            from.Position = 0;
            totalLength = from.Length;
            byte[] fullHeader = new byte[24];
            // Reads the 24-byte file header; CheckFileHeader tests only bytes 0–7 and 20–23.
            from.Read(fullHeader, 0, 24);
            if(!CheckFileHeader(fullHeader))
            {
                from.Dispose();
                isCorrect = false;
                innerState = AppStatus.Ready;
                return ok;
            }
            header = fullHeader;
            long length = filename.Length;
            IList<long> numPackets = new List<long>();

            bool stateReading = true;
            #region Magic Spell
            // Walks the file record by record: bytes 8 (low) and 9 (high) of each 16-byte record
            // header give the number of data bytes to skip. E.g. bytes 0x3C and 0x00 give 60, so
            // the next record starts 76 bytes later. The loop ends on the first read shorter than
            // 16 bytes, and numPackets stores each record's start offset; progress covers 0 to 20
            // percent.
            while (stateReading)
            {
                    byte[] packetHeader = new byte[16];
                    int count = 0;
                    count = from.Read(packetHeader, 0, 16);
                    if (count == 16)
                    {
                        numPackets.Add(from.Position - 16);
                        int num3 = ((int)packetHeader[9]) << 8 | ((int)packetHeader[8]);
                        from.Position += num3;
                    }
                    else
                    {
                        stateReading = false;
                    }
                OnProgressChanged((int)from.Position, from.Length, 0, 20);
            }
            #endregion
            if (numPackets.Count == 0)
            {
                from.Dispose();
                isCorrect = false;
                innerState = AppStatus.Ready;
                return ok;
            }
            IList<Stream> packets = new List<Stream>();
            int a;
            // Slices every record except the last from its start to the next record's start, so
            // each stream holds the 16-byte record header plus its data; e.g. starts 24 and 100
            // give a 76-byte record. Progress covers 20 to 50 percent.
            for (a = 0; a <= numPackets.Count - 2; a++)
            {
                int size = (int)(numPackets[a + 1] - numPackets[a]);
                byte[] buffer = new byte[size];
                from.Position = numPackets[a];
                from.Read(buffer, 0, size);
                Stream stream = new MemoryStream(buffer);
                packets.Add(stream);
                OnProgressChanged(a+1, numPackets.Count, 20, 50);
            }
            // The last record runs to the end of the file, measured with the FileInfo length.
            int sizeE = (int)(length - numPackets.Last());
            byte[] bufferE = new byte[sizeE];
            from.Position = numPackets.Last();
            from.Read(bufferE, 0, sizeE);
            Stream streamE = new MemoryStream(bufferE);
            packets.Add(streamE);
            // The local list named packets shadows the field; this.packets is the field that
            // receives the parsed Packet objects, with progress from 50 to 100.
            this.packets = new List<Packet>();
            int c = 0;
            foreach (var item in packets)
            {
                c++;
                Packet checkup = new Packet(item);
                this.packets.Add(checkup);
                OnProgressChanged(c,packets.Count,50,100);
            }
            from.Dispose();
            innerState = AppStatus.Ready;
            isCorrect = true;
            ok = true;
            // Grouping and template binding happen here, so uniqueCommunications and
            // templateCollection exist after every successful load, before any print or Anonmap
            // call.
            CheckForUniqueCommunications();
            return ok;
        }

        #endregion

        #region Raising Handlers

        private void OnProgressChanged(int percentage)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this,new ProgressChangedEventArgs(percentage,innerState));
            }
        }

        /// <summary>
        /// Maps progress of actualVariable out of allVariables onto the band
        /// leftPercentageEdge..rightPercentageEdge; e.g. 3 of 6 in band 20..50 gives 20 +
        /// (int)(0.5*30) = 35. The cast truncates, so the band's right edge is reached only at the
        /// last item.
        /// </summary>
        private void OnProgressChanged(int actualVariable,long allVariables,int leftPercentageEdge,int rightPercentageEdge)
        {
            double ratio =(double)actualVariable / (double)allVariables;
            int realPercentage = leftPercentageEdge + (int)(ratio*(rightPercentageEdge-leftPercentageEdge));
            OnProgressChanged(realPercentage);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Accepts the header only if bytes 0–7 and 20–23 equal the fixed values; bytes 8–19 are
        /// not checked. The caller must pass at least 24 bytes.
        /// </summary>
        private static bool CheckFileHeader(byte[] input)
        {
            bool ok = (input[0] == 0xD4 && input[1] == 0xC3 && input[2] == 0xB2 && input[3] == 0xA1 && input[4] == 0x02 && input[5] == 0x00 && input[6] == 0x04 && input[7] == 0x00 && input[20] == 0x01 && input[21] == 0x00 && input[22] == 0x00 && input[23] == 0x00);
            return ok;
        }

        /// <summary>
        /// Groups packets into communications keyed by (local IP, remote IP, local port, remote
        /// port), picks one template per communication, then copies it to each of that
        /// communication's packets in templateCollection.
        /// </summary>
        private void CheckForUniqueCommunications()
        {
            uniqueCommunications = new Dictionary<KeyValuePair<KeyValuePair<string, string>, KeyValuePair<int, int>>, object>();

            foreach (Packet packet in packets)
            {
                KeyValuePair<string, string> ips = new KeyValuePair<string, string>(packet.IPLocal, packet.IPRemote);
                KeyValuePair<int, int> ports = new KeyValuePair<int, int>(packet.LocalPort, packet.RemotePort);
                KeyValuePair<KeyValuePair<string, string>, KeyValuePair<int, int>> combo = new KeyValuePair<KeyValuePair<string, string>, KeyValuePair<int, int>>(ips,ports);
                // The lookup scans all keys and compares the four fields. On a match, the first
                // matching entry's packet list grows; otherwise a new one-packet list is stored
                // under combo.
                if (uniqueCommunications.Keys.Any(item => (item.Key.Key == packet.IPLocal) && (item.Key.Value == packet.IPRemote) && (item.Value.Key == packet.LocalPort) && (item.Value.Value == packet.RemotePort)))
                {
                    var entry = uniqueCommunications.Where(item => (item.Key.Key.Key == packet.IPLocal) && (item.Key.Key.Value == packet.IPRemote) && (item.Key.Value.Key == packet.LocalPort) && (item.Key.Value.Value == packet.RemotePort)).First();
                    IList<Packet> communicationPackets = ((IList<Packet>)entry.Value);
                    communicationPackets.Add(packet);
                }
                else
                {
                    IList<Packet> communicationPackets = new List<Packet>();
                    communicationPackets.Add(packet);
                    uniqueCommunications[combo] = communicationPackets;
                }
            }

            // Anon settings

            IDictionary<KeyValuePair<KeyValuePair<string, string>, KeyValuePair<int, int>>, Template> communicationTemplates = new Dictionary<KeyValuePair<KeyValuePair<string, string>, KeyValuePair<int, int>>, Template>();

            foreach(var item in uniqueCommunications)
            {
                Template template = null;
                // Uses the first settings template whose four fields equal the communication's;
                // otherwise falls back to AppSettings.Templates.Default.
                if (AppSettings.Templates.Items.Any(x => x.LocalIP == item.Key.Key.Key && x.RemoteIP == item.Key.Key.Value && x.LocalPort == item.Key.Value.Key && x.RemotePort == item.Key.Value.Value))
                {
                    template = AppSettings.Templates.Items.Where(x => x.LocalIP == item.Key.Key.Key && x.RemoteIP == item.Key.Key.Value && x.LocalPort == item.Key.Value.Key && x.RemotePort == item.Key.Value.Value).First();
                }
                else
                {
                    template = AppSettings.Templates.Default;
                }
                communicationTemplates[item.Key] = template;
            }

            templateCollection = new Dictionary<Packet, Template>();

            foreach (var item in uniqueCommunications)
            {
                // Every value was stored as a List<Packet> above, so the as-cast succeeds for each
                // communication.
                var communicationPackets = item.Value as IEnumerable<Packet>;
                if (communicationPackets != null)
                {
                    foreach (var packet in communicationPackets)
                    {
                        templateCollection[packet] = communicationTemplates[item.Key];
                    }
                }
            }
        }

        #endregion
    }
}
