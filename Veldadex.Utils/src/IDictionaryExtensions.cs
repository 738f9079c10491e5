using System.Collections.Generic;

namespace Veldadex.Utils
{
    /// <summary>
    /// IDictionaryオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class IDictionaryExtensions
    {
        /// <summary>
        /// ディクショナリで指定したキーに関連付けられた値を取得します。キーが見つからない場合は既定値を取得します。
        /// </summary>
        /// <typeparam name="TKey">ディクショナリに含まれるキーの型。</typeparam>
        /// <typeparam name="TValue">ディクショナリに含まれる値の型。</typeparam>
        /// <param name="src">ディクショナリ。</param>
        /// <param name="key">取得する値のキー。</param>
        /// <param name="defaultValue">キーが見つからない場合は既定値。</param>
        /// <returns>キーが見つかった場合は、指定したキーに関連付けられている値。それ以外の場合は、defaultValue パラメーターに指定した値。このパラメーターに値を指定しない場合は TValue 型の既定値。</returns>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> src, TKey key, TValue defaultValue = default(TValue))
        {
            // Only a missing key yields defaultValue. A key stored with a null or default value
            // returns that stored value.
            return src.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
