/*
 * Ties the window list, quick access entries, open history and clipboard lists in the view model
 * to files beside the executable. Start loads the config, quick access, history and saved window
 * handles, then starts the explorer manager's timer; disposing saves config, history and window
 * list. The explorer manager's callback compares the listed windows with the current explorers by
 * handle, removes and appends items, applies any reserved placements and raises OnUpdateItems.
 * Config values pass through the OnLoadConfig and OnPreviewSaveConfig events, so subscribers read
 * or fill the sections.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ExplorerSupporter
{
    using Veldadex.Utils;
    using Veldadex.Utils.Windows;
    using static Veldadex.Utils.Windows.Native.User32;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;

    internal class ExplorerSupporterCore : IDisposable
    {
        /// <summary>
        /// This number is written into every saved config. On load, a different number makes the
        /// file be rewritten, and a number below 1 also moves the old-named files.
        /// </summary>
        public static int ConfigVersion { get; } = 1;
        public MainWindowViewModel DataContext { get; }
        /// <summary>
        /// Filled by LoadWindowPositions and kept until the list has at least as many windows.
        /// ApplyReservedWindowPositions then uses it once and sets it back to null.
        /// </summary>
        private WindowPlacement[] reservedWindowPositions = null;
        /// <summary>
        /// Set after the first Dispose so that End does not run, and save, a second time.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// <see cref="ExplorerSupporterConfig"/> が読み込まれた時のイベント
        /// </summary>
        public event Action<ExplorerSupporterConfig> OnLoadConfig;

        /// <summary>
        /// <see cref="ExplorerSupporterConfig"/> が保存される直前のイベント
        /// </summary>
        public event Action<ExplorerSupporterConfig> OnPreviewSaveConfig;

        /// <summary>
        /// 新規にエクスプローラが作られた時に呼ばれるイベント
        /// </summary>
        public event Action OnNewExplorer;

        /// <summary>
        /// エクスプローラのリストのアイテムが変更された時に呼ばれるイベント
        /// </summary>
        public event Action<ViewWindowObject[], ViewWindowObject[]> OnUpdateItems;

        public string StartupDir { get; }

        public string ConfigFilePath { get; }

        public string ReadmeFilePath { get; }

        public string QuickAccessFileName { get; }

        public string OpenHistoryFilePath { get; }

        public string WindowListFilePath { get; }

        public string WindowPositionsFilePath { get; }

        /// <summary>
        /// Both old paths are named after the executable. LoadConfig moves them to the new names
        /// when the config version is below 1.
        /// </summary>
        private string OldWindowListFilePath { get; }

        private string OldWindowPositionsFilePath { get; }

        /// <summary>
        /// Its change callback, set in the constructor, keeps DataContext.Items in step with the
        /// explorers found.
        /// </summary>
        private WindowObjectManager ExplorerManager { get; }

        /// <summary>
        /// This manager has no callback and is refreshed only when UpdateExecProcInfo is called.
        /// </summary>
        private WindowObjectManager ExecProcManager { get; }

        public ExplorerSupporterCore(MainWindowViewModel dataContext)
        {
            this.DataContext = dataContext;

            this.StartupDir = System.Windows.Forms.Application.StartupPath;
            // The name comes from the first command-line argument, so a copy started as Tool.exe
            // reads Tool.ini and looks for Tool.history and Tool.position.
            string exeName = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);

            this.ConfigFilePath = $@"{StartupDir}\{exeName}.ini";
            this.ReadmeFilePath = $@"{StartupDir}\Readme.txt";

            // Used both as the GetFiles search pattern and, through its extension, as an exact
            // filter in LoadQuickAccess.
            this.QuickAccessFileName = @"QuickAccess*.txt";

            this.OpenHistoryFilePath = $@"{StartupDir}\OpenHistory.save";
            this.WindowListFilePath = $@"{StartupDir}\WindowList.save";
            this.WindowPositionsFilePath = $@"{StartupDir}\WindowPositions.save";

            this.OldWindowListFilePath = $@"{StartupDir}\{exeName}.history";
            this.OldWindowPositionsFilePath = $@"{StartupDir}\{exeName}.position";

            // Handles are compared with HWndEqualityComparer. For example, listed {A, B} and
            // current explorers {B, C} give deleted {A} and added {C}.
            this.ExplorerManager = new WindowObjectManager(WindowGetter.GetExplorers, (sender, e) =>
            {
                WindowObject[] listedWindows = DataContext.Items.Select(item => item.Window).ToArray();
                WindowObject[] explorers = this.ExplorerManager.Items.ToArray();
                WindowObject[] deletedWindows = listedWindows
                    .Except(explorers, WindowObject.HWndEqualityComparer)
                    .ToArray();
                WindowObject[] addedWindows = explorers
                    .Except(listedWindows, WindowObject.HWndEqualityComparer)
                    .ToArray();

                ViewWindowObject[] deleted = this.DataContext.Items.RemoveWindows(deletedWindows);
                this.DataContext.Items.UpdateAllViewTexts();
                ViewWindowObject[] appended = this.DataContext.Items.AppendWindows(addedWindows);

                // This runs after the append, so newly opened explorers count toward the number of
                // windows that the reserved placements need.
                this.ApplyReservedWindowPositions();

                this.OnUpdateItems?.Invoke(appended, deleted);
            }, TimeSpan.FromMilliseconds(100));

            this.ExecProcManager = new WindowObjectManager(WindowGetter.GetExecProcs);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Saving happens only on the disposing path.
                    this.End();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public void Start()
        {
            // The config is loaded first because it moves an old window list to WindowListFilePath
            // before LoadWindowList reads that path. Each result is discarded, so one failed
            // loader does not stop the others.
            _ = this.LoadConfig();

            _ = this.LoadQuickAccess();
            _ = this.LoadOpenHistory();

            _ = this.LoadWindowList();

            // The saved handles are given to the manager before its timer starts.
            this.ExplorerManager.TimerStart();
        }

        private void End()
        {
            // Each save runs even when an earlier one returned false.
            _ = this.SaveConfig();

            _ = this.SaveOpenHistory();

            _ = this.SaveWindowList();
        }

        #region Config

        /// <summary>
        /// Returns false if the ini cannot be read. Otherwise it returns true when the version
        /// already matches, or else the result of rewriting the file.
        /// </summary>
        private bool LoadConfig()
        {
            ExplorerSupporterConfig config = new ExplorerSupporterConfig();

            try
            {
                ConfigFile file = new ConfigFile(this.ConfigFilePath);
                file.GetValues(config);
            }
            catch
            {
                return false;
            }

            // A version below 1, as in a fresh ExplorerSupporterConfig, marks the old file layout.
            if (config.General.Version < 1)
            {
                if (File.Exists(this.OldWindowListFilePath))
                {
                    // File.Move throws when the target already exists. The error is swallowed, so
                    // the old file stays and the newer file is kept.
                    SkipErr(() => File.Move(this.OldWindowListFilePath, this.WindowListFilePath));
                }

                if (File.Exists(this.OldWindowPositionsFilePath))
                {
                    SkipErr(() => File.Move(this.OldWindowPositionsFilePath, this.WindowPositionsFilePath));
                }
            }

            void SkipErr(Action action)
            {
                try { action.Invoke(); } catch { }
            }

            // Subscribers get the config after any file moves, even when the version is old.
            this.OnLoadConfig?.Invoke(config);

            if (config.General.Version == ExplorerSupporterCore.ConfigVersion)
            {
                return true;
            }

            // For example, a file with Version 0 is rewritten with Version 1 after the handlers
            // have read it.
            return this.WriteConfigFile(config);
        }

        private bool SaveConfig()
        {
            // Starts from empty sections, so a value is saved only if an OnPreviewSaveConfig
            // handler fills it in.
            ExplorerSupporterConfig config = new ExplorerSupporterConfig();

            this.OnPreviewSaveConfig?.Invoke(config);

            return this.WriteConfigFile(config);
        }

        private bool WriteConfigFile(ExplorerSupporterConfig config)
        {
            config.General.Version = ExplorerSupporterCore.ConfigVersion;

            try
            {
                // The existing ini is loaded first when present, and the values are set onto it,
                // so a first save creates the file.
                ConfigFile file = new ConfigFile().ChainIf(_ => File.Exists(this.ConfigFilePath), i => i.Load(this.ConfigFilePath));
                file.SetValues(config);
                file.Save(this.ConfigFilePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Window operation

        private bool LoadQuickAccess()
        {
            // The pattern's extension, ".txt", is compared exactly, with case mattering, because a
            // three-letter extension in a GetFiles pattern also matches longer extensions that
            // start with it.
            string ext = Path.GetExtension(this.QuickAccessFileName);
            // Sorted by path so groups appear in a stable order; ToArray runs every file before All
            // looks for a false.
            bool allSucceed = Directory.GetFiles(this.StartupDir, this.QuickAccessFileName)
                .Where(path => Path.GetExtension(path) == ext)
                .OrderBy(path => path)
                .Select(path =>
                {
                    bool succeed = false;

                    // The file can vanish between listing and reading. A missing or unreadable
                    // file still gets a separator but makes the result false.
                    if (File.Exists(path))
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be read while another process has
                            // it open for writing.
                            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (StreamReader reader = new StreamReader(fs))
                            {
                                this.DataContext.QuickAccess.AppendPathes(reader.ReadLines());
                                succeed = true;
                            }
                        }
                        catch { }
                    }

                    // A separator follows every file. For example, two files give A's entries, a
                    // separator, B's entries and a separator, and the last one is removed below.
                    this.DataContext.QuickAccess.AddSeparator();

                    return succeed;
                })
                .ToArray()
                .All(succeed => succeed);

            // With no matching files the list stays empty and nothing is removed.
            if (this.DataContext.QuickAccess.Count > 0)
            {
                this.DataContext.QuickAccess.RemoveAt(this.DataContext.QuickAccess.Count - 1);
            }

            return allSucceed;
        }

        private bool LoadOpenHistory()
        {
            // A missing file leaves the history empty and returns false.
            if (!File.Exists(this.OpenHistoryFilePath))
            {
                return false;
            }

            try
            {
                using (FileStream fs = new FileStream(this.OpenHistoryFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs))
                {
                    // Paths that no longer exist as a file or folder are dropped. The rest are
                    // added at the end in file order.
                    reader.ReadLines()
                        .Where(path => File.Exists(path) || Directory.Exists(path))
                        .ForEach(path => this.DataContext.OpenHistory.AddLastAsUnique(path));
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool SaveOpenHistory()
        {
            try
            {
                // The file is overwritten, in the order the history holds its entries.
                using (StreamWriter writer  = new StreamWriter(this.OpenHistoryFilePath))
                {
                    writer.WriteLines(this.DataContext.OpenHistory.Select(i => i.Value));
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void RegistOpenHistory(string path)
        {
            // New entries go to the front, so the saved file lists the most recent first.
            this.DataContext.OpenHistory.AddFirstAsUnique(path);
        }

        private bool LoadWindowList()
        {
            if (!File.Exists(this.WindowListFilePath))
            {
                return false;
            }

            try
            {
                using (FileStream fs = new FileStream(this.WindowListFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader  = new StreamReader(fs))
                {
                    // Lines that ToIntPtr cannot turn into a handle are skipped. The query is lazy
                    // and is consumed by SetItems while the reader is still open.
                    IEnumerable<IntPtr> hWnds = reader.ReadLines()
                        .Select(i => i.ToIntPtr())
                        .Where(i => i.HasValue)
                        .Select(i => i.Value);

                    this.ExplorerManager.SetItems(hWnds);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool SaveWindowList()
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(this.WindowListFilePath))
                {
                    // Each handle is written as a decimal string, one per line, in list order.
                    IEnumerable<string> hWnds = this.DataContext.Items.Select(i => i.Window.HWnd.ToString());

                    writer.WriteLines(hWnds);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Not called by Start. It reserves the saved placements and opens enough plain explorers
        /// to reach their count; the change callback applies them once the windows appear. A null
        /// deserialization result makes Count throw, and that ends in false.
        /// </summary>
        public bool LoadWindowPositions()
        {
            if (!File.Exists(this.WindowPositionsFilePath))
            {
                return false;
            }

            try
            {
                using (FileStream fs = new FileStream(this.WindowPositionsFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(WindowPlacement[]));
                    this.reservedWindowPositions = serializer.Deserialize(reader) as WindowPlacement[];

                    int missingCount = this.reservedWindowPositions.Count() - this.DataContext.Items.Count();
                    // For example, 5 saved placements and 3 listed windows open 2 explorers. A
                    // negative difference opens none.
                    for (int i = 0; i < missingCount; i++)
                    {
                        this.OpenNewExplorer();
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool SaveWindowPositions()
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(this.WindowPositionsFilePath))
                {
                    // Only items that IsExplorerFolderWindow accepts are saved, in list order.
                    WindowPlacement[] positions = this.DataContext.Items
                        .Where(i => i.Window.IsExplorerFolderWindow())
                        .Select(i => i.Window.WindowPlacement).ToArray();

                    XmlSerializer serializer = new XmlSerializer(typeof(WindowPlacement[]));
                    serializer.Serialize(writer, positions);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void ApplyReservedWindowPositions()
        {
            // While there are fewer windows than placements, the reservation is kept and checked
            // again on the next callback.
            if (reservedWindowPositions == null || reservedWindowPositions.Count() > this.DataContext.Items.Count())
            {
                return;
            }

            // Placement i goes to item i. Minimized ones are minimized first, then given their
            // placement.
            reservedWindowPositions.ForEach((pos, index) =>
            {
                WindowObject window = this.DataContext.Items[index].Window;

                if (pos.showCmd == ShowWindowCommands.SHOWMINIMIZED)
                {
                    window.Minimize();
                }
                window.SetWindowPlacement(pos);
            });

            reservedWindowPositions = null;
        }

        #endregion

        #region Exec Proc operation

        /// <summary>
        /// 実行中のプロセス情報を更新する
        /// </summary>
        public void UpdateExecProcInfo()
        {
            // The list is rebuilt from scratch on every call.
            this.DataContext.ExecProcs.Clear();

            this.ExecProcManager.UpdateItems();

            IEnumerable<WindowObject> items = this.ExecProcManager.Items
                .Select(window =>
                {
                    try
                    {
                        // MainModule can throw for processes that cannot be inspected, and those
                        // become null and are dropped. The lower-cased path leaves one window per
                        // executable regardless of case, then the list is sorted by process name.
                        return new { window, name = window.Process.ProcessName, path = window.Process.MainModule.FileName.ToLower() };
                    }
                    catch
                    {
                        return null;
                    }
                })
                .Where(i => i != null)
                .Distinct(i => i.path)
                .OrderBy(i => i.name)
                .Select(i => i.window);

            this.DataContext.ExecProcs.AppendWindows(items);
        }

        #endregion

        #region Clipboard operation

        /// <summary>
        /// クリップボード情報を更新する
        /// </summary>
        public void UpdateClipboardInfo()
        {
            this.DataContext.ClipboardDirectories.Clear();
            this.DataContext.ClipboardFiles.Clear();

            // Non-text clipboard content leaves both lists empty.
            if (!System.Windows.Clipboard.ContainsText())
            {
                return;
            }

            string text = System.Windows.Clipboard.GetText().Replace('/', '\\');
            // The whole text is first tried as one path with its line breaks removed, for a path
            // that wraps across lines. If that yields any folder or file, splitting is skipped.
            string oneLine = text.Replace("\r", "").Replace("\n", "");
            if (AppendDirsFiles(new string[] { oneLine }))
            {
                return;
            }

            // Otherwise the text is split on tabs and line breaks. Each piece is trimmed, passed
            // through EraseEnclosure and expanded for environment variables, and empty pieces are
            // dropped.
            string[] splitPathes = text
                .Split('\t', '\r', '\n')
                .Select(i => i.Trim())
                .Select(i => i.EraseEnclosure("'\""))
                .Select(i => Environment.ExpandEnvironmentVariables(i))
                .Where(i => !i.IsEmpty())
                .ToArray();

            _ = AppendDirsFiles(splitPathes);

            // Turns each string into a folder: with a trailing backslash it must exist; otherwise
            // the string plus a backslash if that is a folder, or else its parent. For example, an
            // existing file "C:\a\b.txt" gives "C:\a\" and is also listed as a file. Returns true
            // if anything was added.
            bool AppendDirsFiles(string[] pathes)
            {
                bool appended = false;

                pathes
                    .Select(i =>
                    {
                        // Needed because Last would throw on an empty string.
                        if (i == "")
                        {
                            return null;
                        }
                        else if (i.Last() == '\\')
                        {
                            if (!Directory.Exists(i))
                            {
                                return null;
                            }
                            return i;
                        }

                        int separatorIndex = i.LastIndexOf('\\');
                        // A bare name such as "readme.txt" has no folder part and is skipped, even
                        // if it exists relative to the working folder.
                        if (separatorIndex < 0)
                        {
                            return null;
                        }

                        string ensuredDirPath = i + "\\";
                        if (Directory.Exists(ensuredDirPath))
                        {
                            return ensuredDirPath;
                        }

                        ensuredDirPath = i.Substring(0, separatorIndex + 1);
                        if (Directory.Exists(ensuredDirPath))
                        {
                            return ensuredDirPath;
                        }

                        return null;
                    })
                    .Where(i => i != null)
                    .Where(i => System.IO.Path.IsPathRooted(i))
                    .Distinct()
                    .Do(i => this.DataContext.ClipboardDirectories.AddString(i))
                    .ForEach(_ => appended = true);

                pathes
                    .Where(i => File.Exists(i))
                    .Where(i => System.IO.Path.IsPathRooted(i))
                    .Distinct()
                    .Do(i => this.DataContext.ClipboardFiles.AddString(i))
                    .ForEach(_ => appended = true);

                return appended;
            }
        }

        #endregion

        #region Explorer operation

        public void OpenNewExplorer()
        {
            // Opens the default explorer window without history or OnNewExplorer;
            // LoadWindowPositions uses it to make up missing windows.
            _ = Process.Start("explorer.exe");
        }

        public void OpenNewExplorer(string path, bool addHistory)
        {
            // A file path is cut to its folder, so the folder opens, and history records that
            // normalized folder.
            path = path.ToExplorerPath();
            _ = Process.Start("explorer.exe", path);

            if (addHistory)
            {
                this.RegistOpenHistory(path);
            }

            this.OnNewExplorer?.Invoke();
        }

        public void OpenNewExplorers(IEnumerable<string> pathes, bool addHistory)
        {
            // Shortcuts are resolved (extension compared ignoring case) before normalizing.
            // Distinct then opens one window per folder: "C:\a\x.txt" and "C:\a\y.txt" both become
            // "C:\a\".
            pathes
                .Select(i => (System.IO.Path.GetExtension(i).Equals(".lnk", StringComparison.OrdinalIgnoreCase) ? Windows.GetLinkPath(i) : i))
                .Select(i => i.ToExplorerPath())
                .Distinct()
                .ForEach(i => this.OpenNewExplorer(i, addHistory));
        }

        #endregion


        #region File operation


        public void OpenFile(string path, bool addHistory)
        {
            // The path is started as given, and history records it unchanged.
            _ = Process.Start(path);

            if (addHistory)
            {
                this.RegistOpenHistory(path);
            }
        }

        public void OpenFiles(IEnumerable<string> pathes, bool addHistory)
        {
            pathes.ForEach(i => this.OpenFile(i, addHistory));
        }


        #endregion

        #region Folder operation

        public void OpenPath(string path, bool addHistory)
        {
            // Anything that is not an existing file, including a missing path, goes to explorer
            // through ToExplorerPath.
            if (File.Exists(path))
            {
                this.OpenFile(path, addHistory);
            }
            else
            {
                this.OpenNewExplorer(path, addHistory);
            }
        }

        public void OpenPathes(IEnumerable<string> pathes, bool addHistory)
        {
            pathes.ForEach(i => this.OpenPath(i, addHistory));
        }

        #endregion


        #region Other

        public void OpenHelp()
        {
            // The readme is opened without being added to history.
            this.OpenFile(this.ReadmeFilePath, false);
        }

        #endregion
    }
}
