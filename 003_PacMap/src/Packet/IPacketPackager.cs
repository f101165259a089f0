/*
 * Declares what is run on a trace: loading it, showing it on the console, printing it into files,
 * anonymizing it and saving it, plus a progress event. Program calls LoadFile before any other
 * member.
 */
using System.ComponentModel;
using System.IO;

namespace PacMap.Packet
{
    /// <summary>
    /// What the program does with a loaded trace.
    /// </summary>
    public interface IPacketPackager
    {
        event ProgressChangedEventHandler ProgressChanged;

        bool LoadFile(string filename);

        void ShowTraceFileContent();

        void ShowSimplePacketInfo();

        void ShowAdvancedPacketInfo();

        bool PrintTraceFileContent(FileInfo input);

        bool PrintSimplePacketInfo(FileInfo input);

        bool Anonmap();

        bool Save(string filename);
    }
}
