/*
 * Holds observable NotifyString items; AddString wraps a plain string and appends it at the end.
 */
using Veldadex.Utils.Windows;

namespace ExplorerSupporter
{
    /// <summary>
    /// NotifyString のリストを表すクラスです。
    /// </summary>
    public class NotifyStringCollection : ObservableItemCollection<NotifyString>
    {
        public void AddString(string val)
        {
            Add(new NotifyString(val));
        }
    }
}
