/*
 * Each collection starts empty and is created with the view model, so the core can add to it
 * before any window binds.
 */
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
        /// <summary>
        /// Order matters here: saved window positions are matched to entries by index, and the
        /// window list is saved in this order.
        /// </summary>
        public ViewWindowObjectCollection Items { get; set; } = new ViewWindowObjectCollection();

        public ViewWindowObjectCollection ExecProcs { get; set; } = new ViewWindowObjectCollection();

        public QuickAccessCollection QuickAccess { get; set; } = new QuickAccessCollection();

        /// <summary>
        /// Cleared and refilled on each clipboard update, like the file list below.
        /// </summary>
        public NotifyStringCollection ClipboardDirectories { get; set; } = new NotifyStringCollection();

        public NotifyStringCollection ClipboardFiles { get; set; } = new NotifyStringCollection();

        public OpenHistoryCollection OpenHistory { get; set; } = new OpenHistoryCollection(20);
    }
}
