/*
 * Parses the fixed 8-byte UDP header and stores its ports as local and remote ends. The owning
 * packet's Direction chooses between them, so it must be set before construction. Any bytes after
 * the header go to ProtocolsInfo to build a child protocol. GetFullInformation renders the stored
 * fields as display lines with matching byte ranges.
 */
using System.Collections.Generic;
using System.IO;
using PacMap.Packet;

namespace PacMap.Protocols {
	public class UDP : Protocol {
		private int localPort;
		private int remotePort;
		private int length;
		private int chksum;
		#region Constructor
		/// <summary>
		/// Reads four big-endian 16-bit fields in wire order from a stream over input; bytes 0x00
		/// 0x35 give port 53.
		/// </summary>
		public UDP(byte[] input, Packet.Packet owner) : base(input, owner) {
			shortName = "UDP";

			Stream stream = new MemoryStream(input);
			byte[] source = new byte[2];
			stream.Read(source, 0, 2);
			// The setter stores the value in localPort or remotePort according to
			// packet.Direction, and DestinationPort then fills the other one.
			SourcePort = (source[0] << 8) | source[1];
			byte[] destination = new byte[2];
			stream.Read(destination, 0, 2);
			DestinationPort = (destination[0] << 8) | destination[1];
			byte[] __chtmp_length = new byte[2];
			stream.Read(__chtmp_length, 0, 2);
			// The length field is kept as read; the payload size below is taken from the stream
			// instead.
			length = (__chtmp_length[0] << 8) | __chtmp_length[1];
			byte[] __chtmp_check = new byte[2];
			stream.Read(__chtmp_check, 0, 2);
			chksum = (__chtmp_check[0] << 8) | __chtmp_check[1];
			// Ports are given to the packet as local and remote ends, independent of direction.
			packet.LocalPort = Port;
			packet.RemotePort = RemotePort;
			mainInformation = "$07" + ProtocolsInfo.GetSinglePortName(SourcePort, ProtocolType.UDP) + " > " + ProtocolsInfo.GetSinglePortName(DestinationPort, ProtocolType.UDP);
			packet.Info = mainInformation;
			// Bytes after the 8-byte header form the payload. With none, no child is created and
			// Info stays this header's summary.
			int __restLength = (int)(stream.Length - stream.Position);
			byte[] rest = new byte[__restLength];
			int read = stream.Read(rest, 0, __restLength);
			if (read == 0) return;
			child = ProtocolsInfo.CreateAppropriateProtocolContent(ProtocolType.UDP, Port, RemotePort, packet, rest);
		}
		#endregion Constructor
		#region Additional Properties
		public int Port {
			get { return localPort; }
			set { localPort = value; }
		}
		public int RemotePort {
			get { return remotePort; }
			set { remotePort = value; }
		}
		/// <summary>
		/// With LocalToRemote the source is the local end, otherwise the remote end.
		/// </summary>
		public int SourcePort {
			get { return packet.Direction == Direction.LocalToRemote ? localPort : remotePort; }
			set { if (packet.Direction == Direction.LocalToRemote) localPort = value; else remotePort = value; }
		}
		public int DestinationPort {
			get { return packet.Direction == Direction.RemoteToLocal ? localPort : remotePort; }
			set { if (packet.Direction == Direction.RemoteToLocal) localPort = value; else remotePort = value; }
		}
		public int Length {
			get { return length; }
		}
		#endregion Additional Properties
		#region Override Methods
		/// <summary>
		/// Returns the display tree, the matching 1-based byte ranges as Points with start in X and
		/// end in Y, and the short name, in that order.
		/// </summary>
		public override object GetFullInformation() {
			IList<object> res = new List<object>();
			IDictionary<string, object> first = new Dictionary<string, object>();
			IList<KeyValuePair<System.Drawing.Point, object>> second = new List<KeyValuePair<System.Drawing.Point, object>>();
			IList<string> third = new List<string>();
			res.Add(first);
			res.Add(second);
			res.Add(third);
			// Port text is the name GetPortName finds, or the number when that name is empty,
			// followed by the number in parentheses.
			string srcPort = ((ProtocolsInfo.GetPortName(SourcePort, ProtocolType.UDP)) == "" ? SourcePort.ToString() : ProtocolsInfo.GetPortName(SourcePort, ProtocolType.UDP)) + " (" + SourcePort + ")";
			string dstPort = ((ProtocolsInfo.GetPortName(DestinationPort, ProtocolType.UDP)) == "" ? DestinationPort.ToString() : ProtocolsInfo.GetPortName(DestinationPort, ProtocolType.UDP)) + " (" + DestinationPort + ")";
			string str1 = "User Datagram Protocol, Src Port: " + srcPort + ", Dst Port: " + dstPort;
			string str2 = "Source port: " + srcPort;
			string str3 = "Destination port: " + dstPort;
			string str4 = "Length: " + Length;
			string chksumValue = "";
			string chksumVerify = "[Verification Not Implemented Yet]";
			// Each checksum byte becomes two hex digits, so 0x0035 prints as 0x0035.
			int ht2 = (chksum & 65280) >> 8;
			int ht1 = (chksum & 255);
			string ht3_2 = string.Format("{0:X}", ht2);
			if (ht3_2.Length == 1) ht3_2 = "0" + ht3_2;
			string ht3_1 = string.Format("{0:X}", ht1);
			if (ht3_1.Length == 1) ht3_1 = "0" + ht3_1;
			chksumValue = "0x" + ht3_2 + ht3_1;
			string str5 = "Checksum: " + chksumValue + " " + chksumVerify;
			IDictionary<string, object> Specific = new Dictionary<string, object>();
			Specific.Add(str2, null);
			Specific.Add(str3, null);
			Specific.Add(str4, null);
			Specific.Add(str5, null);
			first.Add(str1, Specific);
			// The header spans bytes 1 to 8, split into four 2-byte ranges in the same order as
			// the source port, destination port, length and checksum lines.
			System.Drawing.Point firstRECT = new System.Drawing.Point(1, 8);
			System.Drawing.Point firstRECTsecond1 = new System.Drawing.Point(1, 2);
			System.Drawing.Point firstRECTsecond2 = new System.Drawing.Point(3, 4);
			System.Drawing.Point firstRECTsecond3 = new System.Drawing.Point(5, 6);
			System.Drawing.Point firstRECTsecond4 = new System.Drawing.Point(7, 8);
			IList<KeyValuePair<System.Drawing.Point, object>> firstRECTsecondlist = new List<KeyValuePair<System.Drawing.Point, object>>();
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond1, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond2, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond3, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond4, null));
			second.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECT, firstRECTsecondlist));
			third.Add(shortName);
			return res;
		}
		#endregion Override Methods
	}
}
