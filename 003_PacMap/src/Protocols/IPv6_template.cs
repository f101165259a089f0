/*
 * Base for protocol parsers that carry a 16-byte source and destination address; it reads both
 * from a stream and exposes them as strings. ParseAddresses must run before Source, Destination,
 * Local or Remote hold real addresses. Local and Remote pick one of the two addresses by the
 * owning packet's direction.
 */
using System;
using System.IO;
using PacMap.General;
using PacMap.Packet;

namespace PacMap.Protocols
{
    public class IPv6_template: Protocol
    {
        protected Byte[] source = new Byte[16];
        protected Byte[] destination = new Byte[16];

        public IPv6_template(Byte[] input, PacMap.Packet.Packet owner) : base(input, owner)
        {
        }

        public String Source
        {
            get { return source.ConvertIPv6ToString(); }
        }

        public String Destination
        {
            get { return destination.ConvertIPv6ToString(); }
        }

        public String Local
        {
            get
            {
                if (packet.Direction == Direction.LocalToRemote) return Source;
                return Destination;
            }
        }

        public String Remote
        {
            get
            {
                if (packet.Direction == Direction.RemoteToLocal) return Source;
                return Destination;
            }
        }

        protected void ParseAddresses(Stream stream)
        {
            // Reads the source and then the destination, so the stream must be positioned at the
            // source address.
            stream.Read(this.source, 0, 16);
            stream.Read(this.destination, 0, 16);

            // Also copies the text forms into the owning packet.
            packet.IPSource = this.Source;
            packet.IPDestination = this.Destination;
        }
    }
}
