/*
 * Converts strings to numbers or dates and returns null instead of throwing when parsing fails.
 * The integer forms use TryParse, and ToDateTime turns any exception into null.
 */
using System;
using System.Globalization;

namespace Veldadex.Utils
{
    /// <summary>
    /// StringオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class ParseExtensions
    {
        /// <summary>
        /// 指定した文字列を32ビット符号付き整数型に変換します。
        /// </summary>
        /// <param name="src">変換元文字列。</param>
        /// <returns>変換結果。変換に失敗した場合はnull。</returns>
        public static int? ToInt32(this string src)
        {
            // A null or non-numeric src makes TryParse return false, which gives null.
            var success = int.TryParse(src, out var val);
            return success ? (int?)val : null;
        }

        /// <summary>
        /// 指定した文字列を64ビット符号付き整数型に変換します。
        /// </summary>
        /// <param name="src">変換元文字列。</param>
        /// <returns>変換結果。変換に失敗した場合はnull。</returns>
        public static long? ToInt64(this string src)
        {
            var success = long.TryParse(src, out var val);
            return success ? (long?)val : null;
        }

        /// <summary>
        /// 指定した文字列を符号付き整数型に変換します。
        /// </summary>
        /// <param name="src">変換元文字列。</param>
        /// <returns>変換結果。変換に失敗した場合はnull。</returns>
        public static IntPtr? ToIntPtr(this string src)
        {
            // The text is parsed as a 64-bit value and then wrapped. On a 32-bit process, new
            // IntPtr throws OverflowException for values outside the 32-bit range.
            var success = long.TryParse(src, out var val);
            return success ? (IntPtr?)(new IntPtr(val)) : null;
        }

        /// <summary>
        /// 指定した文字列と表示形式を日付に変換します。
        /// </summary>
        /// <param name="src">変換元文字列。</param>
        /// <param name="format">表示形式。</param>
        /// <returns>変換結果。変換に失敗した場合はnull。</returns>
        public static DateTime? ToDateTime(this string src, string format)
        {
            try
            {
                // The text must match format exactly under the current culture. Every failure,
                // including a null src or format, is caught below and returns null.
                return DateTime.ParseExact(src, format, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
