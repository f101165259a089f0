using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using PacMap.Protocols;
using PacMap.General;
using System.Drawing;
using PacMap.Anonymize.Templates;

namespace PacMap.Packet
{
    /// <summary>
    /// Represents the network packet data type structure.
    /// </summary>
    public class Packet
    {
        #region Properties

        private Frame frame;
        private Protocol treeroot;
        private Template template;

        private bool isEth2;
        private bool IGs, LGs, IGd, LGd;
        /// <summary>
        /// These are the 12 raw MAC bytes kept so Save writes them back unchanged. Bytes 0–5 are
        /// the destination address and 6–11 the source.
        /// </summary>
        private byte[] direction = new byte[12];
        private int totalLength;

        private string lastError = "";

        #endregion

        #region Constructors

        private Packet()
        {
            MACSource = "";
            MACDestination = "";
            Protocol = "";
            IPSource = "";
            IPDestination = "";
            LocalPort = 0;
            RemotePort = 0;
            Info = "";
            ProtocolNo = 0;
        }

        /// <summary>
        /// Parses a packet structure from Stream.
        /// This method decrements a position on the stream
        /// and leaves in the file all following data for next
        /// packet parsing.
        /// </summary>
        /// <param name="stream">stream with network packet, positioned at start of packet.</param>
        public Packet(Stream stream)
            : this()
        {
            // This assumes the stream holds exactly one packet. The stream length becomes the
            // default output size when no IP payload is re-saved.
            totalLength = (int)stream.Length;

            // parsing frame header
            byte[] frameHeader = new byte[16];
            // The 16-byte frame record header comes first and is read before the Ethernet header.
            stream.Read(frameHeader, 0, 16);
            frame = new Frame(frameHeader);

            // parsing source, destination directions
            stream.Read(direction, 0, 12);

            // zjistuju smer prenosu
            if (direction[6] == 0x4C) Direction = Direction.RemoteToLocal;
            else if (direction[0] == 0x4C) Direction = Direction.LocalToRemote;
            else 
            {
                // On an unknown direction or a non-IPv4 EtherType, the constructor stops early
                // with treeroot null. Save then writes only the headers read so far.
                lastError = string.Format("Unknown (LOCAL REMOTE) or (REMOTELOCAL ) at position {0}", stream.Position - 12);
                return;
            }

            // Bit 0 of the first address byte is the individual/group bit, and bit 1 the
            // local/global bit, in the IEEE MAC address format.
            IGd = (direction[0] & 0x01) == 0x01;
            LGd = ((direction[0] & 0x02) >> 1) == 0x01;

            IGs = (direction[6] & 0x01) == 0x01;
            LGs = ((direction[6] & 0x02) >> 1) == 0x01;

            // convert to string representation
            for (int iter = 0; iter <= 5; iter++)
            {
                // Each byte is padded to two hex digits, so 0x0A becomes "0A". In Ethernet order
                // indexes 0–5 are the destination and 6–11 the source.
                string converterS = string.Format("{0:X}", direction[iter + 6]);
                string converterD = string.Format("{0:X}", direction[iter]);
                if (converterS.Length == 1) converterS = "0" + converterS;
                if (converterD.Length == 1) converterD = "0" + converterD;

                if (MACSource != "") MACSource += ":";
                MACSource += converterS;
                if (MACDestination != "") MACDestination += ":";
                MACDestination += converterD;
            }

            // checking ethernet II or IEEE 802.3
            // EthernetII or ARP check if the answer is arp
            byte[] etherType = new byte[2];
            stream.Read(etherType, 0, 2);
            // Only EtherType 0x0800 is accepted; Save writes 0x0000 when this check fails.
            isEth2 = (etherType[0] == 0x08 && etherType[1] == 0x00); // ethernetII or EAPoL - IPv4 or ARP or 802.1X/EAPoL
            if (!isEth2)
            {
                lastError = string.Format("Aplication understands in this time only EthernetII network wire standards at position {0}", stream.Position - 2);
                return;
            }

            // check if the IPv4 or IPv6
            var byteflag = stream.ReadByte();
            var ipversion = (byteflag & 0xF0) >> 4;
            if (ipversion == 4)
            {
                //  IPv4 protocol
                stream.Position -= 1;
                int length = (int)(stream.Length - stream.Position);
                byte[] ipv4 = new byte[length];
                stream.Read(ipv4, 0, length);
                treeroot = new IPv4(ipv4, this);
            }
            else if (ipversion == 6)
            {
                // Ipv6 protocol
                stream.Position -= 1;
                int length = (int)(stream.Length - stream.Position);
                byte[] ipv6 = new byte[length];
                stream.Read(ipv6, 0, length);
                treeroot = new IPv6(ipv6, this);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A direction for network frame traversing.
        /// </summary>
        public Direction Direction { get; private set; }

        /// <summary>
        /// Frame header for this packet.
        /// </summary>
        public Frame Frame
        {
            get
            {
                return frame;
            }
        }

        /// <summary>
        /// Returns a reference for the anon setup object used in this packet.
        /// </summary>
        public Template AnonSettings
        {
            get
            {
                return template;
            }
        }

        /// <summary>
        /// Describes if the packet is coming from local ip.
        /// </summary>
        public string IPLocal
        {
            get
            {
                if (Direction == Direction.LocalToRemote)
                    return IPSource;
                else
                    return IPDestination;
            }
        }

        /// <summary>
        /// Describes if the packet is coming from remote ip.
        /// </summary>
        public string IPRemote
        {
            get
            {
                if (Direction == Direction.RemoteToLocal)
                    return IPSource;
                else
                    return IPDestination;
            }
        }

        /// <summary>
        /// Protocol number.
        /// </summary>
        public int ProtocolNo { get; set; }

        /// <summary>
        /// Name of the parsed protocol.
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        /// Returns the MAC address in string form from where the packet was sent.
        /// </summary>
        public string MACSource { get; set; }

        /// <summary>
        /// Returns the MAC address in string form to where the packet was sent.
        /// </summary>
        public string MACDestination { get; set; }

        /// <summary>
        /// Returns the IP version 4 in string form from where the packet was sent.
        /// </summary>
        public string IPSource { get; set; }

        /// <summary>
        /// Returns the IP version 4 in string form to where the packet was sent.
        /// </summary>
        public string IPDestination { get; set; }

        /// <summary>
        /// Returns the port number in integer form on which the packet was sent.
        /// </summary>
        public int LocalPort { get; set; }

        /// <summary>
        /// Returns the port number in integer form to which the packet was sent.
        /// </summary>
        public int RemotePort { get; set; }

        /// <summary>
        /// Returns a formated string of source-destination port numbers.
        /// </summary>
        public string PortInfo { get; set; }

        /// <summary>
        /// Returns the information about parsed packet in string form.
        /// </summary>
        public string Info { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Anonymize current packet by mapping settings.
        /// </summary>
        /// <param name="anonmappingSettings">Anonymize Mapping .apm.</param>
        public void Anonymize(Template anonmappingSettings)
        {
            template = anonmappingSettings;
            // The template is stored before anonymizing because the protocol tree reaches its
            // settings through this packet.
            if (treeroot != null)
                treeroot.Anonymize();

        }

        /// <summary>
        /// Returns a save of a parsed and possibly anonymized 
        /// structure of the network packet in byte form.
        /// </summary>
        /// <returns>a packet in bytes.</returns>
        public byte[] Save()
        {
            // recalculate IP header total-length
            byte[] packet = null;
            if (treeroot != null)
                packet = treeroot.Save();
            
           // change frame header
            byte[] dat = null;
            if (treeroot != null && packet != null)
            {
                // New size: a 16-byte record header, 14 Ethernet bytes and the payload. Written as
                // 14 + 14 + 2, which equals 16 + 14. The frame lengths become payload + 14, for
                // example 40 + 14 = 54.
                totalLength = 14 + 14 + 2 + packet.Length; // totalLength - change packet lenght
                frame.ChangeFrameLengthInformation( (packet.Length) + 12 + 2, (packet.Length) + 12 + 2);
            }

            // Without a re-saved payload, the buffer keeps the stream length. Only the 30 header
            // bytes are written, and the rest stays zero.
            dat = new byte[totalLength];
            Stream destination = new MemoryStream(dat);
            destination.Position = 0;

            // save frame header first
            destination.Write(frame.Save(), 0, 16);

            // save ethernet header second
            destination.Write(direction, 0, 12);

            // create an ethernet frame header
            int createdValue;
            if (isEth2) createdValue = 0x0800;
            else createdValue = 0x0000;

            // The EtherType is written big-endian, as network byte order requires.
            destination.WriteByte((byte)((createdValue & 0xFF00) >> 8));
            destination.WriteByte((byte)(createdValue & 0x00FF));

            // save packet, when there is no proper packet,
            // this packet contains only frame header information
            if (treeroot != null && packet != null)
                destination.Write(packet, 0, packet.Length);

            return dat;
        }

        /// <summary>
        /// Gives a full information about packet with
        /// networking hex -> anonymization result.
        /// </summary>
        /// <returns>object oriented structure of this packet.</returns>
        public object GetFullInformation()
        {
            // three part response
            var refers = new List<object>();
            // The result is a list of model labels, hex ranges, header names and the saved bytes,
            // in that order. Protocol.GetFullInformation returns the same first three parts.
            var modeldata = new Dictionary<string, object>();
            var modeldataoffset = new List<KeyValuePair<Point, object>>();
            var headernames = new List<string>();

            // first object about model
            refers.Add(modeldata);

            // second object about models hex offset
            refers.Add(modeldataoffset);

            // third item in refers is about headernames
            refers.Add(headernames);

            // and fourth item is about saved data
            refers.Add(Save());

            // add packet information (simple) - offset counter
            int offsetCounter = 0;

            // ---
            var labelPacket = string.Format(
                "Frame: {0} on wire ({1} bits), {2} captured ({3} bits)",
                frame.OriginalPacketSize.ByteSize(),
                frame.OriginalPacketSize * 8,
                frame.CapturedPacketSize.ByteSize(),
                frame.CapturedPacketSize * 8
            );

            var labelOriginalLength = string.Format(
                "Frame Length: {0} ({1} bits)",
                frame.OriginalPacketSize.ByteSize(),
                frame.OriginalPacketSize * 8
            );

            var labelCapturedLength = string.Format(
                "Captured Length: {0} ({1} bits)",
                frame.CapturedPacketSize.ByteSize(),
                frame.CapturedPacketSize * 8
            );

            var labelPacketInternalDict = new Dictionary<string, object>();
            labelPacketInternalDict[labelOriginalLength] = null;
            labelPacketInternalDict[labelCapturedLength] = null;

            modeldata[labelPacket] = labelPacketInternalDict;

            // ---
            // count positions for frame header
            var posFR0 = new Point(1, 16);
            var posFR1 = new Point(9, 10);
            var posFR2 = new Point(13, 14);

            // return and create controls
            var posFRInt = new List<KeyValuePair<Point, object>>();
            posFRInt.Add(new KeyValuePair<Point, object>(posFR1, null));
            posFRInt.Add(new KeyValuePair<Point, object>(posFR2, null));

            modeldataoffset.Add(new KeyValuePair<Point, object>(posFR0, posFRInt));
            headernames.Add("Frame");

            // incease hex counter for packet
            offsetCounter += 16;

            // ---
            // add ethernet level object
            var labelEthernet = string.Format(
                "{0}Src: {1}, Dst: {2}",
                (isEth2) ? "Ethernet II, " : "",
                MACSource.ToLower(), 
                MACDestination.ToLower()
            );

            var labelEthDST = string.Format(
                "Destination: {0}",
                MACDestination);

            var labelEthSRC = string.Format(
                "Source: {0}",
                MACSource);

            var labelEthType = string.Format(
                "Type: {0}",
                (isEth2) ? "IP (0x0800)" : "");

            var labelEthInternalDict = new Dictionary<string, object>();
            labelEthInternalDict[labelEthDST] = null;
            labelEthInternalDict[labelEthSRC] = null;
            labelEthInternalDict[labelEthType] = null;

            modeldata[labelEthernet] = labelEthInternalDict;

            // ---
            // count positions for ethernet part
            var posET0 = new Point(offsetCounter + 1, offsetCounter + 14);

            var posET1 = new Point(offsetCounter + 1, offsetCounter + 6);
                var posET2 = new Point(offsetCounter + 7, offsetCounter + 12);
            
            var posET3 = new Point(offsetCounter + 13, offsetCounter + 14);

            // ---
            // return and create controls
            var posETInt = new List<KeyValuePair<Point, object>>();
            posETInt.Add(new KeyValuePair<Point, object>(posET1, null));
            posETInt.Add(new KeyValuePair<Point, object>(posET2, null));
            posETInt.Add(new KeyValuePair<Point, object>(posET3, null));

            modeldataoffset.Add(new KeyValuePair<Point, object>(posET0, posETInt));
            headernames.Add("Ethernet");

            // incease hex counter for packet
            offsetCounter += 14;

            // ---
            // get the collection of protocol headers nested in packet
            var packetStack = new List<Protocol>();
            if (treeroot != null)
            {
                // The protocol chain runs from IP down through each child until a node without a
                // child.
                var tmp = treeroot;
                packetStack.Add(tmp);
                while (tmp.HasChild)
                {
                    tmp = tmp.Child;
                    packetStack.Add(tmp);
                }
            }

            // return objects for nested protocols
            // ---
            foreach (Protocol item in packetStack)
            {
                var response = item.GetFullInformation();
                if (response != null)
                {
                    // get three record responses
                    var tmp = (IList<object>)response;
                    var tmpmodeldata = (IDictionary<string, object>)tmp[0];
                    var tmpmodeldataoffset = (IList<KeyValuePair<Point, object>>)tmp[1];
                    var tmpheadernames = (IList<string>)tmp[2];
                    // The end of the first range equals the header's length from a 1-based start,
                    // so the counter advances by it after shifting.
                    var tmphexoffset = tmpmodeldataoffset[0].Key.Y;

                    // move offset by counter
                    tmpmodeldataoffset = tmpmodeldataoffset.MoveHexPositions(offsetCounter);
                    // Only the first entry of each protocol's response is merged; any further
                    // entries are ignored.
                    modeldata[tmpmodeldata.Keys.ToList()[0]] = tmpmodeldata.Values.ToList()[0];
                    modeldataoffset.Add(tmpmodeldataoffset[0]);
                    headernames.Add(tmpheadernames[0]);

                    // increate offset counter
                    offsetCounter += tmphexoffset;
                }
            }

            return refers;
        }

        /// <summary>
        /// Makes a string representation of the whole packet structure
        /// after parsing.
        /// </summary>
        /// <returns>source address -> destination address</returns>
        public override string ToString()
        {
            string retstr = "Ethernet II Frame";
            if (treeroot != null)
                retstr = string.Format("{0} -> {1}  {2}", IPSource, IPDestination, Protocol);

            return retstr;
        }

        #endregion
    }
}
