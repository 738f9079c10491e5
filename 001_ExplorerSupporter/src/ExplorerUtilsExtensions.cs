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
            // Exact style and extended style of a folder window; any extra flag, such as a
            // maximized window's, fails the match.
            const uint styleValue = 349110272;
            const uint exStyleValue = 256;
            return (uint)style.STYLE == styleValue && (uint)style.EXSTYLE == exStyleValue;
        }

        public static string ToExplorerPath(this string path)
        {
            // Null and empty come back unchanged.
            if (path == null || path == "") { return path; }

            // A non-folder path is cut to its parent; for a root GetDirectoryName gives null and
            // the Replace below throws.
            string directory = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
            if (directory == "") { return directory;}

            // Forward slashes become backslashes and one doubled backslash pair collapses, so a
            // leading network double backslash becomes single.
            directory = directory.Replace('/', '\\').Replace("\\\\", "\\");

            if (directory.LastOrDefault() != '\\')
            {
                directory += "\\";
            }

            return directory;
        }
    }
}
