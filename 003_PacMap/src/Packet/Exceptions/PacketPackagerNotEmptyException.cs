/*
 * Exception type raised when a file load is attempted on a packet packager that already holds
 * content.
 */
using System;

namespace PacMap.Packet.Exceptions
{
    [Serializable]
    public class PacketPackagerNotEmptyException : Exception
    {
        public PacketPackagerNotEmptyException() { }
        public PacketPackagerNotEmptyException(string message) : base(message) { }
    }
}
