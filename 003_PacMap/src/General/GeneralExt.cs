using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using PacMap.Anonymize;

namespace PacMap.General
{
    /// <summary>
    /// Conversions and helpers shared by the protocols, the templates and the output.
    /// </summary>
    public static class GeneralExt
    {
        /// <summary>
        /// The words a template file holds for the anonymization types.
        /// </summary>
        private static readonly IDictionary<AnonContentType, string> anonWords = new Dictionary<AnonContentType, string>()
        {
            { AnonContentType.None, "none" },
            { AnonContentType.Static, "static" },
            { AnonContentType.Dynamic, "dynamic" },
            { AnonContentType.Hash, "hash" },
            { AnonContentType.Standard, "standard" }
        };

        /// <summary>
        /// A readable size, e.g. "20 bytes" or "1.5 KB".
        /// </summary>
        public static string ByteSize(this long size)
        {
            if (size < 1024) return size + " bytes";
            if (size < 1024 * 1024) return (size / 1024.0).ToString("0.##", CultureInfo.InvariantCulture) + " KB";
            return (size / (1024.0 * 1024.0)).ToString("0.##", CultureInfo.InvariantCulture) + " MB";
        }

        public static string ByteSize(this int size)
        {
            return ((long)size).ByteSize();
        }

        public static string ConvertIPv4ToString(this byte[] address)
        {
            return string.Join(".", address.Take(4));
        }

        /// <summary>
        /// Dotted text to 4 bytes; a part over 255 keeps its low byte.
        /// </summary>
        public static byte[] ConvertIPv4ToArray(this string address)
        {
            return address.Split('.').Select(part => (byte)int.Parse(part, CultureInfo.InvariantCulture)).ToArray();
        }

        public static string ConvertIPv6ToString(this byte[] address)
        {
            return new IPAddress(address).ToString();
        }

        /// <summary>
        /// A port as 2 bytes in network order.
        /// </summary>
        public static byte[] ConvertPortNumberToBytesArray(this int port)
        {
            return new byte[] { (byte)((port & 0xFF00) >> 8), (byte)(port & 0xFF) };
        }

        public static int ConvertToPortNumber(this byte[] bytes)
        {
            return (bytes[0] << 8) | bytes[1];
        }

        public static byte[] ConvertHexStringToBytesArray(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }

        /// <summary>
        /// One byte a character.
        /// </summary>
        public static byte[] ConvertStringToBytes(this string text)
        {
            return text.Select(character => (byte)character).ToArray();
        }

        public static string ConvertToString(this byte[] bytes)
        {
            return new string(bytes.Select(item => (char)item).ToArray());
        }

        /// <summary>
        /// The lines of a payload split on CRLF; empty lines are kept, but not the nothing after a last CRLF.
        /// </summary>
        public static IList<string> ConvertToStringCollection(this byte[] bytes)
        {
            var lines = bytes.ConvertToString().Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();
            if (lines.Count > 1 && lines.Last() == "") lines.RemoveAt(lines.Count - 1);
            return lines;
        }

        public static string ConvertToString(this AnonymizationType type)
        {
            return anonWords[(AnonContentType)Enum.Parse(typeof(AnonContentType), type.ToString())];
        }

        public static string ConvertToString(this AnonContentType type)
        {
            return anonWords[type];
        }

        public static bool TryParse_AnonMappingValue(this string text, out AnonContentType type)
        {
            type = anonWords.FirstOrDefault(item => item.Value == text).Key;
            return anonWords.Values.Contains(text);
        }

        /// <summary>
        /// Standard content has no anonymization of its own: it is None.
        /// </summary>
        public static AnonymizationType ConvertToAnonymizationType(this AnonContentType type)
        {
            if (type == AnonContentType.Standard) return AnonymizationType.None;
            return (AnonymizationType)Enum.Parse(typeof(AnonymizationType), type.ToString());
        }

        /// <summary>
        /// Shifts every span of an offset list, nested ones too, by the offset.
        /// </summary>
        public static IList<KeyValuePair<Point, object>> MoveHexPositions(this IList<KeyValuePair<Point, object>> spans, int offset)
        {
            return spans.Select(item => new KeyValuePair<Point, object>(
                new Point(item.Key.X + offset, item.Key.Y + offset),
                item.Value is IList<KeyValuePair<Point, object>> ? ((IList<KeyValuePair<Point, object>>)item.Value).MoveHexPositions(offset) : item.Value)).ToList();
        }

        /// <summary>
        /// The value of the header line "name: value", "" when there is none.
        /// </summary>
        public static string ParseHeaderIntelligence(string[] headers, string name)
        {
            string line = headers.FirstOrDefault(item => item.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase));
            return line == null ? "" : line.Substring(name.Length + 1).Trim();
        }

        /// <summary>
        /// Replaces the value of the header line "name: value"; a missing line is added unless onlyIfPresent.
        /// </summary>
        public static IList<string> SaveHeaderIntelligence(string[] headers, string name, string value, bool onlyIfPresent)
        {
            IList<string> result = headers.ToList();
            int index = result.ToList().FindIndex(item => item.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase));
            if (index >= 0) result[index] = result[index].Substring(0, name.Length) + ": " + value;
            else if (!onlyIfPresent) result.Add(name + ": " + value);
            return result;
        }

        public static void MakeConsoleLine()
        {
            MakeConsoleLine(false, false, Console.Out);
        }

        /// <summary>
        /// A rule across the console, or into the writer when printing.
        /// </summary>
        public static void MakeConsoleLine(bool isPrinting, bool isDouble, TextWriter writer)
        {
            string rule = new string(isDouble ? '═' : '─', Program.ConsoleMaxX - 1);
            if (isPrinting) writer.WriteLine(rule);
            else ConsoleGraphics.ColoredWriteLine("$08" + rule);
        }
    }
}
