/*
 * Runs a console loop over the packets of a packager. Each valid number prints the packet's model
 * tree, its named byte spans and a hex dump, all taken from the four-part list that
 * GetFullInformation returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PacMap.General;

namespace PacMap.Packet
{
    /// <summary>
    /// Lets the user pick packets one by one by their numbers, read from standard input until "q"
    /// or its end, and shows each as Packet.GetFullInformation gives it.
    /// </summary>
    public class PacketBrowser
    {
        private readonly IList<Packet> packets;

        public PacketBrowser(PacketPackager packager)
        {
            // The packets are copied into a list so that a typed number can index them directly.
            packets = packager.Items.ToList();
        }

        public void Start()
        {
            while (true)
            {
                Console.Write("Packet number (1-{0}, q quits): ", packets.Count);
                string line = Console.ReadLine();
                // ReadLine gives null at the end of standard input, which ends the browser just as
                // "q" does.
                if (line == null || line.Trim() == "q") return;
                Console.WriteLine();
                int number;
                // Numbers are 1-based: with 5 packets, only 1 to 5 are shown, and 0 or "x" gets
                // the "No packet" line.
                if (int.TryParse(line.Trim(), out number) && number >= 1 && number <= packets.Count) Show(number);
                else Console.WriteLine("No packet {0}.", line.Trim());
            }
        }

        private void Show(int number)
        {
            // The parts are read by position: [0] the model, [1] the spans, [2] the span names,
            // [3] the raw bytes. Span i belongs to name i.
            var information = (IList<object>)packets[number - 1].GetFullInformation();
            var model = (IDictionary<string, object>)information[0];
            var spans = (IList<KeyValuePair<Point, object>>)information[1];
            var names = (IList<string>)information[2];
            var bytes = (byte[])information[3];

            GeneralExt.MakeConsoleLine();
            ConsoleGraphics.ColoredWriteLine(string.Format("$14Packet {0}", number));
            ShowModel(model, 0);
            Console.WriteLine();
            for (int i = 0; i < names.Count; i++)
                ConsoleGraphics.ColoredWriteLine(string.Format("{0,-10}$08bytes {1}-{2}", names[i], spans[i].Key.X, spans[i].Key.Y));
            Console.WriteLine();
            // Sixteen bytes a row, each row led by its offset in four hex digits, so the second
            // row starts at 0010.
            for (int offset = 0; offset < bytes.Length; offset += 16)
                Console.WriteLine("{0:X4}  {1}", offset,
                    string.Join(" ", bytes.Skip(offset).Take(16).Select(item => item.ToString("x2"))));
        }

        private static void ShowModel(IDictionary<string, object> model, int depth)
        {
            foreach (var item in model)
            {
                // Each level is indented four spaces, and only top-level keys get the "$15" mark
                // (White).
                ConsoleGraphics.ColoredWriteLine(string.Format("{0}{1}{2}", new string(' ', 4 * depth), depth == 0 ? "$15" : "", item.Key));
                var inner = item.Value as IDictionary<string, object>;
                // A value that is itself a dictionary is printed as the next level down; any other
                // value shows only its key.
                if (inner != null) ShowModel(inner, depth + 1);
            }
        }
    }
}
