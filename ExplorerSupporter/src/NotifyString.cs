/*
 * Wraps a single string so that bindings are told when Value changes. Reads go through Value,
 * ToString or the implicit conversion to string, and equality compares the wrapped text.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Veldadex.Utils.Windows;

namespace ExplorerSupporter
{
    /// <summary>
    /// 変更通知を行う文字列クラスです。ViewBinding 用。
    /// </summary>
    public class NotifyString : INotifyPropertyChanged
    {
        private string val;

        public override string ToString()
        {
            return val;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static implicit operator string(NotifyString obj)
        {
            return obj.Value;
        }

        public string Value
        {
            get => val;
            set => PropertyChanged.RaiseIfSet(() => Value, ref val, value);
        }

        /// <summary>
        /// An empty string still counts as a value; only null gives false.
        /// </summary>
        public bool HasValue => (val != null);

        public NotifyString()
        {
        }

        public NotifyString(string val)
        {
            // The field is set directly, so construction raises no change event.
            this.val = val;
        }

        public bool Equals(NotifyString other)
        {
            return val == other.val;
        }

        public bool Equals(string str)
        {
            return val == str;
        }
    }
}
