/*
 * Removes every element matching the predicate in place and reports whether anything was removed.
 * It walks the indices backward so that each RemoveAt shifts only elements that were already
 * visited.
 */
using System.Collections.ObjectModel;

namespace Veldadex.Utils
{
    /// <summary>
    /// CollectionオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// 指定した<see cref="System.Collections.ObjectModel.Collection&lt;T>"/>のデータを条件を利用して削除します。
        /// </summary>
        /// <returns>判定結果。</returns>
        public static bool RemoveItems<T>(this Collection<T> obj, System.Predicate<T> predicate) where T : class
        {
            bool result = false;

            // Example: with [a,b,c], removing b at index 1 moves c down to index 1, but index 2
            // has already been checked.
            for (int i = obj.Count - 1; 0 <= i; i--)
            {
                var item = obj[i];
                if (predicate.Invoke(item))
                {
                    obj.RemoveAt(i);
                    result = true;
                }
            }
            return result;
        }
    }
}
