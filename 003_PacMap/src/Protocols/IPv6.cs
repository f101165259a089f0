using System.IO;
using PacMap.General;

namespace PacMap.Protocols
{
    public class IPv6:Protocol
    {
        private int trafficClass;
        private int flowLabel;
        private int payloadLength;
        private ProtocolType nextHeaderProtocol;
        private int hopLimit;

        public IPv6(byte[] input, Packet.Packet owner)
            : base(input, owner)
        {
            shortName = "IPv6";

            Stream s = new MemoryStream(input);
            
            byte[] versionAndClass = new byte[2];
            s.Read(versionAndClass, 0, 2);
            // Keeps the low nibble of the first byte and the high nibble of the second, for
            // example bytes 0x6A,0xB3 give 0xAB.
            trafficClass = ((versionAndClass[0] << 8 | versionAndClass[1])&((15 << 8) + 240)) >> 4;
            byte[] flowLabelBytes = new byte[2];
            s.Read(flowLabelBytes, 0, 2);
            // The flow label is 20 bits: the low nibble of byte 1 then bytes 2 and 3, for example
            // 0x3,0x12,0x34 give 0x31234.
            flowLabel = (versionAndClass[1] & 15) << 16 | flowLabelBytes[0] << 8 | flowLabelBytes[1];
            byte[] payloadLengthBytes = new byte[2];
            s.Read(payloadLengthBytes, 0, 2);
            payloadLength = payloadLengthBytes[0] << 8 | payloadLengthBytes[1];

            // The leading $09 is a colour code for console output; ToString strips such codes
            // through CleanColors.
            packet.Protocol = "$09IPv6";

            int nextHeader = s.ReadByte();
            // The byte from the stream indexes the table directly, so a value of -1 at end of
            // stream would be out of range.
            nextHeaderProtocol = ProtocolsInfo.ProtocolsNo[nextHeader];
            hopLimit = s.ReadByte();
            
            // Everything after the fixed header bytes read so far is handed to the child layer.
            int restLength = (int)(s.Length - s.Position);
            byte[] rest = new byte[restLength];
            s.Read(rest, 0, restLength);
            int workingNo = ProtocolsInfo.GetProtocolNo(nextHeaderProtocol);
           
            if (workingNo <= 44)
            {
                switch(workingNo)
                {
                    case(0): /* hop by hop */
                         break;
                    case(43): /* routing header */
                         break;
                    case(44): /* fragment header - IP/v4 or IP/v6 */
                         break;
                    default:
                    break;
                }
            }
            
            // Only value 59 creates a child here; other next headers leave HasChild false.
            switch(workingNo)
            {
                case(50): /* encapsulating security payload - IP/v4 or IP/v6 */
                     break;
                case(51): /* authentication header - IP/v4 or IP/v6 */
                     break;
                case(59): /* no next header - IP/v4 or IP/v6 */
                     { 
                         child = new IPv6_NoNextHeader(rest, packet);
                     }
                     break;
                case(60): /* destiation options - IP/v4 or IP/v6 */
                     break;
                case(135): /* IP Mobility Header - IP/v4 or IP/v6 */
                     break;
            }                      
        }
    }
}
