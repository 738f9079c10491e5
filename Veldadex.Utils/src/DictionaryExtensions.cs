using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Veldadex.Utils
{
    /// <summary>
    /// IDictionaryオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// 指定した<see cref="System.Collections.Generic.IDictionary&lt;TKey, TValue>"/>を読み取り専用の<see cref="System.Collections.ObjectModel.ReadOnlyDictionary&lt;TKey, TValue>"/>ラッパーに変換します。
        /// </summary>
        /// <typeparam name="TKey">ディクショナリのキーの型。</typeparam>
        /// <typeparam name="TValue">ディクショナリの値の型。</typeparam>
        /// <param name="src">読み取り専用ラッパーに変換するディクショナリ。</param>
        /// <returns>読み取り専用ディクショナリになった src を含むラッパー。</returns>
        public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TKey, TValue>(this IDictionary<TKey, TValue> src)
        {
            // This is a wrapper, not a copy, so later changes to src show through the result.
            return new ReadOnlyDictionary<TKey, TValue>(src);
        }
    }
}
