/*
 * Holds the WINDOWPLACEMENT struct, laid out sequentially so user32's GetWindowPlacement and
 * SetWindowPlacement read and write it field for field.
 */
using System.Runtime.InteropServices;

namespace Veldadex.Utils.Windows.Native {
    public static class WinUser {
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT {
            public int length;
            public int flags;
            public int showCmd;
            public Windef.POINT ptMinPosition;
            public Windef.POINT ptMaxPosition;
            public Windef.RECT rcNormalPosition;
        }
    }
}
