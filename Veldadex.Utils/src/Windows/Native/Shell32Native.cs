/*
 * Declares a platform-invoke binding to the shell's known-folder path lookup.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Veldadex.Utils.Windows.Native
{
    [SuppressUnmanagedCodeSecurity]
    internal static class Shell32Native
    {
        /// <summary>
        /// With PreserveSig false, a failing HRESULT is thrown as an exception and the out path
        /// becomes the return value.
        /// </summary>
        [DllImport("Shell32.dll", EntryPoint = "SHGetKnownFolderPath", CharSet = CharSet.Unicode, PreserveSig = false)]
        public static extern string SHGetKnownFolderPath([In] in Guid rfid, uint dwFlags, IntPtr hToken);
    }
}
