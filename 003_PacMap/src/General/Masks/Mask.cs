using System;
using System.Collections.Generic;
using System.Linq;

using PacMap.General;

namespace PacMap.General.Masks
{
    /// <summary>
    ///  Mask changes some bits in the processed string indicated by mask with some other bits
    /// </summary>
    public abstract class Mask
    {
        protected bool isCorrect;
        protected bool isEmpty;
        protected Int32 length;
        protected Byte[] mask;

        /// <summary>
        ///  Type of the mask: hexadecimal or binary
        /// </summary>
        public enum MaskEnum { Hex, Bin };
        private MaskEnum type;

        protected string lastError;

        /// <summary>
        /// Create empty mask
        /// </summary>
        public Mask()
        {
            isCorrect = true;
            isEmpty = true;
        }

        /// <summary>
        ///  Create new mask according to presented parameters
        /// </summary>
        /// <param name="byteLength"> Byte Length</param>
        /// <param name="maskType"> Mask type (hex or binary)</param>
        /// <param name="maskedString"> mask string itself</param>
        public Mask(Int32 byteLength, MaskEnum maskType, string maskedString)
        {
            // Only Hex and Bin set reqLength; any other value leaves it at zero, so only an empty
            // mask string gets past the length check.
            length = byteLength;
            type = maskType;

            Int32 reqLength = 0;
            if (type == MaskEnum.Hex)
            {
                reqLength = length * 2;
            }
            if (type == MaskEnum.Bin)
            {
                reqLength = length * 8;
            }

            // The mask string must cover exactly byteLength bytes: two hex digits or eight binary
            // digits per byte, e.g. a byte length of 2 needs "00FF" or sixteen 0/1 characters.
            if (maskedString.Length != reqLength)
            {
                lastError = "Bad Mask Length";
                return;
            }

            if (type == MaskEnum.Hex)
            {
                mask = GeneralExt.ConvertHexStringToBytesArray(maskedString);
            }

            if (type == MaskEnum.Bin)
            {
                bool foundWrongChar =
                    maskedString.Any(item => item != '1' && item != '0');

                // Any character other than '0' or '1' stops the constructor here with no lastError
                // set.
                if (foundWrongChar) { return; }

                IList<byte> bytesList = new List<byte>();

                // Every group of eight characters becomes one byte, most significant bit first,
                // e.g. "10000001" gives 0x81.
                for (Int32 i = 1; i <= maskedString.Length / 8; i++)                
                {                    
                    Byte binNumbByte = 0;
                    Int32 binNumbBitsBegin = (i - 1) * 8;
                    Int32 ctemp = 0;
                    for (Int32 j = 1; j <= 8; j++)
                    {
                        Int32.TryParse(maskedString[binNumbBitsBegin + j - 1].ToString(), out ctemp);
                        binNumbByte = (byte)(binNumbByte | ((Byte)ctemp << (8 - j)));
                    }
                    bytesList.Add(binNumbByte);
                }
                mask = bytesList.ToArray();
            }
            // isEmpty keeps its default of false, so a mask built here is applied by Proceed.
            isCorrect = true;
        }

        /// <summary>
        ///  Check if the Mask is Empty
        /// </summary>
        public bool IsEmpty
        {
            get { return isEmpty; }
        }
        /// <summary>
        ///  Check if the Mask is Correct
        /// </summary>
        public bool IsCorrect
        {
            get { return isCorrect; }
        }
        /// <summary>
        ///  Returns mask length
        /// </summary>
        public int Length
        {
            // This reads the mask array, which a constructor only sets when parsing gets that far.
            get { return mask.Length; }
        }
        /// <summary>
        ///  Returns last error in mask processing
        /// </summary>
        public string LastError
        {
            get
            {
                if (lastError == null)
                { return ""; }
                return lastError;
            }
        }

        /// <summary>
        ///  Returns masked string
        /// </summary>
        /// <param name="original">Original string</param>
        /// <param name="anonmapped">Anonymously mapped string</param>
        /// <returns>Masked String</returns>
        public virtual Byte[] Proceed(Byte[] original, Byte[] anonmapped)
        {
            // With an empty mask or arrays of unequal length the original value comes back
            // unchanged.
            if (this.IsEmpty || (original.Length != anonmapped.Length) || (original.Length != mask.Length))
            {
                return original;
            }

            Byte[] resultMaskedString = new byte[this.mask.Length];

            Byte[] maskNeg = new byte[this.mask.Length];

            // maskNeg holds the bits that come from the anonymised value.
            for (Int32 i = 1; i <= this.mask.Length; i++)
            {
                maskNeg[i - 1] = (Byte)(~this.mask[i - 1] & 0xFF); 
            }

            // A 1 bit in the mask keeps the original bit and a 0 bit takes the anonymised bit,
            // e.g. mask 0xF0, original 0xAB and anonymised 0x12 give 0xA2.
            for (Int32 i = 1; i <= this.mask.Length; i++)
            {
                resultMaskedString[i - 1] = 
                   (Byte)((this.mask[i - 1] & original[i - 1]) | (maskNeg[i - 1] & anonmapped[i - 1]));
            }


            return resultMaskedString;
        }

        /// <summary>
        ///  Textual representation of the mask object
        /// </summary>
        /// <returns>Mask description</returns>
        public override string ToString()
        {
            if (!IsCorrect)
            {
                return "badmask";
            }

            if (IsEmpty)
            {
                return "none";
            }


            string retVal = "";
            string bytestring;
            if (type == MaskEnum.Hex)
            {
                retVal = retVal + "0x";
                foreach (Byte b in mask)
                {
                    // "{0:X}" drops the leading zero, so bytes below 0x10 get one added back to
                    // keep two characters per byte.
                    bytestring = String.Format("{0:X}", b);
                    if (bytestring.Length == 1)
                    {
                        bytestring = "0" + bytestring;
                    }
                    retVal = retVal + bytestring;
                }
            }
            if (type == MaskEnum.Bin)
            {
                foreach (Byte b in mask)
                {
                    bytestring = "";
                    IList<Int32> bitsBuf = new List<Int32> { 0, 0, 0, 0, 0, 0, 0, 0 };
                    Int32 con = 0x80;
                    for (Int32 i = 1; i <= 8; i++)
                    {
                        // Each mask bit is moved down to bit 0 and compared with 1, so the bits
                        // are written most significant first.
                        if (((b & (con >> (i - 1))) >> (8 - i)) == 1)
                        {
                            bitsBuf[i - 1] = 1;
                        }
                        bytestring += bitsBuf[i - 1].ToString();
                    }
                    retVal += bytestring;
                }
                // The trailing "b" and the leading "0x" give the forms that ParseBinHex reads
                // back.
                retVal += "b";
            }



            return retVal;
        }

        /// <summary>
        /// Verify if command is Hex or Bin command and parse it, returns whether string 
        /// is Hex or Bin command
        /// </summary>
        /// <param name="input">Input command string</param>
        /// <param name="lng">output length</param>
        /// <param name="mskType">output mask type</param>
        /// <param name="mskString">output mask</param>
        /// <returns>True if string is Hex or Bin</returns>
        protected static bool ParseBinHex(String input, out Int32 lng, out MaskEnum mskType, out String mskString)
        {
            MaskEnum msktype = MaskEnum.Hex;
            String mask = "";
            Int32 length = 0;
            bool foundBinhex = false;

            // "0x" needs at least one character after it to count as a hex mask.
            if (input.Length > 2)
            {

                string firstchars = input.Substring(0, 2);
                if (firstchars == "0x")
                {
                    foundBinhex = true;
                    msktype = MaskEnum.Hex;
                    mask = input.Substring(2, input.Length - 2);
                    // An odd count of hex digits rounds the byte length down, so the Mask
                    // constructor's length check then sets "Bad Mask Length".
                    length = mask.Length / 2;
                }
            }

            // This check runs only when the hex check found nothing, so a hex mask ending in the
            // digit "b" stays hex.
            if (!foundBinhex && input.Length > 1)
            {
                string lastchar = input.Substring(input.Length - 1, 1);
                if (lastchar == "b")
                {
                    foundBinhex = true;
                    msktype = MaskEnum.Bin;
                    mask = input.Substring(0, input.Length - 1);
                    length = mask.Length / 8;
                }
            }

            if (foundBinhex)
            {
                lng = length;
                mskType = msktype;
                mskString = mask;
            }
            else
            {
                lng = 0;
                mskType = MaskEnum.Hex;
                mskString = "";
            }


            return foundBinhex;
        }
    }
}
