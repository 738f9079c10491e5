using System;

namespace Veldadex.Utils
{
    /// <summary>
    /// 拡張メソッドのチェーンを提供するクラスです。
    /// </summary>
    public static class ChainExtensions
    {
        /// <summary>
        /// 指定した値に指定した操作を実行し、元の値をそのまま返却する。
        /// </summary>
        /// <typeparam name="T">値のタイプ。</typeparam>
        /// <param name="src">値。</param>
        /// <param name="action">返す前に実行される操作。</param>
        /// <returns>元の値。</returns>
        public static T Chain<T>(this T src, System.Action<T> action)
        {
            // The action runs for its side effects, and the same value is passed on to the next
            // call.
            action(src);
            return src;
        }

        /// <summary>
        /// 指定した値を指定した操作を実行し、その結果を返却する。
        /// </summary>
        /// <typeparam name="T">値のタイプ。</typeparam>
        /// <typeparam name="TResult">結果のタイプ。</typeparam>
        /// <param name="src">値。</param>
        /// <param name="func">結果を返す前に実行される操作。</param>
        /// <returns>変換結果の値。</returns>
        public static TResult Chain<T, TResult>(this T src, Func<T, TResult> func)
        {
            // Unlike the overload with an action, this returns the function's result instead of
            // src.
            return func(src);
        }

        /// <summary>
        /// 指定した値が条件を満たす場合、指定した操作を実行し、元の値をそのまま返却する。
        /// </summary>
        /// <typeparam name="T">値のタイプ。</typeparam>
        /// <param name="src">値。</param>
        /// <param name="predicate">判定する処理。</param>
        /// <param name="action">返す前に実行される操作。</param>
        /// <returns>元の値。</returns>
        public static T ChainIf<T>(this T src, Predicate<T> predicate, System.Action<T> action)
        {
            // When predicate is false, the action is skipped and src is still returned.
            if (predicate(src))
            {
                action(src);
            }
            return src;
        }
    }
}
