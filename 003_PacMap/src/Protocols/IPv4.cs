/*
 * Parses an IPv4 header from raw bytes, anonymizes its fields and writes it back out. The
 * constructor decodes each header field and stores the two addresses as local or remote according
 * to the packet's direction. It then checks the header checksum and hands the payload to a child
 * protocol built by ProtocolsInfo. Anonymize maps the addresses and other fields through
 * Anonymizator and the configured masks, sets the checksum as the settings demand, and anonymizes
 * or replaces the child. Save rebuilds the header with CreateHeader and appends the child's saved
 * bytes; when the constructor rejected the header, Anonymize does nothing and Save returns a copy
 * of content.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PacMap.Anonymize;
using PacMap.General;
using PacMap.Packet;
using AnonType = PacMap.Anonymize.AnonymizationType;

namespace PacMap.Protocols
{
    public class IPv4 : Protocol
    {
        /// <summary>
        /// Header length in bytes, not the word count stored on the wire; after a successful parse
        /// it lies between 20 and 60.
        /// </summary>
        int ihl;
        int dscp;
        int ecn;
        int tl; // total length
        int identification;
        /// <summary>
        /// The top three bits of the flags/offset word: 0x04 is reserved, 0x02 is don't fragment
        /// and 0x01 is more fragments.
        /// </summary>
        int flags;
        /// <summary>
        /// The lower 13 bits of that word, kept as read.
        /// </summary>
        int fo; // fragment offset
        int ttl; // time to live
        ProtocolType protocol;
        int hChecksum;
        /// <summary>
        /// Whether the checksum read from the packet matched the one computed at parse time;
        /// Anonymize does not update it.
        /// </summary>
        bool isHChecksum;
        /// <summary>
        /// Raw option bytes, ihl - 20 of them; the field stays null when the header has no options.
        /// </summary>
        byte[] hOptions;
        /// <summary>
        /// localIP and remoteIP hold the addresses by host role; SourceIP and DestinationIP map
        /// onto them through packet.Direction.
        /// </summary>
        string localIP = "";
        string remoteIP = "";
        string lastError = "";

        public Direction Direction { get; private set; }

        /// <summary>
        /// True once the constructor has rejected the header length, which is the only place in the
        /// shown code that sets lastError.
        /// </summary>
        public bool AnyError
        {
            get
            {
                bool r = true;
                if (lastError == "") r = false;
                return r;
            }
        }

        public int IHL { get { return ihl; } }

        public int DSCP { get { return dscp; } }

        public int ECN { get { return ecn; } }

        public int TL { get { return tl; } }

        /// <summary>
        /// Size captured in the frame, unlike TL, which is read from the header.
        /// </summary>
        public int CTL { get { return packet.Frame.CapturedPacketSize; } }

        public int ID { get { return identification; } }

        public int FLAGS { get { return flags; } }

        public int FO { get { return fo; } }

        public int TTL { get { return ttl; } }

        public ProtocolType Protocol { get { return protocol; } }

        /// <summary>
        /// IP address of current host
        /// </summary>
        public string IP
        {
            get { return localIP; }
            set { localIP = value; }
        }

        /// <summary>
        /// IP address of remote host
        /// </summary>
        public string RemoteIP
        {
            get { return remoteIP; }
            set { remoteIP = value; }
        }

        /// <summary>
        /// IP address of packet source
        /// </summary>
        public string SourceIP
        {
            get
            {
                // LocalToRemote packets leave the local host, so their source is localIP; any
                // other direction yields remoteIP.
                if (packet.Direction == Direction.LocalToRemote) return localIP;
                else return remoteIP;
            }
            set
            {
                // Setting also updates the packet-level source, then stores the value in the field
                // chosen by direction.
                packet.IPSource = value;
                if (packet.Direction == Direction.LocalToRemote) localIP = value;
                else remoteIP = value;
            }
        }

        /// <summary>
        /// IP address of packet destination
        /// </summary>
        public string DestinationIP
        {
            get
            {
                // Mirror of SourceIP: only RemoteToLocal packets have localIP as their
                // destination.
                if (packet.Direction == Direction.RemoteToLocal) return localIP;
                else return remoteIP;
            }
            set
            {
                packet.IPDestination = value;
                if (packet.Direction == Direction.RemoteToLocal) localIP = value;
                else remoteIP = value;
            }
        }

        /// <summary>
        /// Loads and parses byte array given by packet_to_parase
        /// </summary>
        /// <param name="input">Input byte[] array</param>
        /// <param name="packet">Packet instance</param>
        public IPv4(byte[] input, Packet.Packet packet)
            : base(input, packet)
        {
            shortName = "IPv4";

            var m = new MemoryStream(input);

            // header length
            int r = m.ReadByte();
            // The low nibble counts 32-bit words, and shifting by 2 multiplies by 4, so a first
            // byte of 0x45 gives 5 * 4 = 20 bytes.
            this.ihl = (r & 0x0f) << 2;

            // Returning here leaves every later field at its default; AnyError then makes
            // Anonymize, Save and CreateHeader skip the header.
            if (input.Length < 20 || this.ihl < 20 || this.ihl > input.Length)
            {
                lastError = "Invalid IPv4 header length";
                return;
            }

            // dscp - differential services code point
            r = m.ReadByte();
            this.dscp = (r & 0xfc) >> 2; // get the first 6 bits
            this.ecn = (r & 0x03); // get the last 2 bits

            // total length
            byte[] h = new byte[2];
            m.Read(h, 0, 2);
            this.tl = (h[0] << 8) + h[1];

            // identification
            byte[] id = new byte[2];
            m.Read(id, 0, 2);
            this.identification = (id[0] << 8) + id[1];

            // flags and fragment offset
            byte[] fl = new byte[2];
            m.Read(fl, 0, 2);
            int f = (fl[0] << 8) + fl[1];
            // 0xe000 isolates the three flag bits, and 0xffff - 0xe000 = 0x1fff keeps the 13
            // offset bits. A word of 0x4000 gives flags 2 (don't fragment) and fo 0.
            int mask = 0xe000;
            this.flags = (f & mask) >> 13;
            mask = 0xffff - mask;
            this.fo = f & mask;

            // time to live
            r = m.ReadByte();
            ttl = r;

            // protocol
            int protocolNumber = m.ReadByte();
            this.protocol = ProtocolsInfo.ProtocolsNo[protocolNumber];
            packet.Protocol = this.protocol.ToString();

            // header checksum
            byte[] hc = new byte[2];
            m.Read(hc, 0, 2);
            this.hChecksum = (hc[0] << 8) + hc[1];

            // ip addresses
            byte[] ip = new byte[4];
            m.Read(ip, 0, 4);
            string address = GeneralExt.ConvertIPv4ToString(ip);
            // Assigned through the setter so that packet.IPSource and the local or remote field
            // are set together; Direction is copied afterwards and is read by ToString.
            this.SourceIP = address;
            this.Direction = packet.Direction;

            ip = new byte[4];
            m.Read(ip, 0, 4);
            address = GeneralExt.ConvertIPv4ToString(ip);
            this.DestinationIP = address;

            // options
            {
                int all = this.ihl - 20;
                if (all > 0)
                {
                    var ol = new List<byte>();
                    // The options must be read before the checksum check below, because
                    // CreateHeader copies hOptions into the header it sums.
                    for (int i = 1; i <= all; i++) ol.Add((byte)m.ReadByte());
                    hOptions = ol.ToArray();
                }
            }

            // chceck if checksum is correct
            if (hChecksum == this.CorrectHeaderChecksum) isHChecksum = true;

            packet.IPSource = SourceIP;
            packet.IPDestination = DestinationIP;
            packet.ProtocolNo = ProtocolsInfo.GetProtocolNo(this.Protocol);

            // payload data; bytes past the total length, such as the padding of a short frame,
            // are not part of it
            int rest = (int)(m.Length - m.Position);
            // Example: with ihl 20, tl 40 and 26 bytes left after the header, only 20 bytes go to
            // the child; a tl smaller than ihl leaves the whole remainder.
            if (tl >= ihl && tl - ihl < rest) rest = tl - ihl;
            var end = new byte[rest];
            int i2 = m.Read(end, 0, rest);

            // With no payload, child stays unset, and Save then writes only the header into a
            // buffer of content's length.
            if (i2 == 0) return; // stop here if there is no payload

            child = ProtocolsInfo.CreateAppropriateProtocolContent(protocol, 0, 0, packet, end);
        }

        /// <summary>
        /// Checks checksum header and returns which one is the correct one
        /// </summary>
        private int CorrectHeaderChecksum
        {
            get
            {
                // Computes the Internet checksum: the 16-bit header words are summed without the
                // checksum word (word 6, bytes 11-12), carries are folded back in, and the result
                // is complemented. It uses CreateHeader(false), which never enters the checksum
                // branch, so the two do not call each other endlessly.
                int checks = 0;
                byte[] headerInput = CreateHeader(false);

                IList<int> words = new List<int>();

                for (int i = 1; i <= ihl / 2; i++)
                {
                    int one = headerInput[(i - 1) * 2]; // first 8 bits
                    int two = headerInput[(i - 1) * 2 + 1]; // last 8 bits
                    int combined = (one << 8) | two;
                    if (i != 6) words.Add(combined); // omit checksum field
                }

                long suma = words.Sum();
                // Example: a sum of 0x2A5F3 folds to 0x2 + 0xA5F3 = 0xA5F5, whose complement is
                // 0x5A0A. At most 30 words of 0xFFFF sum to 0x1DFFE2, so the sum fits within 24
                // bits.
                int one2 = (int)((suma & 0xff0000) >> 16);
                int two2 = (int)(suma & 0xffff);
                checks = one2 + two2;
                // The second fold absorbs a carry produced by the first addition.
                checks = (checks & 0xffff) + (checks >> 16);
                checks = (~checks) & 0xffff; // one complement
                return checks;
            }
        }

        public int OriginalHeaderChecksum
        {
            get
            {
                // Returns the stored field, which Anonymize may overwrite with 0 or a recalculated
                // value.
                return hChecksum;
            }
        }

        public bool IsHeaderChecksumCorrect
        {
            get
            {
                return isHChecksum;
            }
        }

        /// <summary>
        /// Packs header to byte array
        /// </summary>
        /// <param name="exceptChecksums">If true, checksum fields will not be saved and new space will be reserved with 00 instead</param>
        /// <returns>Packed header</returns>
        private byte[] CreateHeader(bool exceptChecksums)
        {
            // The buffer is sized to ihl so that the options fit; in the error state it is
            // returned all zero.
            byte[] input = new byte[ihl];
            Stream m = new MemoryStream(input);
            m.Position = 0;

            if (AnyError) return input; // stop here if there is something wrong with packet

            int paste = 4;
            // Version 4 goes in the high nibble and ihl, converted back to words, in the low
            // nibble: ihl 20 gives 0x45.
            paste = (paste << 4) | (ihl >> 2);
            m.WriteByte((byte)paste);

            paste = dscp << 2 | ecn;
            m.WriteByte((byte)paste);

            m.WriteByte((byte)((tl & 0xff00) >> 8));
            m.WriteByte((byte)(tl & 0xff));

            m.WriteByte((byte)((identification & 0xff00) >> 8));
            m.WriteByte((byte)(identification & 0xff));

            // Flags fill the top three bits, and the top five bits of the 13-bit offset (mask
            // 0x1f00) share the same byte.
            m.WriteByte((byte)((flags << 5) + ((fo & 0x1f00) >> 8)));
            m.WriteByte((byte)(fo & 0xff));

            m.WriteByte((byte)ttl);

            // A reverse lookup in the same table the constructor used to turn the protocol number
            // into protocol.
            int proto = ProtocolsInfo.ProtocolsNo
                .Where(item => item.Value == this.protocol)
                .First().Key;
            m.WriteByte((byte)proto);

            if (exceptChecksums)
            {
                int h = 0; // place for new checksum
                // A header that was correct gets a fresh checksum when RecalculateChecksums is set
                // and the stored one otherwise; an incorrect one gets 0 under SetBadChecksumsToBad
                // and the stored one otherwise.
                if (isHChecksum)
                {
                    if (AppSettings.RecalculateChecksums) h = CorrectHeaderChecksum;
                    else h = this.OriginalHeaderChecksum;
                }
                else if (AppSettings.SetBadChecksumsToBad)
                {
                    h = 0;
                }
                else
                {
                    h = OriginalHeaderChecksum;
                }
                m.WriteByte((byte)((h & 0xff00) >> 8));
                m.WriteByte((byte)(h & 0xff));
            }
            else
            {
                // Skipping the two checksum bytes leaves them zero in the buffer that
                // CorrectHeaderChecksum sums.
                m.Position += 0x02;
            }

            m.Write(GeneralExt.ConvertIPv4ToArray(SourceIP), 0, 4);
            m.Write(GeneralExt.ConvertIPv4ToArray(DestinationIP), 0, 4);
            {
                int all = this.ihl - 20;
                if (all > 0)
                {
                    // Options are copied by index from offset 20, after the 20 fixed bytes written
                    // through the stream.
                    for (int i = 1; i <= all; i++) input[20 + i - 1] = hOptions[i - 1];
                }
            }

            return input;
        }

        private byte[] CreateHeader()
        {
           // The form Save uses, with the checksum bytes filled in.
           return CreateHeader(true);
        }

        public override void Anonymize()
        {
            // AnonMap returns its results as object; they are cast back to string or int below.
            object localIP_Anon = null;
            object remoteIP_Anon = null;
            object sourceIP_Anon = null;
            object destinationIP_Anon = null;
            object dsecn_Anon = null;
            object identification_Anon = null;
            object flags_Anon = null;
            object fo_Anon = null;

            if (AnyError) return; // packet header could not be parsed

			Anonymizator a = new Anonymizator();

            a.AnonMap(SourceIP, out sourceIP_Anon, packet.AnonSettings.IPv4.Source, packet.AnonSettings.IPv4.Source_ReplaceWith, AnonimizatorInput.IPv4);
            a.AnonMap(DestinationIP, out destinationIP_Anon, packet.AnonSettings.IPv4.Destination, packet.AnonSettings.IPv4.Destination_ReplaceWith, AnonimizatorInput.IPv4);
            
            //{DSCP+ECN}
            int dsecn = dscp << 2 | ecn;
            a.AnonMap(dsecn, out dsecn_Anon, packet.AnonSettings.IPv4.Tos, packet.AnonSettings.IPv4.Tos_ReplaceWith, AnonimizatorInput.BYTE);
            a.AnonMap(identification, out identification_Anon, packet.AnonSettings.IPv4.Identification, packet.AnonSettings.IPv4.Identification_ReplaceWith, AnonimizatorInput.WORD);
            a.AnonMap(flags, out flags_Anon, packet.AnonSettings.IPv4.Flags, packet.AnonSettings.IPv4.Flags_ReplaceWith, AnonimizatorInput.BYTE);
            a.AnonMap(fo, out fo_Anon, packet.AnonSettings.IPv4.FragmentOffset, packet.AnonSettings.IPv4.FragmentOffset_ReplaceWith, AnonimizatorInput.WORD);

            // Both masks are applied unless both settings are HidePartialIP.
            if (packet.AnonSettings.IPv4.Source != AnonType.HidePartialIP || packet.AnonSettings.IPv4.Destination != AnonType.HidePartialIP)
            {
                SourceIP = GeneralExt.ConvertIPv4ToString(packet.AnonSettings.IPv4.Source_Mask.Proceed(
                    GeneralExt.ConvertIPv4ToArray(SourceIP), GeneralExt.ConvertIPv4ToArray((string)sourceIP_Anon)));
                DestinationIP = GeneralExt.ConvertIPv4ToString(packet.AnonSettings.IPv4.Destination_Mask.Proceed(
                    GeneralExt.ConvertIPv4ToArray(DestinationIP), GeneralExt.ConvertIPv4ToArray((string)destinationIP_Anon)));
            }

            // Local and remote are mapped from the addresses the source and destination step left,
            // so an address left as it is there does not undo that step.
            a.AnonMap(IP, out localIP_Anon, packet.AnonSettings.IPv4.Local, packet.AnonSettings.IPv4.Local_ReplaceWith, AnonimizatorInput.IPv4);
            a.AnonMap(RemoteIP, out remoteIP_Anon, packet.AnonSettings.IPv4.Remote, packet.AnonSettings.IPv4.Remote_ReplaceWith, AnonimizatorInput.IPv4);
            if (packet.AnonSettings.IPv4.Local != AnonType.HidePartialIP || packet.AnonSettings.IPv4.Remote != AnonType.HidePartialIP)
            {
                IP = GeneralExt.ConvertIPv4ToString(packet.AnonSettings.IPv4.Local_Mask.Proceed(
                    GeneralExt.ConvertIPv4ToArray(IP), GeneralExt.ConvertIPv4ToArray((string)localIP_Anon)));
                RemoteIP = GeneralExt.ConvertIPv4ToString(packet.AnonSettings.IPv4.Remote_Mask.Proceed(
                    GeneralExt.ConvertIPv4ToArray(RemoteIP), GeneralExt.ConvertIPv4ToArray((string)remoteIP_Anon)));
            }

            // DSCP and ECN were mapped together as one byte and are split again here.
            dsecn = (int)dsecn_Anon;
            dscp = (dsecn & 0xfc) >> 2;
            ecn = (dsecn & 0x03);
            identification = (int)identification_Anon;
            // Flags and fo are cut to 3 and 13 bits so that mapped values cannot overrun
            // neighbouring bits when CreateHeader packs them.
            flags = ((int)flags_Anon) & 0x07;
            fo = ((int)fo_Anon) & 0x1fff;
            ttl = packet.AnonSettings.IPv4.Ttl.Run(ttl);

            // The packet-level addresses are refreshed after the local and remote step may have
            // changed them.
            packet.IPSource = SourceIP;
            packet.IPDestination = DestinationIP;

            // The fields are updated first, so a recalculated checksum covers the anonymized
            // header, and recalculation overrides the zero set for a bad checksum.
            if (!IsHeaderChecksumCorrect && AppSettings.SetBadChecksumsToBad) hChecksum = 0;

            if (AppSettings.RecalculateChecksums) hChecksum = CorrectHeaderChecksum;

            if (HasChild)
            {
                // Standard content anonymizes the child field by field; any other setting maps the
                // child's saved bytes as one block and replaces the child with a plain Protocol
                // around the result.
                if (packet.AnonSettings.IPv4.Content == AnonContentType.Standard) child.Anonymize();
                else
                {
                    var before = child.Save();
                    object after;
                    a.AnonMap(before, out after,
                        GeneralExt.ConvertToAnonymizationType(packet.AnonSettings.IPv4.Content),
                        packet.AnonSettings.IPv4.Content_ReplaceWith, before.Length);
                    before = (byte[])after;
                    child = new Protocol(before, packet);
                }
            }
        }

        public override byte[] Save()
        {
            if (AnyError) return (byte[])content.Clone(); // keep unparsed packet as it is

            byte[] childByte = null;
            if (HasChild)
            {
                childByte = child.Save();
            }

            byte[] packaged = null;
            if (HasChild && childByte != null)
            {
                // With a child, the total length is rewritten to header plus child bytes before
                // CreateHeader runs, so the header matches a child whose size changed. Payload
                // bytes past the old tl, which the constructor kept out of the child, are not
                // written back.
                packaged = new byte[IHL + childByte.Length];
                tl = packaged.Length;
            }
            else
            {
                // Without a child, the output keeps the length of content; only the header is
                // written and the bytes after it stay zero.
                packaged = new byte[content.Length];
            }

            Stream m = new MemoryStream(packaged);
            m.Position = 0;

            {
                byte[] header = this.CreateHeader();
                m.Write(header, 0, header.Length);
            }

            if (HasChild && childByte != null)
            {
                m.Write(childByte, 0, childByte.Length);
            }

            return packaged;
        }

        public override object GetFullInformation()
        {
            // Returns three objects: a tree of display strings, a parallel tree of byte spans, and
            // the short protocol name.
            IList<object> objs = new List<object>();
            IDictionary<string, object> dict = new Dictionary<string, object>();
            IList<KeyValuePair<Point, object>> spans = new List<KeyValuePair<Point, object>>();
            IList<string> keys = new List<string>();
            objs.Add(dict);
            objs.Add(spans);
            objs.Add(keys);

            string sum = String.Format("Internet Protocol Version 4, Src: {0}, Dst: {1}", SourceIP, DestinationIP);

            string ver = String.Format("Version: 4");
            string ihl = String.Format("Header length: {0}", this.ihl);

            // Hex values are padded to at least two digits and lower-cased, so a dscp of 10 prints
            // as 0x0a.
            string dscp = String.Format("{0:X}", this.dscp);
            if (dscp.Length == 1) dscp = "0" + dscp;
            string ecn = String.Format("{0:X}", this.ecn);
            if (ecn.Length == 1) ecn = "0" + ecn;
            string dsecn = String.Format("Differentiated Services Field: (DSCP 0x{0}, ECN 0x{1})", dscp.ToLower(), ecn.ToLower());

            string tl = String.Format("Total length: {0}", this.tl);
            string id = String.Format("Identification: {0}", this.identification);
            
            string flags = String.Format("Flags: ");
            string _flags = String.Format("{0:X}", this.flags);
            if (_flags.Length == 1) _flags = "0" + _flags;
            flags += String.Format("0x{0}", _flags.ToLower());
            string reserved = "0";
            string fragcheck = "0";
            string morecheck = "0";
            // A flags value of 2 gives "Not set", "Set" and "Not set" for the reserved, don't
            // fragment and more fragments lines.
            if ((this.flags & 0x04) == 0x04) reserved = "1";
            if ((this.flags & 0x02) == 0x02) fragcheck = "1";
            if ((this.flags & 0x01) == 0x01) morecheck = "1";
            reserved = String.Format("{0}... .... = Reserved bit: {1}", reserved, (reserved == "0" ? "Not set" : "Set"));
            fragcheck = String.Format(".{0}.. .... = Don't fragment: {1}", fragcheck, (fragcheck == "0" ? "Not set" : "Set"));
            morecheck = String.Format("..{0}. .... = More fragments: {1}", morecheck, (morecheck == "0" ? "Not set" : "Set"));
            IDictionary<string, object> flagsObject = new Dictionary<string, object>();
            flagsObject[reserved] = null;
            flagsObject[fragcheck] = null;
            flagsObject[morecheck] = null;

            string fo = String.Format("Fragment offset: {0}", this.fo);
            string ttl = String.Format("Time to live: {0}", this.ttl);
            string protocol = String.Format("Protocol: {0}", this.protocol);
            string checksum = String.Format("Header checksum: ");
            // Shows the stored checksum, which after Anonymize may be recalculated or zero, while
            // the [correct]/[bad] tag still reflects the parse-time check.
            string one = String.Format("{0:X}", ((OriginalHeaderChecksum & 0xff00) >> 8));
            if (one.Length == 1) one = "0" + one;
            string two = String.Format("{0:X}", (OriginalHeaderChecksum & 0xff));
            if (two.Length == 1) two = "0" + two;
            checksum += "0x" + one.ToLower() + two.ToLower();
            if (IsHeaderChecksumCorrect) checksum += " [correct]";
            else checksum += " [bad]";

            string source = String.Format("Source: {0}", SourceIP);
            string destination = String.Format("Destination: {0}", DestinationIP);

            IDictionary<string, object> innerDict = new Dictionary<string, object>();
            innerDict[ver] = null;
            innerDict[ihl] = null;
            innerDict[dsecn] = null;
            innerDict[tl] = null;
            innerDict[id] = null;
            innerDict[flags] = flagsObject;
            innerDict[fo] = null;
            innerDict[ttl] = null;
            innerDict[protocol] = null;
            innerDict[checksum] = null;
            innerDict[source] = null;
            innerDict[destination] = null;

            dict[sum] = innerDict;

            // Points are 1-based byte ranges (first, last) within the header, in the same order as
            // the fields in innerDict.
            Point whole = new Point(1, this.ihl);
            // Version and header length share byte 1, and the flags span (byte 7) overlaps the
            // fragment offset (bytes 7-8); all three flag sub-spans point at byte 7.
            Point one1 = new Point(1, 1);
            Point two1 = new Point(1, 1);
            Point three = new Point(2, 2);
            Point four = new Point(3, 4);
            Point five = new Point(5, 6);
            Point six = new Point(7, 7);
            Point seven = new Point(7, 8);
            Point eight = new Point(9, 9);
            Point nine = new Point(10, 10);
            Point ten = new Point(11, 12);
            Point twelve = new Point(13, 16);
            Point thirteen = new Point(17, 20);
            IList<KeyValuePair<Point, object>> dict2 = new List<KeyValuePair<Point, object>>();
            dict2.Add(new KeyValuePair<Point, object>(one1, null));
            dict2.Add(new KeyValuePair<Point, object>(two1, null));
            dict2.Add(new KeyValuePair<Point, object>(three, null));
            dict2.Add(new KeyValuePair<Point, object>(four, null));
            dict2.Add(new KeyValuePair<Point, object>(five, null));
            // span for flags
            Point flagsSpan = new Point(7, 7);
            IList<KeyValuePair<Point, object>> bytes = new List<KeyValuePair<Point, object>>();
            bytes.Add(new KeyValuePair<Point, object>(flagsSpan, null));
            bytes.Add(new KeyValuePair<Point, object>(flagsSpan, null));
            bytes.Add(new KeyValuePair<Point, object>(flagsSpan, null));
            dict2.Add(new KeyValuePair<Point, object>(six, bytes));
            dict2.Add(new KeyValuePair<Point, object>(seven, null));
            dict2.Add(new KeyValuePair<Point, object>(eight, null));
            dict2.Add(new KeyValuePair<Point, object>(nine, null));
            dict2.Add(new KeyValuePair<Point, object>(ten, null));
            dict2.Add(new KeyValuePair<Point, object>(twelve, null));
            dict2.Add(new KeyValuePair<Point, object>(thirteen, null));
            spans.Add(new KeyValuePair<Point, object>(whole, dict2));

            keys.Add(this.shortName);

            return objs;
        }

        public override string ToString()
        {
            string source = "";
            string destination = "";
            // Uses the Direction copied at parse time to pick the source and destination fields.
            if (Direction == Direction.LocalToRemote)
            {
                source = source.Insert(0, localIP);
            }
            else
            {
                source = source.Insert(0, remoteIP);
            }
            if (Direction == Direction.RemoteToLocal)
            {
                destination = destination.Insert(0, localIP);
            }
            else
            {
                destination = destination.Insert(0, remoteIP);
            }

            // The size is the frame's original packet size, not the header's total length.
            return String.Format("{0} -> {1} {2} {3}B", source, destination, protocol, packet.Frame.OriginalPacketSize);
        }
    }
}
