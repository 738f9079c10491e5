/*
 * Keeps the displayed window list. It adds a wrapper for each window and removes wrappers by
 * window handle. View texts stay unset until UpdateAllViewTexts refreshes them.
 */
using System.Linq;
using Veldadex.Utils.Windows;

namespace ExplorerSupporter
{
    /// <summary>
    /// ViewWindowObject のリストを表すクラスです。
    /// </summary>
    public class ViewWindowObjectCollection : ObservableItemCollection<ViewWindowObject>
    {
        public ViewWindowObject AddWindow(WindowObject obj)
        {
            var item = new ViewWindowObject(obj);
            Add(item);
            return item;
        }

        public ViewWindowObject[] AppendWindows(System.Collections.Generic.IEnumerable<WindowObject> objs)
        {
            // ToArray forces the deferred Select to run, so every window is added before the
            // method returns.
            return objs.Select(obj => AddWindow(obj)).ToArray();
        }

        public ViewWindowObject[] RemoveWindows(System.Collections.Generic.IEnumerable<WindowObject> objs)
        {
            return RemoveWindows(objs.Select(obj => obj.HWnd));
        }

        public ViewWindowObject[] RemoveWindows(System.Collections.Generic.IEnumerable<nint> hWnds)
        {
            // Copying the handles into an array means the input is enumerated only once, not once
            // per item.
            nint[] hWndArray = hWnds.ToArray();
            // The matches are copied into an array before removal, so Items is not changed while
            // it is being enumerated. Every item whose handle appears in the list is removed and
            // returned.
            var items = Items.Where(item => hWndArray.Contains(item.Window.HWnd)).ToArray();
            items.ForEach(item => Remove(item));
            return items;
        }

        /// <summary>
        /// すべてのビューテキストをアップデートする。
        /// </summary>
        public void UpdateAllViewTexts()
        {
            Items.ForEach(item => item.UpdateViewText());
        }
    }
}
