/*
 * Parses a TCP header out of a segment's bytes and stores its fields, with ports kept as local and
 * remote ends rather than source and destination. Any bytes after the header go to ProtocolsInfo
 * to build a child protocol. The owning packet's Direction decides, through SourcePort and
 * DestinationPort, which stored port each wire field maps to, so it must be set before the
 * constructor runs. Anonymize rewrites the stored fields in place from packet.AnonSettings. Save
 * then rebuilds header bytes from them through CreateHeader and appends the child's saved bytes.
 * GetFullInformation turns the same fields into display text and byte ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PacMap.Packet;
using PacMap.Anonymize;
using PacMap.General;

namespace PacMap.Protocols {
	public class TCP : Protocol {
		/// <summary>
		/// Port of the local end; SourcePort and DestinationPort pick this field or remotePort
		/// according to packet.Direction.
		/// </summary>
		private int localPort;
		private int remotePort;
		private uint sequenceN;
		private uint acknowledgmentN;
		/// <summary>
		/// Header length in 32-bit words, taken from the upper nibble of header byte 13; IHL
		/// multiplies it by four.
		/// </summary>
		private int dataOffset;
		/// <summary>
		/// Nine control bits: NS comes from the low bit of byte 13 and the other eight from byte
		/// 14. Flags packs them with NS as bit 8.
		/// </summary>
		private bool __cb_ns; //optional => false
		private bool __cb_cwr;
		private bool __cb_ece;
		private bool __cb_urg;
		private bool __cb_ack;
		private bool __cb_psh;
		private bool __cb_rst;
		private bool __cb_syn;
		private bool __cb_fin;
		private int windowSize;
		private int checksum;
		private int urgentPointer;
		/// <summary>
		/// Option bytes between the fixed 20-byte header and the payload; empty when IHL is 20 or
		/// less, and replaced as a whole by Anonymize.
		/// </summary>
		private byte[] hOptions = new byte[0];
		#region Constructor
		/// <summary>
		/// Reads the fields in wire order, big-endian, from a fresh stream over input, so input
		/// must start at the first byte of the TCP header.
		/// </summary>
		public TCP(byte[] input, Packet.Packet packet) : base(input, packet) {
			shortName = "TCP";
			Stream stream = new MemoryStream(input);
			byte[] source = new byte[2];
			stream.Read(source, 0, 2);
			// Assigning through SourcePort rather than a field routes the value by
			// packet.Direction; with LocalToRemote it lands in localPort.
			SourcePort = (source[0] << 8) | source[1];
			byte[] destination = new byte[2];
			stream.Read(destination, 0, 2);
			DestinationPort = (destination[0] << 8) | destination[1];
			byte[] seqN = new byte[4];
			stream.Read(seqN, 0, 4);
			// Four bytes are combined big-endian; casting each byte to uint before shifting keeps
			// a top byte of 128 or more from turning into a negative int.
			sequenceN = ((uint)seqN[0] << 24) | ((uint)seqN[1] << 16) | ((uint)seqN[2] << 8) | (uint)seqN[3];
			byte[] ackN = new byte[4];
			stream.Read(ackN, 0, 4);
			acknowledgmentN = ((uint)ackN[0] << 24) | ((uint)ackN[1] << 16) | ((uint)ackN[2] << 8) | (uint)ackN[3];
			int __chtmp_dataOffsetAndReserved = stream.ReadByte();
			const int bitMask_dataOffset = 240;
			// Mask 240 keeps the upper nibble: byte 0x50 gives dataOffset 5, so IHL is 20 bytes
			// and no options follow.
			dataOffset = ((__chtmp_dataOffsetAndReserved & bitMask_dataOffset) >> 4);
			const int bitMask_reserved = 14;
			int __reservedBits = ((__chtmp_dataOffsetAndReserved & bitMask_reserved) >> 1);
			// Nonzero reserved bits (mask 14, bits 1 to 3) stop parsing here. Flags, window,
			// checksum, options, packet ports, Info and child all stay at their defaults, while
			// dataOffset is already stored.
			if (__reservedBits != 0) return;
			if ((__chtmp_dataOffsetAndReserved & 1) == 1) __cb_ns = true;
			int __chtmp_flags = stream.ReadByte();
			// Each flag is one bit of byte 14, from CWR at 128 down to FIN at 1; for example, 0x12
			// sets ACK and SYN.
			if (((128 & __chtmp_flags) >> 7) == 1) __cb_cwr = true;
			if (((64 & __chtmp_flags) >> 6) == 1) __cb_ece = true;
			if (((32 & __chtmp_flags) >> 5) == 1) __cb_urg = true;
			if (((16 & __chtmp_flags) >> 4) == 1) __cb_ack = true;
			if (((8 & __chtmp_flags) >> 3) == 1) __cb_psh = true;
			if (((4 & __chtmp_flags) >> 2) == 1) __cb_rst = true;
			if (((2 & __chtmp_flags) >> 1) == 1) __cb_syn = true;
			if ((1 & __chtmp_flags) == 1) __cb_fin = true;
			byte[] window = new byte[2];
			stream.Read(window, 0, 2);
			windowSize = (window[0] << 8) | window[1];
			byte[] check = new byte[2];
			stream.Read(check, 0, 2);
			checksum = (check[0] << 8) | check[1];
			byte[] urgent = new byte[2];
			stream.Read(urgent, 0, 2);
			urgentPointer = (urgent[0] << 8) | urgent[1];
			// Options fill the header beyond its fixed 20 bytes: dataOffset 8 gives IHL 32 and 12
			// option bytes. When IHL is 20 or less nothing more is read, and the payload starts
			// right after the fixed fields.
			if (IHL > 20) {
				int lenH = IHL - 20;
				hOptions = new byte[lenH];
				stream.Read(hOptions, 0, lenH);
			}
			else {
				hOptions = new byte[0];
			}
			// Ports are given to the packet as local and remote ends, independent of direction.
			packet.LocalPort = Port;
			packet.RemotePort = RemotePort;
			string flags_info = GetFlagsInformation();
			string seq_info = "Seq=" + sequenceN;
			if (__cb_ack) seq_info += " Ack=" + acknowledgmentN;
			seq_info += " Win=" + windowSize;
			// The $07 and $08 prefixes are passed through as markup to whatever renders Info;
			// flags_info is empty when no flag is set.
			mainInformation = "$07" + ProtocolsInfo.GetSinglePortName(SourcePort, ProtocolType.TCP) + " > " + ProtocolsInfo.GetSinglePortName(DestinationPort, ProtocolType.TCP) + "$08" + flags_info + " $07" + seq_info;
			packet.Info = mainInformation;

			// Whatever remains after the header and options is payload; it is parsed into a child
			// only when at least one byte was read.
			int __restLength = (int)(stream.Length - stream.Position);
			byte[] rest = new byte[__restLength];
			int read = stream.Read(rest, 0, __restLength);
			if (read != 0) child = ProtocolsInfo.CreateAppropriateProtocolContent(ProtocolType.TCP, Port, RemotePort, packet, rest);
			// Info still equals mainInformation only when no child replaced it, and in that case
			// the packet's Protocol text gets the $02 prefix.
			if (packet.Info == mainInformation) packet.Protocol = "$02" + packet.Protocol;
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
		/// Maps the wire's source port onto storage: with LocalToRemote the source is the local
		/// end, otherwise the remote end. DestinationPort mirrors this, so the two always address
		/// different fields.
		/// </summary>
		public int SourcePort {
			get { return packet.Direction == Direction.LocalToRemote ? localPort : remotePort; }
			set { if (packet.Direction == Direction.LocalToRemote) localPort = value; else remotePort = value; }
		}
		public int DestinationPort {
			get { return packet.Direction == Direction.RemoteToLocal ? localPort : remotePort; }
			set { if (packet.Direction == Direction.RemoteToLocal) localPort = value; else remotePort = value; }
		}
		/// <summary>
		/// Header length in bytes from the 4-byte word count; a dataOffset of 0 gives 0, which
		/// makes CreateHeader return an empty array.
		/// </summary>
		public int IHL {
			get { return dataOffset * 4; }
		}
		/// <summary>
		/// Packs the nine control bits into one number, with NS as bit 8 down to FIN as bit 0; SYN
		/// plus ACK gives 2 + 16 = 18.
		/// </summary>
		public int Flags {
			get {
				int flagsNum = 0;
				flagsNum = flagsNum + ((__cb_ns ? 1 : 0) << 8);
				flagsNum = flagsNum + ((__cb_cwr ? 1 : 0) << 7);
				flagsNum = flagsNum + ((__cb_ece ? 1 : 0) << 6);
				flagsNum = flagsNum + ((__cb_urg ? 1 : 0) << 5);
				flagsNum = flagsNum + ((__cb_ack ? 1 : 0) << 4);
				flagsNum = flagsNum + ((__cb_psh ? 1 : 0) << 3);
				flagsNum = flagsNum + ((__cb_rst ? 1 : 0) << 2);
				flagsNum = flagsNum + ((__cb_syn ? 1 : 0) << 1);
				flagsNum = flagsNum + (__cb_fin ? 1 : 0);
				return flagsNum;
			}
		}
		#endregion Additional Properties
		#region Private Methods
		/// <summary>
		/// Serializes the current field values into a new IHL-byte array in wire order, big-endian.
		/// The MemoryStream wraps that fixed array, so writes go straight into it and cannot grow
		/// it.
		/// </summary>
		private byte[] CreateHeader() {
			byte[] temp = new byte[IHL];
			if (IHL == 0) return temp;
			Stream stream = new MemoryStream(temp);
			stream.Position = 0;
			byte[] srcPort = new byte[2];
			// Mask 65280 takes the high byte and 255 the low byte: port 443 becomes 0x01, 0xBB.
			srcPort[0] = (byte)((SourcePort & 65280) >> 8);
			srcPort[1] = (byte)(SourcePort & 255);
			stream.Write(srcPort, 0, srcPort.Length);
			byte[] dsPort = new byte[2];
			dsPort[0] = (byte)((DestinationPort & 65280) >> 8);
			dsPort[1] = (byte)(DestinationPort & 255);
			stream.Write(dsPort, 0, dsPort.Length);
			byte[] seqNum = new byte[4];
			seqNum[0] = (byte)((sequenceN & 4278190080U) >> 24);
			seqNum[1] = (byte)((sequenceN & 16711680U) >> 16);
			seqNum[2] = (byte)((sequenceN & 65280U) >> 8);
			seqNum[3] = (byte)(sequenceN & 255U);
			stream.Write(seqNum, 0, seqNum.Length);
			byte[] ackNum = new byte[4];
			ackNum[0] = (byte)((acknowledgmentN & 4278190080U) >> 24);
			ackNum[1] = (byte)((acknowledgmentN & 16711680U) >> 16);
			ackNum[2] = (byte)((acknowledgmentN & 65280U) >> 8);
			ackNum[3] = (byte)(acknowledgmentN & 255U);
			stream.Write(ackNum, 0, ackNum.Length);
			// Reserved bits are written as zero and NS goes back into the low bit; dataOffset 5
			// with NS set gives 0x51.
			byte __chtmp_dataOffsetAndReserved = (byte)(dataOffset << 4);
			byte __chsr = 0;
			if (__cb_ns) __chsr = 1;
			__chtmp_dataOffsetAndReserved |= __chsr;
			stream.WriteByte(__chtmp_dataOffsetAndReserved);
			byte __chtmp_flags = 0;
			// Only the low eight flag bits go into byte 14, since NS was already placed in byte
			// 13.
			__chtmp_flags = (byte)(Flags & 255);
			stream.WriteByte(__chtmp_flags);
			byte[] winSize = new byte[2];
			winSize[0] = (byte)((windowSize & 65280) >> 8);
			winSize[1] = (byte)(windowSize & 255);
			stream.Write(winSize, 0, winSize.Length);
			byte[] chcksm = new byte[2];
			chcksm[0] = (byte)((checksum & 65280) >> 8);
			chcksm[1] = (byte)(checksum & 255);
			stream.Write(chcksm, 0, chcksm.Length);
			byte[] urg = new byte[2];
			urg[0] = (byte)((urgentPointer & 65280) >> 8);
			urg[1] = (byte)(urgentPointer & 255);
			stream.Write(urg, 0, urg.Length);
			// Options are written only past the 20 fixed bytes, matching how the constructor read
			// them.
			if (IHL > 20) stream.Write(hOptions, 0, hOptions.Length);
			return temp;
		}
		/// <summary>
		/// Builds the bracketed flag list used in Info and in the detail view, in NS-to-FIN order
		/// with a leading space, such as " [ACK, SYN]". It returns an empty string when no flag is
		/// set.
		/// </summary>
		private string GetFlagsInformation() {
			string flags = "";
			IList<string> list = new List<string>();
			if (__cb_ns) list.Add("NS");
			if (__cb_cwr) list.Add("CWR");
			if (__cb_ece) list.Add("ECE");
			if (__cb_urg) list.Add("URG");
			if (__cb_ack) list.Add("ACK");
			if (__cb_psh) list.Add("PSH");
			if (__cb_rst) list.Add("RST");
			if (__cb_syn) list.Add("SYN");
			if (__cb_fin) list.Add("FIN");
			if (list.Count != 0) {
				foreach (string s in list) {
					if (flags != "") flags += ", ";
					flags += s;
				}
				flags = " [" + flags + "]";
			}
			return flags;
		}
		#endregion Private Methods
		#region Output Methods
		/// <summary>
		/// Produces the segment bytes: a freshly built header followed by the child's own Save
		/// output.
		/// </summary>
		public override byte[] Save() {
			byte[] rest = null;
			if (HasChild) rest = child.Save();
			byte[] result = null;
			// With a child the size is header plus child bytes. Otherwise the size falls back to
			// content.Length and only the header is written, so any bytes past IHL stay zero.
			if (HasChild && rest != null) {
				result = new byte[IHL + rest.Length];
			}
			else {
				result = new byte[content.Length];
			}
			Stream stream = new MemoryStream(result);
			stream.Position = 0;
			byte[] hdr = CreateHeader();
			stream.Write(hdr, 0, hdr.Length);
			if (HasChild && rest != null) {
				stream.Write(rest, 0, rest.Length);
			}
			return result;
		}
		#endregion Output Methods
		#region Override Methods
		/// <summary>
		/// Every replacement value is computed from the original fields first, and only then
		/// written back, so each rule sees unmodified input.
		/// </summary>
		public override void Anonymize() {
			int __localPortNew = 0;
			int __remotePortNew = 0;
			int __sourcePortNew = 0;
			int __destinationPortNew = 0;
			object __sequenceNewObj = null;
			object __acknowledgmentNewObj = null;
			object __flagsNewObj = null;
			object __windowSizeNewObj = null;
			object __urgentPointerNewObj = null;
			object __headerOptionsNewObj = null;
			Anonymizator _anonymizator = new Anonymizator();
			// Each port rule's Run yields a candidate. Its mask rule then combines the original
			// and the candidate as two-byte arrays through Proceed to give the final port.
			__localPortNew = packet.AnonSettings.TCP.Local.Run(Port);
			__remotePortNew = packet.AnonSettings.TCP.Remote.Run(RemotePort);
			__sourcePortNew = packet.AnonSettings.TCP.Source.Run(SourcePort);
			__destinationPortNew = packet.AnonSettings.TCP.Destination.Run(DestinationPort);
			__localPortNew = GeneralExt.ConvertToPortNumber(packet.AnonSettings.TCP.Local_Mask.Proceed(GeneralExt.ConvertPortNumberToBytesArray(Port), GeneralExt.ConvertPortNumberToBytesArray(__localPortNew)));
			__remotePortNew = GeneralExt.ConvertToPortNumber(packet.AnonSettings.TCP.Remote_Mask.Proceed(GeneralExt.ConvertPortNumberToBytesArray(RemotePort), GeneralExt.ConvertPortNumberToBytesArray(__remotePortNew)));
			__sourcePortNew = GeneralExt.ConvertToPortNumber(packet.AnonSettings.TCP.Source_Mask.Proceed(GeneralExt.ConvertPortNumberToBytesArray(SourcePort), GeneralExt.ConvertPortNumberToBytesArray(__sourcePortNew)));
			__destinationPortNew = GeneralExt.ConvertToPortNumber(packet.AnonSettings.TCP.Destination_Mask.Proceed(GeneralExt.ConvertPortNumberToBytesArray(DestinationPort), GeneralExt.ConvertPortNumberToBytesArray(__destinationPortNew)));

			// AnonMap hands back its result boxed through an out object; the AnonimizatorInput
			// value gives the field's width, DWORD for these 32-bit numbers and WORD for the
			// 16-bit ones below.
			_anonymizator.AnonMap(sequenceN, out __sequenceNewObj, packet.AnonSettings.TCP.SequenceNumber, packet.AnonSettings.TCP.SequenceNumber_ReplaceWith, AnonimizatorInput.DWORD);
			_anonymizator.AnonMap(acknowledgmentN, out __acknowledgmentNewObj, packet.AnonSettings.TCP.AcknowledgmentNumber,
				packet.AnonSettings.TCP.AcknowledgmentNumber_ReplaceWith, AnonimizatorInput.DWORD);

			// Flags are anonymized as one 9-bit value, built the same way as the Flags property;
			// SYN alone is 2.
			int __flags = ((__cb_ns ? 1 : 0) << 8) + ((__cb_cwr ? 1 : 0) << 7) + ((__cb_ece ? 1 : 0) << 6) + ((__cb_urg ? 1 : 0) << 5) +
						   ((__cb_ack ? 1 : 0) << 4) + ((__cb_psh ? 1 : 0) << 3) + ((__cb_rst ? 1 : 0) << 2) + ((__cb_syn ? 1 : 0) << 1) + (__cb_fin ? 1 : 0);

			_anonymizator.AnonMap(__flags, out __flagsNewObj, packet.AnonSettings.TCP.Flags, packet.AnonSettings.TCP.Flags_ReplaceWith, AnonimizatorInput.WORD);

			_anonymizator.AnonMap(windowSize, out __windowSizeNewObj, packet.AnonSettings.TCP.WindowSize,
				packet.AnonSettings.TCP.WindowSize_ReplaceWith, AnonimizatorInput.WORD);

			_anonymizator.AnonMap(urgentPointer, out __urgentPointerNewObj, packet.AnonSettings.TCP.UrgentPointer,
				packet.AnonSettings.TCP.UrgentPointer_ReplaceWith, AnonimizatorInput.WORD);

			_anonymizator.AnonMap(hOptions, out __headerOptionsNewObj, packet.AnonSettings.TCP.HeaderOptions,
				packet.AnonSettings.TCP.HeaderOptions_ReplaceWith, hOptions.Length);

			// Ports are replaced by their masked values only when a rule is set. The
			// source/destination block runs afterwards and, through packet.Direction, overrides the
			// same two fields.
			if ((!packet.AnonSettings.TCP.Local.IsEmpty) || (!packet.AnonSettings.TCP.Remote.IsEmpty)) {
				Port = __localPortNew;
				RemotePort = __remotePortNew;
			}

			if ((!packet.AnonSettings.TCP.Source.IsEmpty) || (!packet.AnonSettings.TCP.Destination.IsEmpty)) {
				SourcePort = __sourcePortNew;
				DestinationPort = __destinationPortNew;
			}

			// These are unboxing casts, so each AnonMap result must be a boxed value of exactly
			// the field's type, uint here and int below, or an InvalidCastException is thrown.
			sequenceN = (uint)__sequenceNewObj;
			acknowledgmentN = (uint)__acknowledgmentNewObj;
			__flags = (int)__flagsNewObj;
			// The anonymized number is unpacked bit by bit into the nine flags; any bits above bit
			// 8 are ignored.
			__cb_ns = ((__flags & 256) >> 8) == 1;
			__cb_cwr = ((__flags & 128) >> 7) == 1;
			__cb_ece = ((__flags & 64) >> 6) == 1;
			__cb_urg = ((__flags & 32) >> 5) == 1;
			__cb_ack = ((__flags & 16) >> 4) == 1;
			__cb_psh = ((__flags & 8) >> 3) == 1;
			__cb_rst = ((__flags & 4) >> 2) == 1;
			__cb_syn = ((__flags & 2) >> 1) == 1;
			__cb_fin = (__flags & 1) == 1;
			windowSize = (int)__windowSizeNewObj;
			urgentPointer = (int)__urgentPointerNewObj;
			hOptions = (byte[])__headerOptionsNewObj;

			if (HasChild) {
				// Standard content hands anonymization to the child protocol itself and ends here,
				// keeping the child's parsed structure.
				if (packet.AnonSettings.TCP.Content == AnonContentType.Standard) {
					child.Anonymize();
					return;
				}

				// Any other content type treats the child's saved bytes as one opaque block. The
				// child is then replaced by a plain Protocol over the anonymized bytes, so its
				// parsed fields are not kept.
				byte[] hold = child.Save();
				object holdObject;
				_anonymizator.AnonMap(hold, out holdObject, GeneralExt.ConvertToAnonymizationType(packet.AnonSettings.TCP.Content), packet.AnonSettings.TCP.Content_ReplaceWith, hold.Length);
				hold = (byte[])holdObject;
				child = new Protocol(hold, packet);
			}
		}
		/// <summary>
		/// Returns a three-item list. The first item is a dictionary tree of display lines: the
		/// summary, then the field lines, with per-flag lines under Flags. The second is a parallel
		/// tree of 1-based byte ranges as Points, start in X and end in Y. The third is the short
		/// name.
		/// </summary>
		public override object GetFullInformation() {
			IList<object> res = new List<object>();
			IDictionary<string, object> first = new Dictionary<string, object>();
			IList<KeyValuePair<System.Drawing.Point, object>> second = new List<KeyValuePair<System.Drawing.Point, object>>();
			IList<string> third = new List<string>();
			res.Add(first);
			res.Add(second);
			res.Add(third);
			// A port is shown by the name GetPortName finds, or by its number when the name is
			// empty; the number is always repeated in parentheses.
			string str1 = "Transmission Control Protocol, Src Port: " + ((ProtocolsInfo.GetPortName(SourcePort, ProtocolType.TCP) == "") ?
				SourcePort.ToString() : ProtocolsInfo.GetPortName(SourcePort, ProtocolType.TCP)) + " (" + SourcePort + "), Dst Port: " + ((ProtocolsInfo.GetPortName
				(DestinationPort, ProtocolType.TCP) == "") ? DestinationPort.ToString() : ProtocolsInfo.GetPortName(DestinationPort, ProtocolType.TCP)) + " ("
				+ DestinationPort + "), Seq: " + sequenceN + ", Ack: " + acknowledgmentN;
			if (HasChild) str1 += ", Len: " + child.TotalLength;
			string str2 = "Source Port: " + ((ProtocolsInfo.GetPortName(SourcePort, ProtocolType.TCP) == "") ? SourcePort.ToString() :
				ProtocolsInfo.GetPortName(SourcePort, ProtocolType.TCP)) + " (" + SourcePort + ")";
			string str3 = "Destination Port: " + ((ProtocolsInfo.GetPortName(DestinationPort, ProtocolType.TCP) ==
				"") ? DestinationPort.ToString() : ProtocolsInfo.GetPortName(DestinationPort, ProtocolType.TCP)) +
				" (" + DestinationPort + ")";
			string str4 = "Sequence number: " + sequenceN;
			string str5 = "Acknowledgment number: " + acknowledgmentN;
			string str6 = "Header length: " + GeneralExt.ByteSize(IHL);
			// Flags are split into three hex nibbles so the value always prints as three digits:
			// 18 gives 0, 1 and 2, and the text 0x012.
			int __flagsPart1 = (Flags & 3840) >> 8;
			int __flagsPart2 = (Flags & 240) >> 4;
			int __flagsPart3 = (Flags & 15);
			string str7 = "Flags: 0x" + __flagsPart1.ToString("X") + __flagsPart2.ToString("X") + __flagsPart3.ToString("X");
			str7 += "" + GetFlagsInformation();
			// Holds the ten per-bit lines that sit under the Flags line in the tree.
			IDictionary<string, object> TCPSubFlags = new Dictionary<string, object>();
			string str7_1 = "000. .... .... = Reserved : Not set";
			string str7_2 = "..." + (__cb_ns ? "1" : "0") + " .... .... = Nonce: " + ((__cb_ns) ? "Set" : "Not set");
			string str7_3 = ".... " + (__cb_cwr ? "1" : "0") + "... .... = Congestion Window Reduced (CWR): " + ((__cb_cwr) ? "Set" : "Not set");
			string str7_4 = ".... ." + (__cb_ece ? "1" : "0") + ".. .... = ECN-Echo: " + ((__cb_ece) ? "Set" : "Not set");
			string str7_5 = ".... .." + (__cb_urg ? "1" : "0") + ". .... = Urgent: " + ((__cb_urg) ? "Set" : "Not set");
			string str7_6 = ".... ..." + (__cb_ack ? "1" : "0") + " .... = Acknowledgment: " + ((__cb_ack) ? "Set" : "Not set");
			string str7_7 = ".... .... " + (__cb_psh ? "1" : "0") + "... = Push: " + ((__cb_psh) ? "Set" : "Not set");
			string str7_8 = ".... .... ." + (__cb_rst ? "1" : "0") + ".. = Reset: " + ((__cb_rst) ? "Set" : "Not set");
			string str7_9 = ".... .... .." + (__cb_syn ? "1" : "0") + ". = Syn: " + ((__cb_syn) ? "Set" : "Not set");
			string str7_10 = ".... .... ..." + (__cb_fin ? "1" : "0") + " = Fin: " + ((__cb_fin) ? "Set" : "Not set");
			TCPSubFlags.Add(str7_1, null);
			TCPSubFlags.Add(str7_2, null);
			TCPSubFlags.Add(str7_3, null);
			TCPSubFlags.Add(str7_4, null);
			TCPSubFlags.Add(str7_5, null);
			TCPSubFlags.Add(str7_6, null);
			TCPSubFlags.Add(str7_7, null);
			TCPSubFlags.Add(str7_8, null);
			TCPSubFlags.Add(str7_9, null);
			TCPSubFlags.Add(str7_10, null);
			string str8 = "Window size: " + windowSize;
			string chksumValue = "";
			string chksumVerify = "[Verification Not Implemented Yet]";
			// Each checksum byte is formatted as hex and padded to two digits, so 0x0A05 prints as
			// 0x0A05 rather than 0xA5.
			int ht2 = (checksum & 65280) >> 8;
			int ht1 = (checksum & 255);
			string ht3_2 = string.Format("{0:X}", ht2);
			if (ht3_2.Length == 1) ht3_2 = "0" + ht3_2;
			string ht3_1 = string.Format("{0:X}", ht1);
			if (ht3_1.Length == 1) ht3_1 = "0" + ht3_1;
			chksumValue = "0x" + ht3_2 + ht3_1;
			string str9 = "Checksum: " + chksumValue + " " + chksumVerify;
			string str10 = "Options: (" + GeneralExt.ByteSize(hOptions.Length) + ")";
			IDictionary<string, object> Specific = new Dictionary<string, object>();
			Specific.Add(str2, null);
			Specific.Add(str3, null);
			Specific.Add(str4, null);
			Specific.Add(str5, null);
			Specific.Add(str6, null);
			Specific.Add(str7, TCPSubFlags);
			Specific.Add(str8, null);
			Specific.Add(str9, null);
			Specific.Add(str10, null);
			first.Add(str1, Specific);
			// The ranges follow the order of the lines in Specific: ports, sequence,
			// acknowledgment, the data-offset byte 13, flags over bytes 13 and 14, window,
			// checksum and options.
			System.Drawing.Point firstRECT = new System.Drawing.Point(1, IHL);
			System.Drawing.Point firstRECTsecond1 = new System.Drawing.Point(1, 2);
			System.Drawing.Point firstRECTsecond2 = new System.Drawing.Point(3, 4);
			System.Drawing.Point firstRECTsecond3 = new System.Drawing.Point(5, 8);
			System.Drawing.Point firstRECTsecond4 = new System.Drawing.Point(9, 12);
			System.Drawing.Point firstRECTsecond5 = new System.Drawing.Point(13, 13);
			System.Drawing.Point firstRECTsecond6 = new System.Drawing.Point(13, 14);
			// Ten sub-ranges, one per flag line: the reserved and nonce lines point at byte 13,
			// and the other eight at byte 14.
			IList<KeyValuePair<System.Drawing.Point, object>> firstRECTsecond6list = new List<KeyValuePair<System.Drawing.Point, object>>();
			System.Drawing.Point firstRECTsecond6ssecond = new System.Drawing.Point(13, 13);
			System.Drawing.Point firstRECTsecond6ssecond2 = new System.Drawing.Point(14, 14);
			for (int i = 1; i <= 2; i++) {
				firstRECTsecond6list.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond6ssecond, null));
			}
			for (int i = 1; i <= 8; i++) {
				firstRECTsecond6list.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond6ssecond2, null));
			}
			System.Drawing.Point firstRECTsecond7 = new System.Drawing.Point(15, 16);
			System.Drawing.Point firstRECTsecond9 = new System.Drawing.Point(17, 18);
			System.Drawing.Point firstRECTsecond10 = new System.Drawing.Point(19, 19 + hOptions.Length - 1);
			IList<KeyValuePair<System.Drawing.Point, object>> firstRECTsecondlist = new List<KeyValuePair<System.Drawing.Point, object>>();
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond1, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond2, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond3, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond4, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond5, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond6, firstRECTsecond6list));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond7, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond9, null));
			firstRECTsecondlist.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECTsecond10, null));
			second.Add(new KeyValuePair<System.Drawing.Point, object>(firstRECT, firstRECTsecondlist));
			third.Add(shortName);
			return res;
		}
		#endregion Override Methods
	}
}
