/*
 * Holds one quick-access entry, a display name and a folder path, and raises change notifications
 * when either property is set. An entry with a null name is treated as a separator.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Veldadex.Utils.Windows;

namespace ExplorerSupporter
{
    public class QuickAccessInfo : INotifyPropertyChanged
    {
        public override string ToString()
        {
            return $"{name ?? "(null)"}, {path ?? "(null)"}";
        }

        private string name;
        private string path;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSeparator => (name == null);

        public string Name
        {
            get => name;
            set => PropertyChanged.RaiseIfSet(() => Name, ref name, value);
        }

        public string Path
        {
            get => path;
            set => PropertyChanged.RaiseIfSet(() => Path, ref path, value);
        }

        /// <summary>
        /// Leaves the name null, which makes this a separator entry.
        /// </summary>
        public QuickAccessInfo()
        {
        }

        /// <param name="path">[Download], 特殊フォルダ名]に置換を行うことがある</param>
        public QuickAccessInfo(string name, string path)
        {
            // The fields are set directly, so construction raises no change events.
            this.name = name;
            this.path = path;
        }
    }
}
