namespace ExplorerSupporter
{
    using Veldadex.Utils.Windows;
    using static Veldadex.Utils.Windows.Native.User32;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    static class ExplorerUtilsExtensions
    {
        public static bool IsExplorerFolderWindow(this WindowObject obj)
        {
            WindowLongParams style = obj.WindowLongParams;
            // Exact style and extended style of a folder window; the maximized and minimized flags
            // are ignored.
            const WindowStyles styleValue = WindowStyles.VISIBLE | WindowStyles.CLIPSIBLINGS | WindowStyles.OVERLAPPEDWINDOW;
            const ExWindowStyles exStyleValue = ExWindowStyles.WINDOWEDGE;
            return (style.STYLE & ~(WindowStyles.MAXIMIZE | WindowStyles.MINIMIZE)) == styleValue
                && style.EXSTYLE == exStyleValue;
        }

        public static string ToExplorerPath(this string path)
        {
            // Null and empty come back unchanged.
            if (path == null || path == "") { return path; }

            // A non-folder path is cut to its parent; a root has none and is kept.
            string directory = Directory.Exists(path) ? path : Path.GetDirectoryName(path) ?? path;
            if (directory == "") { return directory;}

            // Forward slashes become backslashes and doubled backslashes collapse after the first
            // character, so a leading network double backslash stays.
            directory = directory.Replace('/', '\\');
            directory = directory.Substring(0, 1) + directory.Substring(1).Replace("\\\\", "\\");

            if (directory.LastOrDefault() != '\\')
            {
                directory += "\\";
            }

            return directory;
        }
    }
}
