/*
 * Wraps user32 window functions for managed callers. Typed enums cover show commands, placement
 * flags, window styles and extended styles, and the methods call User32Native and cast raw ints to
 * and from these enums. Style reads and writes go through GetWindowLong and SetWindowLong with a
 * GWL index, and GetWindowLongParams captures both style values in one immutable pair. Placement
 * passes through WinUser.WINDOWPLACEMENT, which is copied field by field into or out of the
 * managed WindowPlacement class around the native call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Veldadex.Utils.Windows.Native {
    public static class User32 {
        /// <summary>
        /// Several names share a value, e.g. SHOWNORMAL and NORMAL are both 1, so ToString on a
        /// cast raw value may print either name.
        /// </summary>
        public enum ShowWindowCommands : int {
            HIDE = 0,
            SHOWNORMAL = 1,
            NORMAL = 1,
            SHOWMINIMIZED = 2,
            SHOWMAXIMIZED = 3,
            MAXIMIZE = 3,
            SHOWNOACTIVATE = 4,
            SHOW = 5,
            MINIMIZE = 6,
            SHOWMINNOACTIVE = 7,
            SHOWNA = 8,
            RESTORE = 9,
            SHOWDEFAULT = 10,
            FORCEMINIMIZE = 11,
            MAX = 11,
        }
        /// <summary>
        /// Bit values stored in WINDOWPLACEMENT.flags.
        /// </summary>
        [Flags]
        public enum WindowPlacementFlags : int {
            SETMINPOSITION = 0x0001,
            RESTORETOMAXIMIZED = 0x0002,
            ASYNCWINDOWPLACEMENT = 0x0004
        }

        /*
         https://docs.microsoft.com/ja-jp/windows/win32/winmsg/window-styles
         */
        [Flags]
        public enum WindowStyles : int {
            /// <summary>
            /// OVERLAPPED is 0, so HasFlag(OVERLAPPED) is true for every value; test for it by
            /// comparing the relevant bits with zero instead.
            /// </summary>
            OVERLAPPED = 0x00000000,
            POPUP = unchecked((int)0x80000000),
            CHILD = unchecked((int)0x40000000),
            MINIMIZE = 0x20000000,
            VISIBLE = 0x10000000,
            DISABLED = 0x08000000,
            CLIPSIBLINGS = 0x04000000,
            CLIPCHILDREN = 0x02000000,
            MAXIMIZE = 0x01000000,
            /// <summary>
            /// CAPTION is the BORDER and DLGFRAME bits together, so checking for a caption needs
            /// (style &amp; CAPTION) == CAPTION, not just HasFlag(BORDER).
            /// </summary>
            CAPTION = 0x00C00000,
            BORDER = unchecked((int)0x00800000),
            DLGFRAME = 0x00400000,
            VSCROLL = 0x00200000,
            HSCROLL = 0x00100000,
            SYSMENU = 0x00080000,
            THICKFRAME = 0x00040000,
            GROUP = 0x00020000,
            TABSTOP = 0x00010000,
            /// <summary>
            /// MINIMIZEBOX and MAXIMIZEBOX reuse the bits of GROUP and TABSTOP, so a raw value
            /// cannot tell them apart and ToString may print either name.
            /// </summary>
            MINIMIZEBOX = 0x00020000,
            MAXIMIZEBOX = 0x00010000,
            TILED = OVERLAPPED,
            ICONIC = MINIMIZE,
            SIZEBOX = THICKFRAME,
            TILEDWINDOW = OVERLAPPEDWINDOW,
            /// <summary>
            /// Works out to 0x00CF0000: caption 0x00C00000, system menu 0x00080000, thick frame
            /// 0x00040000 and the two box bits 0x00030000.
            /// </summary>
            OVERLAPPEDWINDOW = (OVERLAPPED | CAPTION | SYSMENU | THICKFRAME | MINIMIZEBOX | MAXIMIZEBOX),
            /// <summary>
            /// Includes the top bit through POPUP, so the combined value (0x80880000) is negative
            /// as an int.
            /// </summary>
            POPUPWINDOW = (POPUP | BORDER | SYSMENU),
            CHILDWINDOW = CHILD,
            // V = Extra Bit
            V8000 = 0x8000,
            V4000 = 0x4000,
            V2000 = 0x2000,
            V1000 = 0x1000,
            V0800 = 0x0800,
            V0400 = 0x0400,
            V0200 = 0x0200,
            V0100 = 0x0100,
            V0080 = 0x0080,
            V0040 = 0x0040,
            V0020 = 0x0020,
            V0010 = 0x0010,
            V0008 = 0x0008,
            V0004 = 0x0004,
            V0002 = 0x0002,
            V0001 = 0x0001,
        }
        /*
         https://docs.microsoft.com/ja-jp/windows/win32/winmsg/extended-window-styles
         */
        [Flags]
        public enum ExWindowStyles : int {
            DLGMODALFRAME = 0x00000001,
            NOPARENTNOTIFY = 0x00000004,
            TOPMOST = 0x00000008,
            ACCEPTFILES = 0x00000010,
            TRANSPARENT = 0x00000020,
            MDICHILD = 0x00000040,
            TOOLWINDOW = 0x00000080,
            WINDOWEDGE = 0x00000100,
            CLIENTEDGE = 0x00000200,
            CONTEXTHELP = 0X00000400,
            RIGHT = 0x00001000,
            /// <summary>
            /// LEFT, LTRREADING and RIGHTSCROLLBAR are 0, meaning their counterpart bit is clear;
            /// HasFlag on any of them is always true.
            /// </summary>
            LEFT = 0x00000000,
            RTLREADING = 0x00002000,
            LTRREADING = 0x00000000,
            LEFTSCROLLBAR = 0x00004000,
            RIGHTSCROLLBAR = 0x00000000,
            CONTROLPARENT = 0x00010000,
            STATICEDGE = 0x00020000,
            APPWINDOW = 0x00040000,
            OVERLAPPEDWINDOW = (WINDOWEDGE | CLIENTEDGE),
            /// <summary>
            /// Combines to 0x188: window edge 0x100, tool window 0x80 and topmost 0x08.
            /// </summary>
            PALETTEWINDOW = (WINDOWEDGE | TOOLWINDOW | TOPMOST),
            LAYERED = 0x00080000,
            NOINHERITLAYOUT = 0x00100000,
            LAYOUTRTL = 0x00400000,
            COMPOSITED = 0x02000000,
            NOACTIVATE = 0x08000000,
        }

        /// <summary>
        /// Style and extended style read at one moment; the object does not change when the
        /// window's styles change later.
        /// </summary>
        public class WindowLongParams
        {
            public readonly WindowStyles STYLE;
            public readonly ExWindowStyles EXSTYLE;

            public WindowLongParams(WindowStyles STYLE, ExWindowStyles EXSTYLE) {
                this.STYLE = STYLE;
                this.EXSTYLE = EXSTYLE;
            }
        }
        /// <summary>
        /// Managed form of WINDOWPLACEMENT with typed flags and show command; it has no length
        /// field because SetWindowPlacement fills that in itself.
        /// </summary>
        public class WindowPlacement
        {
            public WindowPlacementFlags flags;
            public ShowWindowCommands showCmd;
            public Windef.POINT ptMinPosition;
            public Windef.POINT ptMaxPosition;
            public Windef.RECT rcNormalPosition;
        }


        public static IntPtr GetActiveWindow() =>
            User32Native.GetActiveWindow();

        public static IntPtr GetForegroundWindow() =>
            User32Native.GetForegroundWindow();

        public static int GetWindowLong(IntPtr hWnd, int nIndex) =>
            User32Native.GetWindowLongPtr32(hWnd, nIndex);

        public static WindowStyles GetWindowLongWindowStyles(IntPtr hWnd) =>
            (WindowStyles)GetWindowLong(hWnd, (int)User32Native.GWL.STYLE);
        public static ExWindowStyles GetWindowLongExWindowStyles(IntPtr hWnd) =>
            (ExWindowStyles)GetWindowLong(hWnd, (int)User32Native.GWL.EXSTYLE);

        /// <summary>
        /// Reads the extended style first, then the style, and pairs the two results.
        /// </summary>
        public static WindowLongParams GetWindowLongParams(IntPtr hWnd) {
            var exStyle = GetWindowLongExWindowStyles(hWnd);
            return new WindowLongParams(GetWindowLongWindowStyles(hWnd), exStyle);
        }
        public static int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong) =>
            User32Native.SetWindowLongPtr32(hWnd, nIndex, dwNewLong);

        /// <summary>
        /// Returns user32's result cast to the enum, which is the value the style index held before
        /// this call.
        /// </summary>
        public static WindowStyles SetWindowLongWindowStyles(IntPtr hWnd, WindowStyles styles) =>
            (WindowStyles)SetWindowLong(hWnd, (int)User32Native.GWL.STYLE, (int)styles);
        public static ExWindowStyles SetWindowLongExWindowStyles(IntPtr hWnd, ExWindowStyles exStyles) =>
            (ExWindowStyles)SetWindowLong(hWnd, (int)User32Native.GWL.EXSTYLE, (int)exStyles);


        /// <summary>
        /// Returns null when the native call reports failure, so WindowObject.WindowPlacement can
        /// be null.
        /// </summary>
        public static WindowPlacement GetWindowPlacement(IntPtr hWnd) {
            var placement = new WinUser.WINDOWPLACEMENT();
            placement.length = Marshal.SizeOf(placement);
            if (!User32Native.GetWindowPlacement(hWnd, out placement)) {
                return null;
            }
            return new WindowPlacement() {
                flags = (WindowPlacementFlags)placement.flags,
                showCmd = (ShowWindowCommands)placement.showCmd,
                ptMinPosition = placement.ptMinPosition,
                ptMaxPosition = placement.ptMaxPosition,
                rcNormalPosition = placement.rcNormalPosition, 
            };
        }
        /// <summary>
        /// Reading from a null placement throws NullReferenceException before any native call.
        /// </summary>
        public static bool SetWindowPlacement(IntPtr hWnd, WindowPlacement placement) {
            WinUser.WINDOWPLACEMENT _placement;
            // The struct's byte size goes in length, and every field is assigned so that the
            // uninitialised local can be passed by ref.
            _placement.length = Marshal.SizeOf<WinUser.WINDOWPLACEMENT>();
            _placement.flags = (int)placement.flags;
            _placement.showCmd = (int)placement.showCmd;
            _placement.ptMinPosition = placement.ptMinPosition;
            _placement.ptMaxPosition = placement.ptMaxPosition;
            _placement.rcNormalPosition = placement.rcNormalPosition;
            return User32Native.SetWindowPlacement(hWnd, ref _placement);
        }

        /// <summary>
        /// Returns the builder rather than a string; the title is limited to nMaxCount characters
        /// including the terminator. WindowObject.WindowText calls this with 1024 and then calls
        /// ToString.
        /// </summary>
        public static StringBuilder GetWindowText(IntPtr hWnd, int nMaxCount) {
            var builder = new StringBuilder(nMaxCount);
            User32Native.GetWindowText(hWnd, builder, nMaxCount);
            return builder;
        }

        public static List<IntPtr> EnumWindows() {
            var items = new List<IntPtr>();
            // Returning true asks the enumeration to continue, so the list collects every
            // top-level window handle in the order the system delivers them.
            User32Native.EnumWindows((IntPtr hWnd, IntPtr lParams) => {
                items.Add(hWnd);
                return true;
            }, IntPtr.Zero);
            return items;
        }


    }
}
