/*
 * An exception type that adds nothing beyond a parameterless constructor and a message
 * constructor.
 */
using System;

namespace PacMap.Packet.Exceptions
{
    [Serializable]
    public class PacketPackagerNotCorrectException : Exception
    {
        public PacketPackagerNotCorrectException() { }
        public PacketPackagerNotCorrectException(string message) : base(message) { }
    }
}
