/*
 * Builds an IPv4 mask that decides, digit by decimal digit, whether each digit of an address keeps
 * its original value or takes the anonymized one. In the dotted text form, 'X' keeps the original
 * digit. Instances made by the other two constructors leave isSpecialized false, so Proceed and
 * ToString defer to the base Mask for them. Parse tries the bin/hex form first and falls back to
 * the text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PacMap.General;

namespace PacMap.General.Masks
{
    public class MaskIPv4Address : Mask
    {
	    /// <summary>
	    /// Set only by the text-form constructor; it selects the digit-wise path in Proceed and
	    /// ToString.
	    /// </summary>
	    bool isSpecialized;

	    public MaskIPv4Address()
		    : base()
	    {
	    }

	    public MaskIPv4Address(int byteLength, MaskEnum maskType, string maskedString)
		    : base(byteLength, maskType, maskedString)
	    {
	    }

	    /// <summary>
	    /// Parses input
	    /// </summary>
	    /// <param name="input">Input string</param>
	    public MaskIPv4Address(string input)
	    {
		    // "none" gives an empty but correct mask, for which Proceed returns the anonymized
		    // address as it is.
		    if(input == "none")
		    {
			    isEmpty = true;
			    isCorrect = true;
			    return;
		    }
		
		    isEmpty = false;

		    // input has to be in ---.---.---.--- format

		    IList<string> l = input.Split(new char[]{ '.' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		    if(l.Count == 4)
		    {
			    // Each of the four groups must be exactly three characters long; any character
			    // other than 'X' counts as a cleared bit.
			    if(l.All(item => item.Length == 3))
			    {
                    length = 4; // IPv4 is 4 bytes
				    mask = new byte[length];

				    for(int i = 1; i <= 4; i++)
				    {
					    int k = 0;
					    for(int j = 1; j <= 3; j++)
					    {
						    // Character j maps to bit 3-j, so the first character is the high bit:
						    // "X-X" gives 4 | 1 = 5.
						    if(l[i-1][j-1] == 'X')
							    k |= (1 << (3-j));
					    }
					    mask[i-1] = (byte)k;
				    }
				
				    isSpecialized = true;
				    isCorrect = true;
				    return;
			    }

			    isCorrect = false;
			    lastError = "Mask string has to be 12 character long \"---.---.---.---\"";
			    return;
		    }

		    isCorrect = false;
		    lastError = "Mask string has to be 12 character long \"---.---.---.---\"";
	    }

        public override byte[] Proceed(byte[] original, byte[] anonmapped)
	    {
		    // The lengths of both arrays must match the mask length (4 for the text form);
		    // otherwise the anonymized bytes come back untouched.
		    if(IsEmpty || original.Length != anonmapped.Length || original.Length != mask.Length)
			    return anonmapped;

		    if(!isSpecialized)
			    return base.Proceed(original, anonmapped);

		    byte[] t = new byte[length];
		
		    IList<string> orig = GeneralExt.ConvertIPv4ToString(original).Split(new char[]{ '.' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		    IList<string> anon = GeneralExt.ConvertIPv4ToString(anonmapped).Split(new char[]{ '.' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		    IList<string> final = new List<string>();
		
		    for(int i = 1; i <= 4; i++)
		    {
			    string _orig = orig[i-1];
			    // Octets are zero-padded to three digits so that each digit lines up with one mask
			    // bit.
			    if(_orig.Length == 1) _orig = "00" + _orig;
			    else if(_orig.Length == 2) _orig = "0" + _orig;

			    string _anon = anon[i-1];
			    if(_anon.Length == 1) _anon = "00" + _anon;
			    else if(_anon.Length == 2) _anon = "0" + _anon;

			    string _final = "";

			    for(int j = 1; j <= 3; j++)
			    {
				    // A set bit keeps the original digit. For example, original 192, anonymized 10
				    // (padded to "010") and group "X--" give "1" + "1" + "0" = "110".
				    if(((mask[i-1] & (1 << (3-j))) >> (3-j)) == 1)
				    {
					    _final += _orig[j-1];
				    }
				    else
				    {
					    _final += _anon[j-1];
				    }
			    }

			    final.Add(_final);
		    }

		    string s = string.Join(".", final);

		    t = GeneralExt.ConvertIPv4ToArray(s);
		
		    return t;
	    }

        override public string ToString()
	    {
		    if(!IsCorrect) return "badmask";
		    if(IsEmpty) return "none";

		    string s = "";
		    if(!isSpecialized)
			    s = base.ToString();

		    else
		    {
			    IList<string> f = new List<string>();

			    // Rebuilds the text form from the bits, so a mask parsed from "X--.---.---.--X"
			    // prints the same string.
			    for(int i = 1; i <= 4; i++)
			    {
				    string g = "";
				
				    for(int j = 1; j <= 3; j++)
				    {
					    bool _m = (((mask[i-1] & (1 << (3-j))) >> (3-j)) == 1 ? true : false);
					    if(_m)
						    g += "X";
					    else
						    g += "-";
				    }

				    f.Add(g);
			    }

			    s = string.Join(".", f);
		    }

		    return s;
	    }

        /// <summary>
        /// Parses input 
        /// </summary>
        /// <param name="input">String to parse</param>
        /// <returns>constructed instance</returns>
        public static MaskIPv4Address Parse(string input)
	    {
		    MaskIPv4Address m = null;

		    int byteLength;
		    MaskEnum maskType;
		    string maskedString;
		    bool b = ParseBinHex(input, out byteLength, out maskType, out maskedString);
		    if(!b)
		    {
			    m = new MaskIPv4Address(input);
			    b = m.IsCorrect;
		    }
		    else
		    {
			    m = new MaskIPv4Address(byteLength, maskType, maskedString);
		    }

		    // The instance is returned even when parsing failed, so callers must check IsCorrect.
		    return m;
	    }
    }
}
