/*
 * Builds a per-label mask for dotted names and uses it to choose, label by label, between an
 * original name and its anonymized form. The string constructor reads either a count with optional
 * "!" marks or a dotted X/- form. Either way it produces bytes of 255 (keep the original label) or
 * 0 (use the anonymized one), ordered from the top-level label down. Proceed and ToString both
 * read that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PacMap.General;

namespace PacMap.General.Masks
{
	public class MaskURI : Mask
	{
		/// <summary>
		/// Set only by the string constructor for input other than "none" and "0". While false,
		/// Proceed returns the anonymized value untouched and ToString defers to the base class.
		/// </summary>
		private bool isSpecialized = false;
		
		public MaskURI()
			: base()
		{
		}
		
		public MaskURI(int byteLength, MaskEnum maskType, string maskedString)
			: base(byteLength, maskType, maskedString)
		{
		}
		
		public MaskURI(string input)
		{
			if (input == "none" || input == "0")
			{
				isEmpty = true;
				isCorrect = true;
				return;
			}
			
			IList<bool> localMask = null;
			
			isEmpty = false;
			isCorrect = false;
			isSpecialized = true;
			
			if (input.Length >= 1)
			{
				bool removeFirstByte = false;
				bool removeLastByte = false;
				bool intToParseOk = false;

				// A lone "!" is too short to strip, so it fails both forms.
				if (input.Substring(0, 1) == "!" && input.Length >= 2)
				{
					removeFirstByte = true;
					input = input.Substring(1, input.Length - 1);
				}
				
				if (input.Substring(input.Length - 1, 1) == "!" && input.Length >= 2)
				{
					removeLastByte = true;
					input = input.Substring(0, input.Length - 1);
				}
				
				int intParsed;
				
				intToParseOk = int.TryParse(input, out intParsed);
				
				// Zero and negative counts are rejected here and then also fail the dotted form.
				if (intToParseOk && intParsed < 1)
				{
					intToParseOk = false;
				}
				
				if (intToParseOk)
				{
					// pokud se jedna o cislo, neni null
					localMask = new List<bool>();
					
					// Builds n+1 entries, top-level first. Entry n is always set, entries before
					// it only with a trailing "!", and the extra last entry only with a leading
					// "!". So "3" gives 0,0,255,0, "3!" gives 255,255,255,0 and "!3" gives
					// 0,0,255,255.
					for (int i = 1; i <= intParsed + 1; i++)
					{
						bool localBool = false;
						
						if (i < intParsed)
						{
							if (removeLastByte)
							{
								localBool = true;
							}
						}
						else if (i == intParsed)
						{
							localBool = true;
						}
						else if (i > intParsed)
						{
							if (removeFirstByte)
							{
								localBool = true;
							}
						}
						
						localMask.Add(localBool);
						
						isCorrect = true;
					}
				}
			}
			
			// Any "!" marks are already stripped here, so "!X.-" parses like "X.-".
			if (input.Length >= 1 && !isCorrect)
			{
				// The labels are stored from the top-level one down, as Proceed and ToString read them.
				string[] inputArray = input.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries).Reverse().ToArray();
				
				// An input of only dots holds no label and is not a mask.
				if (inputArray.Length > 0 && inputArray.All(item => item == "X" || item == "-"))
				{
					localMask = new List<bool>();
					
					for (int i = 1; i <= inputArray.Count(); i++)
					{
						bool localGood = false;
						
						if (inputArray[i-1] == "X")
						{
							localGood = true;
						}
						
						localMask.Add(localGood);
					}
				
					isCorrect = true;
				}
			}
			
			// Input failing both forms leaves mask unset and isCorrect false, which ToString
			// reports as "badmask".
			if (isCorrect)
			{
				IList<byte> localMask2 = new List<byte>();
				
				foreach (bool localMask1byte in localMask)
				{
					byte localByte = 0;
					
					if (localMask1byte)
					{
						localByte = 255;
					}
					
					localMask2.Add(localByte);
				}
				
				mask = localMask2.ToArray();
				length = mask.Length;
			}
		}
		
		/// <summary>
		/// This applies only when both names have the same label count. A 255 entry keeps the
		/// original label, a 0 entry takes the anonymized one, and labels past the mask follow its
		/// last entry. With mask 0,255,0, original "a.b.c" and anonymized "x.y.z" give "x.b.z".
		/// With differing counts, the anonymized bytes are returned as they are.
		/// </summary>
		public override byte[] Proceed(byte[] original, byte[] anonmapped)
		{
			if (IsEmpty)
			{
				return anonmapped;
			}
			
			if (!isSpecialized)
			{
				return anonmapped;
			}
			
			byte[] anon = anonmapped;
			
			string originalString = original.ConvertToString();
			string anonmappedString = anonmapped.ConvertToString();
			
			string[] originalStringArray = originalString.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries).Reverse().ToArray();
			string[] anonmappedStringArray = anonmappedString.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries).Reverse().ToArray();
			
			if (originalStringArray.Count() == anonmappedStringArray.Count())
			{
				IList<string> tempAnon = new List<string>();
				
				for (int i = 1; i <= anonmappedStringArray.Length; i++)
				{
					bool clause = true;
					
					if (i <= this.length)
					{
						if (this.mask[i - 1] == 255)
						{
							clause = false;
						}
					}
					else if (this.mask.Last() == 255)
					{
						clause = false;
					}
					
					if (clause)
					{
						tempAnon.Add(anonmappedStringArray[i - 1]);
					}
					else
					{
						tempAnon.Add(originalStringArray[i - 1]);
					}
				}
				
				string tempAnonString = string.Join(".", ((IEnumerable<string>)tempAnon).Reverse<string>());
				
				anon = tempAnonString.ConvertStringToBytes().ToArray();
			}
			
			return anon;
		}
		
		/// <summary>
		/// Writes 255 as "X" and 0 as "-" in written order, so the count form "2" (0,255,0) prints
		/// as "-.X.-".
		/// </summary>
		public override string ToString()
		{
			if (!isCorrect)
			{
				return "badmask";
			}
			
			if (IsEmpty)
			{
				return "none";
			}
			
			string result = "";
			
			if (!isSpecialized)
			{
				result = base.ToString();
			}
			else
			{
				IList<string> localStringMask = new List<string>();
				
				for (int i = 1; i <= mask.Length; i++)
				{
					string localString = "-";
					
					if (mask[i - 1] == 255)
					{
						localString = "X";
					}
					
					localStringMask.Add(localString);
				}
				
				localStringMask = localStringMask.Reverse().ToList();
				
				result = string.Join(".", localStringMask);
			}
			
			return result;
		}
		
		public new static MaskURI Parse(string input)
		{
			MaskURI returnType = null;
			
			bool simpleVersionOk = true;
			
			int length2;
			Mask.MaskEnum maskType;
			string maskedString;
			
			// When ParseBinHex accepts the input, its outputs go to the base-style constructor,
			// which leaves isSpecialized false; otherwise the string constructor parses it.
			simpleVersionOk = !(ParseBinHex(input, out length2, out maskType, out maskedString));
			
			if (simpleVersionOk)
			{
				returnType = new MaskURI(input);
			}
			else
			{
				returnType = new MaskURI(length2, maskType, maskedString);
			}
			
			return returnType;
		}
	}
}
