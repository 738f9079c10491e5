using System.Linq;
using System.Collections.Generic;

namespace Veldadex.Utils
{
    /// <summary>
    /// Stringオブジェクトの拡張メソッドを提供します。
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 指定した文字で囲われている場合、前後の文字を削除し、それ以外はそのままの値を返します。
        /// </summary>
        /// <param name="src">変換元文字列。</param>
        /// <param name="enclosure">囲い文字。</param>
        /// <returns>変換結果。</returns>
        public static string EraseEnclosure(this string src, char enclosure)
            => ((src.Length >= 2) && (src[0] == enclosure)
                    && (src[src.Length - 1] == enclosure)
                    && ((src.Length - src.Replace(enclosure.ToString(), "").Length) == 2))
                    ? src.Substring(1, src.Length - 2) : src;

        /// <summary>
        /// 指定した文字で囲われている場合、前後の文字を削除し、それ以外はそのままの値を返します。
        /// </summary>
        /// <param name="src">変換元文字列。</param>
        /// <param name="enclosures">囲い文字のパターンを指定した文字列。</param>
        /// <returns>変換結果。</returns>
        public static string EraseEnclosure(this string src, string enclosures)
            => (src.Length >= 2 && enclosures.IndexOf(src[0]) >= 0) ? EraseEnclosure(src, enclosures[enclosures.IndexOf(src[0])]) : src;

        /// <summary>
        /// 複合書式指定文字列内の書式項目を、対応する 1 つのオブジェクトの値を使用して置換します。
        /// </summary>
        /// <param name="format">複合書式指定文字列。</param>
        /// <param name="arg0">書式設定対象の 1 つのオブジェクト。</param>
        /// <returns>arg0 の値に置き換えられた、format に含まれる書式項目と等しい文字列のコピー。</returns>
        public static string FormatBy(this string format, object arg0) => string.Format(format, arg0);

        /// <summary>
        /// 複合書式指定文字列内の書式項目を、対応する 1 つのオブジェクトの値を使用して置換します。
        /// </summary>
        /// <param name="format">複合書式指定文字列。</param>
        /// <param name="arg0">書式設定対象の 1 つ目のオブジェクト。</param>
        /// <param name="arg1">書式設定対象の 2 つ目のオブジェクト。</param>
        /// <returns>arg0 の値に置き換えられた、format に含まれる書式項目と等しい文字列のコピー。</returns>
        public static string FormatBy(this string format, object arg0, object arg1) => string.Format(format, arg0, arg1);

        /// <summary>
        /// 複合書式指定文字列内の書式項目を、対応する 1 つのオブジェクトの値を使用して置換します。
        /// </summary>
        /// <param name="format">複合書式指定文字列。</param>
        /// <param name="arg0">書式設定対象の 1 つ目のオブジェクト。</param>
        /// <param name="arg1">書式設定対象の 2 つ目のオブジェクト。</param>
        /// <param name="arg2">書式設定対象の 3 つ目のオブジェクト。</param>
        /// <returns>arg0 の値に置き換えられた、format に含まれる書式項目と等しい文字列のコピー。</returns>
        public static string FormatBy(this string format, object arg0, object arg1, object arg2) => string.Format(format, arg0, arg1, arg2);

        /// <summary>
        /// 複合書式指定文字列内の書式項目を、対応する 1 つのオブジェクトの値を使用して置換します。
        /// </summary>
        /// <param name="format">複合書式指定文字列。</param>
        /// <param name="args">書式設定対象のオブジェクトの配列。</param>
        /// <returns>arg0 の値に置き換えられた、format に含まれる書式項目と等しい文字列のコピー。</returns>
        public static string FormatBy(this string format, params object[] args) => string.Format(format, args);

        /// <summary>
        /// true 引数が null または空の文字列 ("") かどうかに応じて srcとするか
        /// それ以外で falseを返す。
        /// </summary>
        /// <param name="src">テストする文字列。</param>
        /// <returns> true 引数が null または空の文字列("") の場合。それ以外の場合は false。</returns>
        public static bool IsNullOrEmpty(this string src)
        {
            // This allows a call on a null reference, because an extension method does not
            // dereference its receiver.
            return string.IsNullOrEmpty(src);
        }

        /// <summary>
        /// <see cref="System.Collections.Generic.IEnumerable&lt;string>"/>の各要素の間に、
        /// 指定した区切り文字列を挿入して連結した<see cref="System.String"/>を作成します。
        /// </summary>
        /// <param name="src">
        /// 列挙子が文字列値を列挙する<see cref="System.Collections.Generic.IEnumerable&lt;string>"/>。
        /// </param>
        /// <param name="separator">src の要素間を区切るために使用する文字列。</param>
        /// <returns></returns>
        public static string JoinString(this IEnumerable<string> src, string separator = "")
        {
            return string.Join(separator, src);
        }

        /// <summary>
        /// <see cref="System.Collections.Generic.IEnumerable&lt;string>"/>の各要素の間に、
        /// 指定した区切り文字列を挿入して連結した<see cref="System.String"/>を作成します。
        /// </summary>
        /// <typeparam name="T">ジェネリック型。</typeparam>
        /// <param name="src">
        /// 列挙子が文字列値を列挙する<see cref="System.Collections.Generic.IEnumerable&lt;T>"/>。
        /// </param>
        /// <param name="separator">src の要素間を区切るために使用する文字列。</param>
        /// <returns></returns>
        public static string JoinString<T>(this IEnumerable<T> src, string separator = "")
        {
            // Each element becomes text through ToString, for example {1, 2} with "," gives "1,2".
            return string.Join<T>(separator, src);
        }

        /// <summary>
        /// <see cref="System.Collections.Generic.IEnumerable&lt;string>"/>の各要素の間と、
        /// 前後に指定した区切り文字列を挿入して連結した<see cref="System.String"/>を作成します。
        /// </summary>
        /// <param name="src">
        /// 列挙子が文字列値を列挙する<see cref="System.Collections.Generic.IEnumerable&lt;string>"/>。
        /// </param>
        /// <param name="separator">src の要素間を区切るために使用する文字列。</param>
        /// <returns></returns>
        public static string JoinString(this IEnumerable<string> src, string before, string separator, string after)
        {
            // before and after are added even when src is empty, for example "[" and "]" give
            // "[]".
            return before + string.Join(separator, src) + after;
        }

        /// <summary>
        /// <see cref="System.Collections.Generic.IEnumerable&lt;string>"/>の
        /// 各要素の間と、前後に指定した区切り文字列を挿入して連結した<see cref="System.String"/>を作成します。
        /// </summary>
        /// <typeparam name="T">ジェネリック型。</typeparam>
        /// <param name="src">
        /// 列挙子が文字列値を列挙する<see cref="System.Collections.Generic.IEnumerable&lt;T>"/>。
        /// </param>
        /// <param name="separator">src の要素間を区切るために使用する文字列。</param>
        /// <returns></returns>
        public static string JoinString<T>(this IEnumerable<T> src, string before, string separator, string after)
        {
            // Elements are turned into text with ToString, and null elements become empty text.
            return before + string.Join<T>(separator, src) + after;
        }
    }
}
