/*
 * Collects WPF and WinForms helpers: a collection that relays item property changes, extensions
 * that raise PropertyChanged from a lambda naming the property, a shortcut target lookup, walks up
 * the parent chain to the hosting form or window, and a XAML markup extension for formatted text.
 * FormatMarkupExtension turns its format and arguments into a OneWay MultiBinding. Its converter,
 * StringConverter, receives the format as the first value and the arguments after it, in
 * constructor order, and passes them to string.Format.
 */
using IWshRuntimeLibrary;
using Veldadex.Utils.Windows.Native;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Data;

namespace Veldadex.Utils.Windows {
    /// <summary>
    /// Relays PropertyChanged from items it holds, unhooking removed items. Reset does not supply
    /// OldItems, so Clear unhooks the items itself.
    /// </summary>
    public class ObservableItemCollection<T> : ObservableCollection<T> where T : class, INotifyPropertyChanged {
        public ObservableItemCollection() {
            // Items added through Add, Insert or replacement are hooked and removed or replaced
            // ones unhooked; a Move lists the item in both OldItems and NewItems, so it is
            // unhooked and then hooked again.
            this.CollectionChanged += (sender, e) => {
                if (e.OldItems != null) {
                    foreach (T oldItem in e.OldItems) {
                        oldItem.PropertyChanged -= this.OnItemPropertyChanged;
                    }
                }
                if (e.NewItems != null) {
                    foreach (T newItem in e.NewItems) {
                        newItem.PropertyChanged += this.OnItemPropertyChanged;
                    }
                }
            };
        }

        protected override void ClearItems() {
            // Must run before base.ClearItems empties the list, because afterwards there is
            // nothing left to enumerate.
            foreach (T item in this) {
                item.PropertyChanged -= this.OnItemPropertyChanged;
            }
            base.ClearItems();
        }

        /// <summary>
        /// Starts as an empty delegate so OnItemPropertyChanged can invoke it without a null check;
        /// being protected, only derived classes can subscribe.
        /// </summary>
        protected event PropertyChangedEventHandler ItemPropertyChanged = delegate { };
        protected void OnItemPropertyChanged(
            object sender, PropertyChangedEventArgs e
        ) => ItemPropertyChanged(sender, e);
    }


    public static class PropertyChangedEventHandlerExtensions {
        /// <summary>
        /// Expects a lambda such as () =&gt; this.Name written inside an instance member, where the
        /// instance is embedded as a constant; that constant becomes the sender and the member name
        /// becomes PropertyName. A local variable is reached through a closure field instead, and
        /// that or any other shape throws ArgumentException.
        /// </summary>
        public static void Raise<TResult>(
            this PropertyChangedEventHandler _this,
            Expression<Func<TResult>> propertyName
        ) {
            // With no subscribers this returns before the lambda is inspected, so a malformed
            // lambda only throws while someone is listening.
            if (_this == null) { return; }

            if (!(propertyName.Body is MemberExpression body)) { 
                throw new ArgumentException();
            }
            if (!(body.Expression is ConstantExpression ce)) {
                throw new ArgumentException();
            }
            var sender = ce.Value;
            _this(
                sender,
                new PropertyChangedEventArgs((body.Member).Name)
            );
        }
        /// <summary>
        /// Returns false without raising when EqualityComparer&lt;TResult&gt;.Default finds the
        /// values equal; otherwise it assigns through source before raising, so handlers read the
        /// new value, and a null handler still gets the assignment.
        /// </summary>
        public static bool RaiseIfSet<TResult>(
            this PropertyChangedEventHandler _this,
            Expression<Func<TResult>> propertyName,
            ref TResult source,
            TResult value
        ) {
            if (EqualityComparer<TResult>.Default.Equals(source, value)) {
                return false;
            }
            source = value;
            _this.Raise(propertyName);
            return true;
        }
    }




    public static class Windows {
        /// <summary>
        /// Loads the shortcut at that path through the Windows Script Host shell object and returns
        /// the stored target path.
        /// </summary>
        public static string GetLinkPath(string linkFilePath) {
            var shell = new WshShell();
            IWshShortcut link = (IWshShortcut)shell.CreateShortcut(linkFilePath);
            return link.TargetPath;
        }
    }

    public static class WinFormsExtensions {
        /// <summary>
        /// Checks the direct parent first, then recurses upward; the control itself is never
        /// returned, even when it is a Form, and a chain with no Form ends at a null Parent and
        /// returns null.
        /// </summary>
        public static System.Windows.Forms.Form GetParentForm(this System.Windows.Forms.Control control) => control switch {
            null => null,
            _ => control.Parent as System.Windows.Forms.Form ?? control.Parent.GetParentForm()
        };
    }

    public static class WPFExtensions {
        /// <summary>
        /// Follows the logical Parent; the walk returns null when Parent is null or is neither a
        /// Window nor a FrameworkElement.
        /// </summary>
        public static Window GetParentWindow(this FrameworkElement element) => element switch {
            null => null,
            _ => element.Parent as Window ?? (element.Parent as FrameworkElement).GetParentWindow()
        };

        /// <summary>
        /// Needs the visual to be shown inside an HwndSource; otherwise the cast yields null and
        /// reading Handle throws NullReferenceException.
        /// </summary>
        public static IntPtr ToHandle(this Visual visual) =>
            (PresentationSource.FromVisual(visual) as HwndSource).Handle;
    }

    public class FormatMarkupExtension : MarkupExtension {
        private readonly string format;
        private readonly object[] args;
        /// <summary>
        /// One converter instance serves every use, which works because StringConverter keeps no
        /// state.
        /// </summary>
        private static readonly IMultiValueConverter stringConverter = new StringConverter();


        /// <summary>
        /// FormatMarkupExtension 
        /// </summary>
        /// <param name="format">文字列のフォーマット(第1引数)</param>
        /// <param name="arg0">第2引数</param>
        public FormatMarkupExtension(object format, object arg0) : this(format, new[] { arg0 }) { }

        /// <summary>
        /// FormatMarkupExtension 
        /// </summary>
        /// <param name="format">文字列のフォーマット(第1引数)</param>
        /// <param name="arg0">第2引数</param>
        /// <param name="arg1">第3引数</param>
        public FormatMarkupExtension(object format, object arg0, object arg1) : this(format, new[] { arg0, arg1 }) { }

        /// <summary>
        /// FormatMarkupExtension 
        /// </summary>
        /// <param name="format">文字列のフォーマット(第1引数)</param>
        /// <param name="arg0">第2引数</param>
        /// <param name="arg1">第3引数</param>
        /// <param name="arg2">第4引数</param>
        public FormatMarkupExtension(object format, object arg0, object arg1, object arg2) : this(format, new[] { arg0, arg1, arg2 }) { }

        /// <summary>
        /// FormatMarkupExtension 
        /// </summary>
        /// <param name="format">文字列のフォーマット(第1引数)</param>
        /// <param name="args">2つ目から最後の引数</param>
        public FormatMarkupExtension(object format, object[] args) {
            // The format becomes a string once, here, so a binding passed as the format yields its
            // ToString text rather than a live value.
            this.format = format.ToString();
            this.args = args;
        }

        public override object ProvideValue(IServiceProvider serviceProvider) {
            // Each call builds a new MultiBinding: the first child binds to the format string as a
            // constant Source, followed by one child per argument in order.
            var multiBinding = new MultiBinding {
                Mode = BindingMode.OneWay,
                Converter = stringConverter,
            };
            multiBinding.Bindings.Add(new Binding() { Source = format });

            foreach (var arg in args) {
                // Values that are already bindings are added as they are, so they stay live; any
                // other value is wrapped as a constant Source.
                var binding = arg as BindingBase;
                if (arg is BindingBase == false) {
                    binding = new Binding { Source = arg };
                }
                multiBinding.Bindings.Add(binding);
            }
            // Delegating to MultiBinding.ProvideValue attaches the binding to the target property,
            // so the text updates when any bound argument changes.
            return multiBinding.ProvideValue(serviceProvider);
        }
    }

    class StringConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (values.Length == 0) {
                throw new ArgumentException();
            }
            // values[0] is the format. Two to four values use the matching string.Format
            // overloads, and more pass the rest as an array; e.g. {"{0}-{1}", 3, 7} gives "3-7".
            // An unresolved binding arrives as DependencyProperty.UnsetValue and is formatted as
            // that object's text.
            var format = values[0].ToString();
            return values.Length switch {
                1 => format,
                2 => string.Format(format, values[1]),
                3 => string.Format(format, values[1], values[2]),
                4 => string.Format(format, values[1], values[2], values[3]),
                _ => string.Format(format, values.Skip(1).ToArray()),
            };
        }

        /// <summary>
        /// Any reverse conversion throws, which matches the OneWay mode set in ProvideValue.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
