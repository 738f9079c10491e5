using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldadex.Utils
{
    /// <summary>
    /// IEnumerableオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// 2つのシーケンスを連結します。
        /// </summary>
        /// <typeparam name="T">入力シーケンスの要素の型。</typeparam>
        /// <param name="first">1番目のシーケンス。</param>
        /// <param name="second">第2列。</param>
        /// <returns><paramref name="first" /> の要素で始まり、<paramref name="second" /> の要素で終わる <see cref="T:System.Collections.Generic.IEnumerable`1" />。</returns>
        /// <exception cref="System.ArgumentNullException">firstまたはsecondがnullの場合にスローされます。</exception>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> first, params T[] second)
        {
            // Because second is params, items can be appended inline, for example list.Concat(1,
            // 2).
            return System.Linq.Enumerable.Concat(first, second);
        }
    }
}
