/*
 * Writes a text and a seconds countdown redrawn in place, then blanks that segment and returns the
 * cursor to its start.
 */
using System;
using System.Linq;
using System.Threading;

namespace TestWait
{
    /// <summary>
    /// Interfaz de lineas de comandos
    /// testWait.exe [text] [countdownTime]
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Index 0 here is the executable path, so the text is index 1 and the seconds index 2.
            args = Environment.GetCommandLineArgs();

            int left;         // Cursor space occupied by text
            string text;      // Text message
            int time, right;  // Time left for the countdown

            // A wrong argument count, or a non-integer time below, exits silently.
            if (args.Count() != 3) return;

            left = Console.CursorLeft;
            text = args[1];

            if (!int.TryParse(args[2], out time)) return;

            Console.Write("{0} ", text);

            right = Console.CursorLeft;
            var start = DateTime.Now;
            var count = true;

            while (count)
            {
                var current = DateTime.Now;
                // Truncated, so time 3 shows 3, 2, 1, 0, and sec 4 ends the loop.
                var sec  = (int)(current - start).TotalSeconds;
                if (sec <= time)
                {
                    Console.CursorLeft = right;
                    // Four spaces erase the previous number before the new one is written.
                    Console.Write("    ");
                    Console.CursorLeft = right;
                    Console.Write("{0}", time - sec);
                }
                else count = false;

                Thread.Sleep(500);
            }

            string vacio = " ";
            string clean = "";
            // Spans the text, its space and five columns for the number.
            for (int i = 1; i <= text.Length + 1 + 5; i++) clean += vacio;

            Console.CursorLeft = left;
            Console.Write(clean);
            Console.CursorLeft = left;
        }
    }
}
