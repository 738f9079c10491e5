using System;
using System.Collections.Generic;

namespace Veldadex.Utils
{
    /// <summary>
    /// 指定したラムダ式で比較する<see cref="IEqualityComparer{T}"/>を提供します。
    /// </summary>
    /// <typeparam name="T">オブジェクトの型。</typeparam>
    /// <typeparam name="TKey">キーの型。</typeparam>
    public class EqualityComparer<T, TKey> : IEqualityComparer<T>
    {
        private readonly Func<T, TKey> selector;

        /// <summary>
        /// 比較するキーを指定する<see cref="EqualityComparer{T, TKey}" />クラスの、新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="selector">比較するキーを指定するラムダ式。</param>
        public EqualityComparer(Func<T, TKey> selector)
        {
            this.selector = selector;
        }

        /// <summary>
        /// 指定したオブジェクトが等しいかどうかを判断します。
        /// </summary>
        /// <param name="x">比較する型のオブジェクト1。</param>
        /// <param name="y">比較する型のオブジェクト2。</param>
        /// <returns>指定したオブジェクトが等しい場合はtrue。それ以外の場合はfalse。</returns>
        public bool Equals(T x, T y)
        {
            // Equality and hash code both use the selected key, so they stay consistent for
            // dictionaries and Distinct.
            return selector(x).Equals(selector(y));
        }

        /// <summary>
        /// 指定したオブジェクトのハッシュ コードを返します。
        /// </summary>
        /// <param name="obj">オブジェクト。</param>
        /// <returns>キーのハッシュ コード。</returns>
        public int GetHashCode(T obj)
        {
            return selector(obj).GetHashCode();
        }
    }
}
