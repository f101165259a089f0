/*
 * Parses an IPv6 header whose next-header value announces no further protocol, and sets the
 * packet's info and protocol number. Bytes left after ParseAddresses are kept raw, with no child
 * created.
 */
using System.IO;

namespace PacMap.Protocols {
	public class IPv6_NoNextHeader : IPv6_template {
		private byte[] data;
		private ProtocolType protocol = ProtocolType.IPv6_NoNxt;
		#region Constructor
		public IPv6_NoNextHeader(byte[] input, Packet.Packet owner) : base(input, owner) {
			shortName = "IPv6 No Next Header";
			Stream stream = new MemoryStream(input);
			packet.Info = "$01" + shortName;
			packet.ProtocolNo = ProtocolsInfo.GetProtocolNo(protocol);
			ParseAddresses(stream);
			int __restLength = (int)(stream.Length - stream.Position);
			byte[] rest = new byte[__restLength];
			int read = stream.Read(rest, 0, __restLength);
			// With no bytes left, data stays null.
			if (read == 0) return;
			data = rest;
		}
		#endregion Constructor
	}
}
