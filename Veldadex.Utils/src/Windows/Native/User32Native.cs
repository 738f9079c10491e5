/*
 * Declares the user32.dll calls used to find, inspect and change top-level windows: enumerating
 * them, reading their title text, owning thread and process, style words and placement, and
 * activating, showing or posting messages to them. SuppressUnmanagedCodeSecurity skips the
 * per-call security stack walk, and the class stays internal so these raw calls are not exposed
 * outside the assembly.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Veldadex.Utils.Windows.Native
{
    [SuppressUnmanagedCodeSecurity]
    internal static class User32Native
    {
        /// <summary>
        /// Indexes for GetWindowLong and SetWindowLong.
        /// </summary>
        public enum GWL
        {
            STYLE = -16,
            EXSTYLE = -20,
        }

        /// <summary>
        /// EnumWindows calls this once per top-level window and stops as soon as it returns false;
        /// the delegate must stay referenced until EnumWindows returns.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLongPtr32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLongPtr32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool GetWindowPlacement(IntPtr hWnd, out WinUser.WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WinUser.WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Unicode binds to GetWindowTextW; nMaxCount includes the terminating null, so the
        /// StringBuilder needs at least that capacity.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
    }
}
