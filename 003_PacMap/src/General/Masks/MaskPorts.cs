using System;
using System.Linq;

namespace PacMap.General.Masks
{
    /// <summary>
    ///  MaskPorts extends behaviour of the mask changing
    ///  it supports port decomposition for port specific
    ///  masking
    /// </summary>
    public class MaskPorts : Mask
    {
        private bool isSpecialized;

        /// <summary>
        ///  Create Port Mask with default values
        /// </summary>
        public MaskPorts()
            : base()
        {
        }

        /// <summary>
        ///  Create Port Mask based on specified values and mask type
        /// </summary>
        /// <param name="byteLength">Byte length</param>
        /// <param name="maskType">Mask type (Hex or Bin)</param>
        /// <param name="maskedString">Mask</param>
        public MaskPorts(Int32 byteLength, MaskEnum maskType, string maskedString)
            : base(byteLength, maskType, maskedString)
        {
        }

        /// <summary>
        ///  Create Port Mask string, which have string reprentation of specialized masking
        ///  e.g. XXXXX or --X---- instead of 0x0000FF
        /// </summary>
        /// <param name="input">Port mask specialized reprentation</param>
        public MaskPorts(String input)
        {
            // "none" is the same text that ToString writes for an empty mask, so it parses back to
            // an empty mask.
            if (input == "none")
            {
                this.isEmpty = true;
                this.isCorrect = true;
                return;
            }

            isEmpty = false;

            // One character per decimal digit of a five-digit port: 'X' keeps the original digit
            // and any other character takes the anonymised one.
            if (input.Length == 5)
            {
                if (input.Contains('X') || input.Contains('-'))
                {
                    length = 2;
                    mask = new Byte[length];
                    Int32 bint = 0;
                    for (Int32 i = 1; i <= 5; i++)
                    {
                        if (input[i - 1] == 'X')
                        {
                            // The first character sets bit 4 and the fifth sets bit 0, e.g.
                            // "X-X--" gives 0x14.
                            bint = bint | (0x1 << (5 - i));
                        }
                    }

                    // Only the first of the two mask bytes holds the digit pattern; the second
                    // stays zero.
                    mask[0] = (byte)bint;
                    isSpecialized = true;
                    isCorrect = true;
                }
                else
                {
                    isCorrect = false;
                    lastError = "Mask string must contain \"X\" or \"-\"";
                }
            }
            else
            {
                isCorrect = false;
                lastError = "Mask string has to be 5 character long";
            }
        }

        /// <summary>
        ///  Return masked string
        /// </summary>
        /// <param name="original">original string</param>
        /// <param name="anonmapped">anonymously maped string</param>
        /// <returns></returns>
        public override Byte[] Proceed(Byte[] original, Byte[] anonmapped)
        {
            // Unlike the base class, an empty mask or mismatched lengths return the anonymised
            // value rather than the original.
            if (this.IsEmpty || (original.Length != anonmapped.Length) || (original.Length != mask.Length))
            {
                return anonmapped;
            }

            if (!isSpecialized)
            {
                return base.Proceed(original, anonmapped);
            }

            Byte[] resultMaskedString = new byte[this.length];

            // Both ports are padded to five digits, so every digit position lines up, e.g. port 80
            // becomes "00080".
            string strorig = String.Format("{0:00000}", original.ConvertToPortNumber());
            string stranon = String.Format("{0:00000}", anonmapped.ConvertToPortNumber());

            string resstrnum = "";

            Int32 i;
            // Digits are picked one at a time from either port, e.g. "XX---" with 12345 and 00999
            // gives "12999".
            for (i = 1; i <= 5; i++)
            {
                if (((mask[0] & (0x1 << (5 - i))) >> (5 - i)) == 1)
                {
                    resstrnum = resstrnum + strorig[i - 1];
                }
                else
                {
                    resstrnum = resstrnum + stranon[i - 1];
                }
            }

            Int32 newportnum;
            // The combined digits can exceed the 16-bit port range, e.g. "X----" with 60000 and
            // 09999 gives 69999.
            Int32.TryParse(resstrnum, out newportnum);

            resultMaskedString = newportnum.ConvertPortNumberToBytesArray();

            return resultMaskedString;
        }

        /// <summary>
        ///  Textual reprentation of the current port mask
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (!this.IsCorrect)
            {
                return "badmask";
            }

            if (this.IsEmpty)
            {
                return "none";
            }

            string retVal = "";

            if (!isSpecialized)
            {
                retVal = base.ToString();
            }
            else
            {
                string strres = "";
                for (Int32 i = 1; i <= 5; i++)
                {
                    // This reads the same bit order that the string constructor wrote, so "X-X--"
                    // prints back unchanged.
                    if (((mask[0] & (0x1 << (5 - i))) >> (5 - i)) == 1)
                    {
                        strres += "X";
                    }
                    else
                    {
                        strres += "-";
                    }
                }
                retVal = strres;
            }

            return retVal;
        }

        /// <summary>
        ///  Parse string and return port mask
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns></returns>
        public static MaskPorts Parse(String input)
        {
            MaskPorts retMask = null;
            Int32 maskLength;
            MaskEnum maskType;
            string maskStr;
            bool isBinHex = ParseBinHex(input, out maskLength, out maskType, out maskStr);

            // Text that is neither hex nor binary is tried as a five-character digit pattern; a
            // failure shows through IsCorrect and LastError on the returned mask.
            if (!isBinHex)
            {
                retMask = new MaskPorts(input);
                isBinHex = retMask.IsCorrect;
            }
            else
            {
                retMask = new MaskPorts(maskLength, maskType, maskStr);
            }

            return retMask;
        }
    }
}
