/*
 * Wraps a window handle as WindowObject, whose properties query the live window through user32 on
 * every read. WindowObjectManager keeps a refreshed array of such objects. The manager gets the
 * list from a caller-supplied function, either on demand through UpdateItems or on each tick of a
 * DispatcherTimer, then replaces Items and raises OnUpdate. InitTimer must run before TimerStart
 * or TimerStop, and the three-argument constructor does this.
 */
using Veldadex.Utils.Windows.Native;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Veldadex.Utils.Windows {
    public class WindowObject : IReadOnlyWindowObject {

        /// <summary>
        /// Keys each window by its handle, with null mapped to IntPtr.Zero, so two objects built
        /// for the same handle compare equal.
        /// </summary>
        public static IEqualityComparer<WindowObject> HWndEqualityComparer { get; } = new EqualityComparer<WindowObject, IntPtr>(i => i?.HWnd ?? IntPtr.Zero);

        public IntPtr HWnd { get; }
        public uint ThreadId { get; }
        public uint ProcessId { get; }

        /// <summary>
        /// Looks the process up again on each read; GetProcessById throws ArgumentException when no
        /// process with that id is running.
        /// </summary>
        public Process Process => Process.GetProcessById((int)ProcessId);

        /// <summary>
        /// True only when this window is the system's foreground window.
        /// </summary>
        public bool IsActive => User32Native.GetForegroundWindow() == HWnd;
        public bool IsWindow => User32Native.IsWindow(HWnd);
        public bool IsWindowVisible => User32Native.IsWindowVisible(HWnd);
        public string WindowText => User32.GetWindowText(HWnd, 1024).ToString();
        public User32.WindowLongParams WindowLongParams => User32.GetWindowLongParams(HWnd);
        public User32.WindowPlacement WindowPlacement => User32.GetWindowPlacement(HWnd);

        /// <summary>
        /// Thread and process ids are read once here, while the other properties query the window
        /// on each access.
        /// </summary>
        public WindowObject(IntPtr hWnd) {
            this.HWnd = hWnd;
            this.ThreadId = User32Native.GetWindowThreadProcessId(HWnd, out var processId);
            this.ProcessId = processId;
        }

        public bool Close() {
            if (!IsWindow) {
                return false;
            }
            // Posts the message and returns without waiting for it to be handled, so true means
            // only that the handle was a window when checked.
            User32Native.PostMessage(HWnd, 0x0112, (IntPtr)0xF060, IntPtr.Zero);
            return true;
        }
        public bool Show() {
            if (!IsWindow) {
                return false;
            }
            // A minimized window is first shown in its previous size without activating it; the
            // returned result comes from SetForegroundWindow.
            if (User32Native.IsIconic(HWnd)) {
                User32Native.ShowWindow(HWnd, (int)User32.ShowWindowCommands.SHOWNOACTIVATE);
            }
            return User32Native.SetForegroundWindow(HWnd);
        }
        public bool Minimize() {
            if (!IsWindow) {
                return false;
            }
            // ShowWindow's result reports whether the window was visible before the call, not
            // whether minimizing succeeded.
            return User32Native.ShowWindow(HWnd, (int)User32.ShowWindowCommands.SHOWMINNOACTIVE);
        }
        public void SetWindowPlacement(User32.WindowPlacement val) =>
            User32.SetWindowPlacement(HWnd, val);

        public override string ToString() =>
            $"{WindowText}({HWnd})";
    }

    public class WindowObjectManager {
        public delegate void UpdateEventHandler(object sender, EventArgs e);
        public event UpdateEventHandler OnUpdate;
        /// <summary>
        /// Replaced by a new array on each SetItems, so an array a caller already holds keeps the
        /// older snapshot.
        /// </summary>
        public WindowObject[] Items { get; private set; } = Array.Empty<WindowObject>();
        private readonly Func<IEnumerable<WindowObject>> targetGetter;
        private DispatcherTimer timer;

        public WindowObjectManager(Func<IEnumerable<WindowObject>> targetGetter) {
            this.targetGetter = targetGetter;
        }
        public WindowObjectManager(
            Func<IEnumerable<WindowObject>> targetGetter,
            UpdateEventHandler onUpdate,
            TimeSpan updateInterval
        ) : this(targetGetter) {
            OnUpdate = onUpdate;
            InitTimer(updateInterval);
        }

        /// <summary>
        /// Creates the timer in a stopped state, so TimerStart must follow. Calling TimerStart or
        /// TimerStop before this throws NullReferenceException, because timer is still null. Ticks
        /// run on the dispatcher of the thread that calls this method, and so do targetGetter and
        /// OnUpdate.
        /// </summary>
        public void InitTimer(TimeSpan updateInterval) {
            timer = new DispatcherTimer {
                Interval = updateInterval,
            };
            timer.Tick += (sender, e) => {
                UpdateItems();
            };
        }
        public void TimerStart() => timer.Start();
        public void TimerStop() => timer.Stop();

        public void UpdateItems() {
            SetItems(targetGetter());
        }
        public void SetItems(IEnumerable<WindowObject> items) {
            // ToArray evaluates a lazy sequence once per update; OnUpdate fires even when the
            // contents did not change.
            this.Items = items.ToArray();
            OnUpdate?.Invoke(this, EventArgs.Empty);
        }
        public void SetItems(IEnumerable<IntPtr> hWnds) {
            // Builds a new WindowObject for each handle, reading each one's thread and process ids
            // at that moment.
            SetItems(hWnds.Select(i => new WindowObject(i)));
        }
        public override string ToString() =>
            Items.JoinString(",");
    }
}
