/*
 * Runs a small window that lists windows supplied by ExplorerSupporterCore and lets the user open,
 * show, minimize and close them. The constructor builds the core from the view model and
 * subscribes to four core events. Loaded starts the core and Closing disposes it. Drops, buttons,
 * menu items and list gestures become calls on the core or on each item's Window. The core calls
 * back to restore and save this window's placement, panel sizes and Topmost, and to report item
 * changes. OnNewExplorer and OnUpdateItems share a pending counter, and OnUpdateItems otherwise
 * makes the selection follow the foreground window unless a list gesture has set
 * skipItemSelectUpdate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ExplorerSupporter.Properties;
using Veldadex;
using Veldadex.Utils;
using Veldadex.Utils.Extensions;
using Veldadex.Utils.Windows;
using Veldadex.Utils.Windows.Native;
using Microsoft.Win32;
using static Veldadex.Utils.Windows.Native.User32;
using static System.Linq.EnumerableEx;

namespace ExplorerSupporter
{
    using Action = System.Action;
    using Clipboard = System.Windows.Clipboard;
    using MessageBox = System.Windows.MessageBox;

    public partial class MainWindow : Window
    {
        public static RoutedCommand MainWindowRoutedCommand { get; } = new RoutedCommand();
        /// <summary>
        /// Either Shift key counts. The state is read live from the keyboard on each access, not
        /// taken from the event that triggered the handler.
        /// </summary>
        private static bool IsShiftKeyDown => Keyboard.GetKeyStates(Key.LeftShift).HasFlag(KeyStates.Down) || Keyboard.GetKeyStates(Key.RightShift).HasFlag(KeyStates.Down);
        private static bool IsCtrlKeyDown => Keyboard.GetKeyStates(Key.LeftCtrl).HasFlag(KeyStates.Down) || Keyboard.GetKeyStates(Key.RightCtrl).HasFlag(KeyStates.Down);

        /// <summary>
        /// Window position at the first click on the menu grid; the mouse-up handler compares
        /// against it to tell a click from a drag.
        /// </summary>
        private Point windowMoveStartPos = new Point();
        /// <summary>
        /// Number of Explorer windows requested but not yet seen in an item update; OnUpdateItems
        /// selects that many new items.
        /// </summary>
        private int newExplorerCount = 0;
        /// <summary>
        /// Set by list gestures (double-click, drag-select) so the next OnUpdateItems keeps the
        /// user's selection instead of following the foreground window; cleared after every update.
        /// </summary>
        private bool skipItemSelectUpdate = false;
        /// <summary>
        /// Foreground handle seen at the previous update; selection only follows the foreground
        /// window when this changes.
        /// </summary>
        private IntPtr lastForegroundWindow;

        /// <summary>
        /// Hides the base property with a typed view; null if the data context is not a
        /// MainWindowViewModel.
        /// </summary>
        public new MainWindowViewModel DataContext => base.DataContext as MainWindowViewModel;
        private ExplorerSupporterCore Core { get; }

        public MainWindow()
        {
            InitializeComponent();
            // Read after InitializeComponent, so a view model set in markup is the one the core
            // receives.
            Core = new ExplorerSupporterCore(DataContext);
            // Handlers are attached here, before Core.Start is called in Loaded.
            Core.OnLoadConfig += this.OnLoadConfig;
            Core.OnPreviewSaveConfig += this.OnPreviewSaveConfig;
            Core.OnNewExplorer += this.OnNewExplorer;
            Core.OnUpdateItems += this.OnUpdateItems;
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the first point where the native handle exists; OR-ing keeps
            // every other style bit and adds the resizable frame.
            var handle = this.ToHandle();
            var style = GetWindowLongWindowStyles(handle) | WindowStyles.THICKFRAME;
            SetWindowLongWindowStyles(handle, style);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Core.Start();
            this.WindowState = WindowState.Normal;
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is never cancelled here; disposing the core simply ends its work along
            // with the window.
            Core.Dispose();
        }

        private void MainWindow_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Handled in the preview phase so child elements cannot replace the effect chosen
            // here.
            e.Handled = true;
            // Shift or Ctrl switches a drop to Copy, which opens the paths in place; otherwise
            // Link opens new Explorer windows.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop, true) == true
                ? IsShiftKeyDown || IsCtrlKeyDown ? DragDropEffects.Copy : DragDropEffects.Link
                : DragDropEffects.None;
        }

        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            // Clears the old selection so it does not mix with whatever is selected after the
            // drop.
            windowListBox.UnselectAll();

            var pathes = e.Data.GetData(DataFormats.FileDrop) as string[];
            // Modifiers are read again at drop time. Shift or Ctrl (the Copy effect) goes to
            // OpenPathes; otherwise (Link) the paths open as new windows.
            if (IsShiftKeyDown || IsCtrlKeyDown)
            {
                Core.OpenPathes(pathes, true);
            }
            else
            {
                Core.OpenNewExplorers(pathes, true);
            }
        }

        private void MainWindow_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.windowListBox.UnselectAll();
        }

        private void WindowContextMenu_AlwaysOnTop_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        private void WindowContextMenu_AlwaysOnTop_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }

        private void WindowContextMenu_Minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void WindowContextMenu_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WindowContextMenu_Help_Click(object sender, RoutedEventArgs e)
        {
            Core.OpenHelp();
        }

        private void WindowContextMenu_About_Click(object sender, RoutedEventArgs e)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var titleString = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            var version = assembly.GetName().Version;
            var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
            var version_str = $"{titleString}\nversion {version}\n{copyright}";
            MessageBox.Show(this, version_str, "About");
        }

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears first, so any selection made later by OnUpdateItems for the new window stands
            // alone.
            this.windowListBox.UnselectAll();
            Core.OpenNewExplorer();
        }

        private void OpenButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Refreshes the clipboard data before the items below are enabled from it, so they
            // reflect the clipboard at opening time.
            Core.UpdateClipboardInfo();

            var cm = (e.Source as Button).ContextMenu;
            // Only the three named items are touched, each enabled when its view-model list is not
            // empty; any other item keeps its state.
            foreach (var item in cm.MenuItems())
            {
                switch (item.Name)
                {
                    case "openFolderOnClipboardMenuItem":
                        item.IsEnabled = !DataContext.ClipboardDirectories.IsEmpty();
                        break;
                    case "openFileOnClipboardMenuItem":
                        item.IsEnabled = !DataContext.ClipboardFiles.IsEmpty();
                        break;
                    case "openHistoryMenuItem":
                        item.IsEnabled = !DataContext.OpenHistory.IsEmpty();
                        break;
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window behind every selected item; nothing happens when none is selected.
            DataContext.Items.Where(i => i.IsSelected).ForEach(i => i.Window.Close());
        }

        private void WindowMenuGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A first click records the position. A double-click minimizes all listed windows and
            // clears the selection. Both cases continue to DragMove.
            switch (e.ClickCount)
            {
                case 1:
                    this.windowMoveStartPos = new Point(this.Left, this.Top);
                    break;

                case 2:
                    DataContext.Items.ForEach(i => i.Window.Minimize());
                    this.windowListBox.UnselectAll();
                    break;
            }
            // DragMove blocks until the button is released, so the grid does not get its usual
            // mouse-up. Raising a synthetic MouseLeftButtonUp afterwards lets the up handler run.
            this.DragMove();

            windowMenuGrid.RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
            {
                RoutedEvent = MouseLeftButtonUpEvent
            });
        }

        private void WindowMenuGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // An unchanged position means a click, not a drag, so the selected windows are
            // minimized. After a double-click the stored position is still the first click's, but
            // the selection is already cleared, so nothing more is minimized.
            if (this.windowMoveStartPos == new Point(this.Left, this.Top))
            {
                DataContext.Items.Where(i => i.IsSelected).ForEach(i => i.Window.Minimize());
                this.windowListBox.UnselectAll();
            }
        }

        private void WindowMenuGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The checkbox mirrors Topmost, and Help is enabled only if the readme file exists at
            // the moment of opening.
            windowMenuGrid.ContextMenu.MenuItem("windowAlwaysOnTopContextMenuItem").IsChecked = this.Topmost;
            windowMenuGrid.ContextMenu.MenuItem("windowHelpContextMenuItem").IsEnabled = File.Exists(Core.ReadmeFilePath);
        }

        private void WindowListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Loading is offered only when a saved positions file exists.
            this.windowListBox.ContextMenu.MenuItem("loadWindowPositionsMenuItem").IsEnabled = File.Exists(Core.WindowPositionsFilePath);
        }

        private void WindowListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shows each newly selected item's window and leaves deselected ones alone, pausing
            // the UI thread about 1 ms between each.
            e.AddedItems.Cast<ViewWindowObject>().ForEach(i =>
            {
                i.Window.Show();
                Thread.Sleep(1);
            });
        }

        private void WindowListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A plain click starts a fresh selection; with Shift or Ctrl the current selection is
            // kept so it can be extended.
            if (!IsShiftKeyDown && !IsCtrlKeyDown)
            {
                this.windowListBox.UnselectAll();
            }
        }

        private void WindowListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The flag stops the next OnUpdateItems from replacing this select-all with the
            // foreground window's item.
            this.skipItemSelectUpdate = true;
            this.windowListBox.SelectAll();
        }

        private void WindowListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swallowing the press keeps a right-click from changing which item is selected.
            e.Handled = true;
        }

        private void WindowListBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging with the left button selects each item passed over, and the flag keeps that
            // selection through the next item update.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.skipItemSelectUpdate = true;
                (sender as ListBoxItem).IsSelected = true;
            }
        }

        private void QuickAccessMenuItem_Item_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes false as the second argument, unlike the history and clipboard handlers,
            // which pass true.
            Core.OpenPath((e.Parameter as QuickAccessInfo).Path, false);
        }

        private void OpenProcessFolderMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Refreshes the core's data when the submenu opens, so its items match that moment.
            Core.UpdateExecProcInfo();
        }

        private void OpenProcessFolderMenuItem_Item_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the folder holding the item's process executable. Reading MainModule can
            // throw, for example for an exited or inaccessible process, and any exception skips
            // the open silently.
            try
            {
                var path = Path.GetDirectoryName((e.Parameter as ViewWindowObject).Window.Process.MainModule.FileName);
                Core.OpenNewExplorer(path, true);
            }
            catch { }
        }

        private void OpenFolderOnClipboardMenuItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // A double-click opens every clipboard directory at once; a single item click opens
            // just that one.
            Core.OpenNewExplorers(DataContext.ClipboardDirectories.Select(i => i.Value), true);
        }

        private void OpenFolderOnClipboardMenuItem_Item_Click(object sender, ExecutedRoutedEventArgs e)
        {
            Core.OpenNewExplorer(e.Parameter as NotifyString, true);
        }

        private void OpenFileOnClipboardMenuItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            Core.OpenFiles(DataContext.ClipboardFiles.Select(i => i.Value), true);
        }

        private void OpenFileOnClipboardMenuItem_Item_Click(object sender, ExecutedRoutedEventArgs e)
        {
            Core.OpenFile(e.Parameter as NotifyString, true);
        }
        private void OpenHistoryMenuItem_Item_Click(object sender, ExecutedRoutedEventArgs e)
        {
            Core.OpenPath(e.Parameter as NotifyString, true);
        }

        private void CloseExplorerContextMenu_CloseAllExplorers_Click(object sender, RoutedEventArgs e)
        {
            // Closes every listed window, selected or not.
            DataContext.Items.ForEach(i => i.Window.Close());
        }

        private void LoadWindowPositionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Core.LoadWindowPositions();
        }

        private void SaveWindowPositionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Core.SaveWindowPositions();
        }

        private void OnLoadConfig(ExplorerSupporterConfig config)
        {
            // Holding both Shift and Ctrl at load ignores the whole config: position, size, panel
            // sizes and Topmost stay as they are.
            if (IsShiftKeyDown && IsCtrlKeyDown) return;

            // Holding just one of them keeps the saved size but ignores the saved position.
            var homePos = IsShiftKeyDown || IsCtrlKeyDown;
            var handle = this.ToHandle();
            var winPlacement = GetWindowPlacement(handle);
            // The normal rectangle is first sized from the WPF Width and Height, so a config
            // without a size still gives a consistent rectangle. For example, left 100 and Width
            // 300 give right 400.
            winPlacement.rcNormalPosition.right = winPlacement.rcNormalPosition.left + (int)this.Width;
            winPlacement.rcNormalPosition.bottom = winPlacement.rcNormalPosition.top + (int)this.Height;
            if (!homePos)
            {
                // The position is applied only when both Left and Top are saved; a partial pair is
                // ignored.
                if (config.Window.Left.HasValue && config.Window.Top.HasValue)
                {
                    winPlacement.rcNormalPosition.SetPosLeftTop(config.Window.Left.Value, config.Window.Top.Value);
                }
            }
            // Zero or negative sizes count as unset and keep the size computed above.
            if (config.Window.Width > 0)
            {
                winPlacement.rcNormalPosition.Width = config.Window.Width;
            }
            if (config.Window.Height > 0)
            {
                winPlacement.rcNormalPosition.Height = config.Window.Height;
            }
            SetWindowPlacement(handle, winPlacement);

            if (config.Window.ButtonPanelWidth.HasValue)      // NOTE: Buttonパネルが列で分離されていると言う解釈なので、ウインドウの横幅方向はButtonPanelWidth。
            {
                this.menuColumnDefinition.Width = new GridLength(config.Window.ButtonPanelWidth.Value);
            }
            // Panel sizes are restored only when saved.
            if (config.Window.ButtonPanelHeight.HasValue)
            {
                this.menuButtonRowDefinition.Height = new GridLength(config.Window.ButtonPanelHeight.Value);
            }
            this.Topmost = config.Window.Topmost;
        }

        private void OnPreviewSaveConfig(ExplorerSupporterConfig config)
        {
            // Stores the normal (restored) rectangle rather than the current bounds, so a
            // minimized or maximized window still records its restored placement.
            var winPlacement = GetWindowPlacement(this.ToHandle());
            config.Window.Left = winPlacement.rcNormalPosition.left;
            config.Window.Top = winPlacement.rcNormalPosition.top;
            config.Window.Width = winPlacement.rcNormalPosition.Width;
            config.Window.Height = winPlacement.rcNormalPosition.Height;
            config.Window.ButtonPanelWidth = (int)this.menuColumnDefinition.Width.Value;      // NOTE: Buttonパネルが列で分離されていると言う解釈なので、ウインドウの横幅方向はButtonPanelWidth。
            // Grid sizes are truncated to int; OnLoadConfig turns them back into pixel
            // GridLengths.
            config.Window.ButtonPanelHeight = (int)this.menuButtonRowDefinition.Height.Value;
            config.Window.Topmost = this.Topmost;
        }

        private void OnNewExplorer()
        {
            // Each request raises the pending count; OnUpdateItems uses it up as new items arrive.
            this.newExplorerCount++;
        }

        private void OnUpdateItems(ViewWindowObject[] appends, ViewWindowObject[] removes)
        {
            // With requests pending, the list scrolls to its last item and up to that many
            // appended items are selected. With a count of 2 and three appended, the first two are
            // selected and the count goes to −1, then is clamped to 0. With a count of 3 and one
            // appended, one item is selected and 2 stay pending.
            if (this.newExplorerCount > 0)
            {
                // スクロール位置 / Select
                DataContext.Items.LastOrDefault()?.Chain(item => this.windowListBox.ScrollIntoView(item));
                appends.Take(this.newExplorerCount).ForEach(item => item.IsSelected = true);
                this.newExplorerCount -= appends.Length;
                if (this.newExplorerCount < 0)
                {
                    this.newExplorerCount = 0;
                }
            }

            // Selection follows the foreground window only when that window changed and is not
            // this one, so activating the list keeps its selection.
            var fWindow = GetForegroundWindow();
            if (!this.skipItemSelectUpdate)
            {
                if (fWindow != lastForegroundWindow && fWindow != this.ToHandle())
                {
                    // With Shift or Ctrl the foreground item is added to the selection, or
                    // everything is cleared if it is not listed. Otherwise it becomes the only
                    // selected item.
                    if (IsShiftKeyDown || IsCtrlKeyDown)
                    {
                        var selectWindow = this.windowListBox.Items.Cast<ViewWindowObject>().FirstOrDefault(i => i.Window.HWnd == fWindow);
                        if (selectWindow == null)
                        {
                            this.windowListBox.UnselectAll();
                        }
                        else
                        {
                            selectWindow.IsSelected = true;
                        }
                    }
                    else
                    {
                        this.windowListBox.Items.Cast<ViewWindowObject>().ForEach(i => i.IsSelected = i.Window.HWnd == fWindow);
                    }
                }
            }
            // The skip flag lasts exactly one update. The foreground handle is recorded even when
            // the selection was skipped, so a later update does not react to the same change.
            this.skipItemSelectUpdate = false;
            this.lastForegroundWindow = fWindow;
        }
    }
}
