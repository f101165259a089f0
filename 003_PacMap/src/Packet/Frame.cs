/*
 * Wraps a raw record header and exposes the captured and original lengths stored in it as
 * little-endian 16-bit values at bytes 8–9 and 12–13. ChangeFrameLengthInformation changes the
 * sizes, and Save writes them back into a copy of the bytes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PacMap.General;
using System.Security.Cryptography;

using PacMap.Protocols;

using PacMap.Packet;

namespace PacMap.Packet
{
    public class Frame
    {
        private byte[] originalData;
        private int originalPacketSize;
        private int capturedPacketSize;

        public Frame(byte[] input)
        {
            // Low byte first: input[8]=0x3C and input[9]=0x01 give 0x013C = 316. The input needs
            // at least 14 bytes.
            capturedPacketSize = (input[9] << 8) + input[8];
            originalPacketSize = (input[13] << 8) + input[12];
            originalData = input;
        }

        public int OriginalPacketSize
        {
            get
            {
                return originalPacketSize;
            }
        }

        public int CapturedPacketSize
        {
            get
            {
                return capturedPacketSize;
            }
        }

        /// <summary>
        /// Copies the original bytes and patches only the four length bytes; sizes above 65535 lose
        /// their upper bits.
        /// </summary>
        public Byte[] Save()
        {
            IList<Byte> convList = originalData.ToList();

            convList[9] = (byte)((capturedPacketSize & 0xFF00) >> 8);
            convList[8] = (byte)(capturedPacketSize & 0xFF);
            convList[13] = (byte)((originalPacketSize & 0xFF00) >> 8);
            convList[12] = (byte)(originalPacketSize & 0xFF);

            return convList.ToArray();
        }

        /// <summary>
        /// When the two stored sizes are equal, both are replaced. Otherwise only the captured size
        /// changes and the original size is kept.
        /// </summary>
        public void ChangeFrameLengthInformation(Int32 originalSize, Int32 capturedSize)
        {
            if (originalPacketSize == capturedPacketSize)
            {
                originalPacketSize = originalSize;
                capturedPacketSize = capturedSize;
                return;
            }

            capturedPacketSize = capturedSize;
 
            return;
        }
    }
}
