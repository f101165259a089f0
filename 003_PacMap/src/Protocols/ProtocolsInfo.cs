using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PacMap.Protocols
{
    /// <summary>
    /// Numbers and names of the IP protocols and of the TCP/UDP ports, and the choice of a payload's layer.
    /// </summary>
    public static class ProtocolsInfo
    {
        private const int HttpPort = 80;

        /// <summary>
        /// IP protocol number to protocol.
        /// </summary>
        public static readonly IDictionary<int, ProtocolType> ProtocolsNo =
            Enum.GetValues(typeof(ProtocolType)).Cast<ProtocolType>().ToDictionary(item => (int)item);

        /// <summary>
        /// Service names by "port/tcp" or "port/udp", read from the Ports resource: one "name port/protocol" a line.
        /// </summary>
        private static readonly IDictionary<string, string> portNames = ReadPortNames();

        private static IDictionary<string, string> ReadPortNames()
        {
            var names = new Dictionary<string, string>();
            using (var reader = new StreamReader(new MemoryStream(Properties.Resources.Ports), Encoding.ASCII))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2 && !names.ContainsKey(parts[1])) names[parts[1]] = parts[0];
                }
            }
            return names;
        }

        public static int GetProtocolNo(ProtocolType protocol)
        {
            return ProtocolsNo.First(item => item.Value == protocol).Key;
        }

        /// <summary>
        /// The service name of a TCP or UDP port, "" when unknown.
        /// </summary>
        public static string GetPortName(int port, ProtocolType protocol)
        {
            string name;
            return portNames.TryGetValue(port + "/" + protocol.ToString().ToLower(), out name) ? name : "";
        }

        /// <summary>
        /// The service name of a port when known, else its number.
        /// </summary>
        public static string GetSinglePortName(int port, ProtocolType protocol)
        {
            string name = GetPortName(port, protocol);
            return name == "" ? port.ToString() : name;
        }

        /// <summary>
        /// The child layer of a payload: TCP or UDP under IP (which knows no ports yet), HTTP under TCP
        /// on the HTTP port, else a plain Protocol that keeps the bytes.
        /// </summary>
        public static Protocol CreateAppropriateProtocolContent(ProtocolType type, int port, int remotePort, Packet.Packet packet, byte[] content)
        {
            if (port == 0 && remotePort == 0 && type == ProtocolType.TCP) return new TCP(content, packet);
            if (port == 0 && remotePort == 0 && type == ProtocolType.UDP) return new UDP(content, packet);
            if (type == ProtocolType.TCP && (port == HttpPort || remotePort == HttpPort)) return new HTTP(content, packet);
            return new Protocol(content, packet);
        }
    }
}
