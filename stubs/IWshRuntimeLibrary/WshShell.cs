// Stand-in for the Windows Script Host COM object (IWshRuntimeLibrary), which no registry serves
// and which needs COM. Only what Windows.GetLinkPath calls: it reads a shortcut's target from the
// shell link (.lnk) file itself.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary {
    public interface IWshShortcut {
        string TargetPath { get; }
    }

    public class WshShell {
        public object CreateShortcut(string PathLink) =>
            new WshShortcut(File.Exists(PathLink) ? ReadTargetPath(File.ReadAllBytes(PathLink)) : "");

        private static string ReadTargetPath(byte[] data) {
            const int headerSize = 0x4C;
            uint linkFlags = BitConverter.ToUInt32(data, 0x14);
            int offset = headerSize;
            // HasLinkTargetIDList: a 16-bit size, then the ID list that is skipped.
            if ((linkFlags & 0x1) != 0) {
                offset += 2 + BitConverter.ToUInt16(data, offset);
            }
            // HasLinkInfo: its offsets count from the start of the LinkInfo structure.
            if ((linkFlags & 0x2) == 0) {
                return "";
            }
            uint linkInfoFlags = BitConverter.ToUInt32(data, offset + 8);
            // VolumeIDAndLocalBasePath: the local base path, then the common path suffix.
            if ((linkInfoFlags & 0x1) == 0) {
                return "";
            }
            return ReadAnsiString(data, offset + (int)BitConverter.ToUInt32(data, offset + 16))
                + ReadAnsiString(data, offset + (int)BitConverter.ToUInt32(data, offset + 24));
        }

        private static string ReadAnsiString(byte[] data, int start) {
            int end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, end - start);
        }

        private class WshShortcut : IWshShortcut {
            public string TargetPath { get; }

            public WshShortcut(string targetPath) {
                TargetPath = targetPath;
            }
        }
    }
}
