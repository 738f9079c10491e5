/*
 * Lists windows from User32.EnumWindows as WindowObjects, keeping only visible ones with a
 * non-empty title. GetExplorers feeds ExplorerSupporterCore's explorer manager, and GetExecProcs
 * feeds its running-process list.
 */
namespace ExplorerSupporter
{
    using Veldadex.Utils.Windows;
    using Veldadex.Utils.Windows.Native;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    static class WindowGetter
    {
        /// <summary>
        /// 表示中のエクスプローラのウィンドウを列挙する
        /// </summary>
        public static IEnumerable<WindowObject> GetExplorers()
        {
            // The process ids are taken once per call. The returned query is lazy, so its filters
            // run when the caller enumerates it, against this snapshot.
            List<uint> processIds = Process.GetProcesses()
                .Where(p => p.ProcessName == "explorer")
                .Select(p => (uint)p.Id)
                .ToList();

            return User32.EnumWindows()
                .Select(hWnd => new WindowObject(hWnd))
                .Where(i => i.IsWindowVisible)
                .Where(i => i.WindowText != "")
                .Where(i => processIds.Contains(i.ProcessId))
                .Where(i => i.GetExplorerType() != ExplorerType.System);
        }

        /// <summary>
        /// 表示中の実行プロセスのウィンドウを列挙する
        /// </summary>
        public static IEnumerable<WindowObject> GetExecProcs()
        {
            // Unlike GetExplorers, there is no process or style filter, so windows of any process
            // are included.
            return User32.EnumWindows()
                .Select(hWnd => new WindowObject(hWnd))
                .Where(i => i.IsWindowVisible)
                .Where(i => i.WindowText != "");
        }
    }
}
