/*
 * Writes console text whose colour changes at inline marks, and measures or cuts such text by its
 * visible characters only. MarkAt is the one test for a mark that all other methods share, so a
 * "$" not followed by two digits naming 0 to 15 counts as an ordinary visible character.
 * ColoredWrite buffers visible characters and flushes them whenever a mark switches the colour.
 * The other methods walk the text the same way, counting or copying characters and stepping over
 * each mark.
 */
using System;
using System.Text;

namespace PacMap.General
{
    /// <summary>
    /// Writes texts that carry colour marks "$NN": two decimal digits naming a ConsoleColor, e.g. "$10" for Green.
    /// </summary>
    public static class ConsoleGraphics
    {
        /// <summary>
        /// The colour a mark at the position names, or null when no mark stands there.
        /// </summary>
        private static ConsoleColor? MarkAt(string text, int position)
        {
            int color;
            // A mark needs all three characters inside the text, so "$1" at the very end, or
            // "$16", stays plain text.
            if (text[position] == '$' && position + 2 < text.Length
                && char.IsDigit(text[position + 1]) && char.IsDigit(text[position + 2])
                && int.TryParse(text.Substring(position + 1, 2), out color) && color <= 15)
                return (ConsoleColor)color;
            return null;
        }

        public static void ColoredWrite(string text)
        {
            ConsoleColor original = Console.ForegroundColor;
            var part = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                ConsoleColor? color = MarkAt(text, i);
                if (color == null)
                {
                    part.Append(text[i]);
                    continue;
                }
                // The pending text is written before the colour changes, so it keeps the earlier
                // colour; the index then skips the two digits of the mark.
                Console.Write(part.ToString());
                part.Clear();
                Console.ForegroundColor = color.Value;
                i += 2;
            }
            Console.Write(part.ToString());
            // The colour from before the call is restored, so "$10ok" prints "ok" in Green and
            // leaves the console as it was.
            Console.ForegroundColor = original;
        }

        public static void ColoredWriteLine(string text)
        {
            ColoredWrite(text);
            Console.WriteLine();
        }

        public static string CleanColors(string text)
        {
            return ColoredSubstring(text, 0, GetLength(text), false);
        }

        /// <summary>
        /// The count of visible characters.
        /// </summary>
        public static int GetLength(string text)
        {
            int length = 0;
            for (int i = 0; i < text.Length; i++)
            {
                // A mark adds nothing to the count: "$10ok" has length 2.
                if (MarkAt(text, i) != null) i += 2;
                else length++;
            }
            return length;
        }

        /// <summary>
        /// Cuts by visible characters; the marks inside stay.
        /// </summary>
        public static string ColoredSubstring(string text, int start, int length)
        {
            return ColoredSubstring(text, start, length, true);
        }

        private static string ColoredSubstring(string text, int start, int length, bool keepMarks)
        {
            var result = new StringBuilder();
            int visible = 0;
            // The loop stops once start + length visible characters have passed, so marks after
            // the last kept character are dropped. When keepMarks is set, marks before start are
            // still copied, which carries their colour in: ("$10abc", 1, 2) gives "$10bc".
            for (int i = 0; i < text.Length && visible < start + length; i++)
            {
                if (MarkAt(text, i) != null)
                {
                    if (keepMarks) result.Append(text, i, 3);
                    i += 2;
                    continue;
                }
                if (visible >= start) result.Append(text[i]);
                visible++;
            }
            return result.ToString();
        }
    }
}
