/*
 * Exception type with an optional message; it defines nothing beyond its two constructors.
 */
using System;

namespace PacMap.Packet.Exceptions
{
    [Serializable()]
    public class PacketPackagerCrossThreadsException : Exception
    {
        public PacketPackagerCrossThreadsException () { }
	    public PacketPackagerCrossThreadsException (string message) : base (message) { }
    }
}
