/*
 * Wraps a WindowObject for display, with a selection flag and a cached view text that notifies
 * bindings when it changes. The text is copied from the window only when UpdateViewText is called,
 * so later changes to the window do not show until then.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Veldadex.Utils.Windows;

namespace ExplorerSupporter
{
    /// <summary>
    /// WindowObject のビュー表示をプロパティとして取得するクラスです。
    /// </summary>
    public class ViewWindowObject : INotifyPropertyChanged
    {
        /// <summary>
        /// 参照透明性を確保するため、プログラマが明示的に変更した場合にのみ変更されます。
        /// 一度変更したプロパティを更新するには <see cref="UpdateViewText"/> メソッドを使用してください。
        /// </summary>
        private string viewText;

        private bool isSelected;

        public override string ToString()
        {
            return Window?.ToString() ?? "(null)";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set only by the constructor; it is null for the text-less parameterless form.
        /// </summary>
        public WindowObject Window { get; private set; }

        public string ViewText
        {
            get => viewText;
            private set => PropertyChanged.RaiseIfSet(() => ViewText, ref viewText, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => PropertyChanged.RaiseIfSet(() => IsSelected, ref isSelected, value);
        }

        /// <summary>
        /// ビュー上にテキストを持たないオブジェクトを作成します。
        /// </summary>
        public ViewWindowObject()
        {
        }

        public ViewWindowObject(WindowObject window)
        {
            Window = window;
        }

        /// <summary>
        /// ビューテキストを更新します。
        /// </summary>
        public void UpdateViewText()
        {
            // Until the first call ViewText is null, and with no window it stays null.
            ViewText = Window?.WindowText;
        }
    }
}
