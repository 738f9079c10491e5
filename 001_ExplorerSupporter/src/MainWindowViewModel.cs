namespace ExplorerSupporter
{
    using Veldadex.Utils.Windows;
    using Microsoft.Win32;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lists bound to the main window; ExplorerSupporterCore fills and edits them.
    /// </summary>
    public class MainWindowViewModel
    {
        public ViewWindowObjectCollection Items { get; set; }

        public ViewWindowObjectCollection ExecProcs { get; set; }

        public QuickAccessCollection QuickAccess { get; set; }

        public NotifyStringCollection ClipboardDirectories { get; set; }

        public NotifyStringCollection ClipboardFiles { get; set; }

        public OpenHistoryCollection OpenHistory { get; set; }
    }
}
