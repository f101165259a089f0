/*
 * Changes one field value in one of four ways, chosen by the anonymization type: it passes the
 * value through, puts a fixed value in its place, draws random bytes of the field's width, or
 * hashes it with a HashFunction built from this instance's hash kind and options. The tag picks
 * the field kind. An AnonimizatorInput value sets the width and the result type. With any other
 * tag the kind stays Unspecified, and the Dynamic and Hash branches read an int tag as a byte
 * count. Protocol.Anonymize uses that path, passing the content length.
 */
using System;
using PacMap.General;

namespace PacMap.Anonymize
{
  public class Anonymizator
  {
    /// <summary>
    /// Both hash settings come from AppSettings when the instance is built, unless the second
    /// constructor replaces them.
    /// </summary>
    private HashType hashType = AppSettings.HashingKind;
    private string hashUserOptions = AppSettings.HashingKindExtended;
    private static readonly Random random = new Random();

    public Anonymizator()
    {}

    public Anonymizator(HashType hashingKind, string operations)
    {
      hashType = hashingKind;
      hashUserOptions = operations;
    }

    /// <summary>
    /// The output type follows the kind: BYTE and WORD give int, DWORD gives uint, IPv4 and IPv6
    /// give strings, and Unspecified gives a byte array.
    /// </summary>
    public void AnonMap(object input, out object output, AnonymizationType type, object replacingWith, object tag)
    {
      output = null;
      AnonimizatorInput realInput = AnonimizatorInput.Unspecified;
      var taggedInput = tag as AnonimizatorInput?;
      if (taggedInput != null) realInput = taggedInput.Value;
      
      // None hands back the very same input object.
      if (type == AnonymizationType.None) output = input;
      else if (type == AnonymizationType.Static)
      {
        output = replacingWith;
        // A number keeps the type of its input, so the caller unboxes what it handed in.
        if (input is int || input is uint) output = Convert.ChangeType(replacingWith, input.GetType());
        // For raw bytes the input array is overwritten in place, so the caller's array changes
        // too. The unboxing cast needs replacingWith to be a boxed byte.
        if (realInput == AnonimizatorInput.Unspecified)
        {
          var cast = input as byte[];
          for (int i = 0; i < cast.Length; i++)
          {
            cast[i] = (byte)replacingWith;
          }
          output = cast;
        }
      }
      else if (type == AnonymizationType.Dynamic)
      {
        int size = 0;
        if (realInput == AnonimizatorInput.BYTE) size = 1;
        if (realInput == AnonimizatorInput.WORD) size = 2;
        if (realInput == AnonimizatorInput.DWORD || realInput == AnonimizatorInput.IPv4) size = 4;
        if (realInput == AnonimizatorInput.IPv6) size = 16;
        // A null or non-int tag gives size 0, so the result is an empty array.
        if (realInput == AnonimizatorInput.Unspecified) 
        {
          var byteCount = tag as int?; 
          size = (byteCount==null)?0:byteCount.GetValueOrDefault();
        }
                
        // One generator serves every call, so fields mapped close together get their own values.
        byte[] b = new byte[size];
        for (int i = 0; i <= size - 1; i++) b[i] = (byte)random.Next(255);

        // Bytes are read big-endian; for example, WORD bytes 0x12,0x34 give 0x1234, which is 4660.
        if (realInput == AnonimizatorInput.BYTE) output = (int)b[0];
        if (realInput == AnonimizatorInput.WORD) output = (int)(b[0] << 8 | b[1]);
        if (realInput == AnonimizatorInput.DWORD) output = (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        if (realInput == AnonimizatorInput.IPv4) output = b.ConvertIPv4ToString();
        if (realInput == AnonimizatorInput.IPv6) output = b.ConvertIPv6ToString();
        if (realInput == AnonimizatorInput.Unspecified) output = b;
      }
      else if (type == AnonymizationType.Hash)
      {
        int size = 0;
        if (realInput == AnonimizatorInput.BYTE) size = 1;
        if (realInput == AnonimizatorInput.WORD) size = 2;
        if (realInput == AnonimizatorInput.DWORD || realInput == AnonimizatorInput.IPv4) size = 4;
        if (realInput == AnonimizatorInput.IPv6) size = 16;
        if (realInput == AnonimizatorInput.Unspecified)
        {
          var byteCount = tag as int?;
          size = (byteCount == null) ? 0 : byteCount.GetValueOrDefault();
        }

        // For Unspecified this buffer is replaced by the input array itself.
        byte[] b = new byte[size];
        // A DWORD comes as uint; its bits are taken as an int.
        if (input is uint) input = unchecked((int)(uint)input);
        if (realInput == AnonimizatorInput.BYTE) b[0] = Convert.ToByte(input);
        if (realInput == AnonimizatorInput.WORD)
        {
          // Splits the value big-endian; for example, 0x1234 becomes {0x12, 0x34}.
          b[0] = (byte)(((int)(input) & 0x0000FF00) >> 8);
          b[1] = (byte)(((int)(input) & 0x000000FF));
        }
        if (realInput == AnonimizatorInput.DWORD)
        {
          b[0] = (byte)(((int)(input) & 0xFF000000) >> 24);
          b[1] = (byte)(((int)(input) & 0x00FF0000) >> 16);
          b[2] = (byte)(((int)(input) & 0x0000FF00) >> 8);
          b[3] = (byte)(((int)(input) & 0x000000FF));
        }

        if (realInput == AnonimizatorInput.Unspecified) b = input as byte[];

        // A new hash object is built on every call, from the instance settings.
        HashFunction hf = new HashFunction(hashType, hashUserOptions);

        // The address kinds are not hashed here; they are hashed from their strings further down.
        if (realInput == AnonimizatorInput.BYTE ||
        realInput == AnonimizatorInput.WORD || realInput == AnonimizatorInput.DWORD ||
        realInput == AnonimizatorInput.Unspecified)
        b = hf.HashThis(b);

        // Only the first one, two or four bytes of the hash result are used.
        if (realInput == AnonimizatorInput.BYTE) output = (int)b[0];
        if (realInput == AnonimizatorInput.WORD) output = (int)(b[0] << 8 | b[1]);
        if (realInput == AnonimizatorInput.DWORD) output = (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        if (realInput == AnonimizatorInput.Unspecified) output = b;
        if (realInput == AnonimizatorInput.IPv4)
        {
          // A missing or non-string address is hashed as 0.0.0.0.
          string address = (input as string) ?? "0.0.0.0";
          output = hf.HashThis(address.ConvertIPv4ToArray()).ConvertIPv4ToString();
        }
        // IPv6 is hashed from its textual form, as IPv4 is.
        if (realInput == AnonimizatorInput.IPv6)
          output = hf.HashThis(System.Net.IPAddress.Parse((input as string) ?? "::").GetAddressBytes()).ConvertIPv6ToString();
      }
    }
  }
}
