/*
 * Read-only view of a window's native handle, owning thread and process, active and visible state,
 * window text, long parameters and placement.
 */
using System;
using System.Diagnostics;

using Veldadex.Utils.Windows.Native;

namespace Veldadex.Utils.Windows
{
    public interface IReadOnlyWindowObject
    {
        /// <summary>
        /// Native handle that the other members are read for.
        /// </summary>
        IntPtr HWnd { get; }

        uint ThreadId { get; }

        uint ProcessId { get; }

        Process Process { get; }

        bool IsActive { get; }

        bool IsWindow { get; }

        bool IsWindowVisible { get; }

        string WindowText { get; }

        User32.WindowLongParams WindowLongParams { get; }

        User32.WindowPlacement WindowPlacement { get; }
    }
}
