/*
 * Provides reflection helpers: one counts an enum's members and one tests whether a type
 * implements the generic IEnumerable interface.
 */
using System;
using System.Linq;

namespace Veldadex.Utils
{
    /// <summary>
    /// TypeオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// 列挙型の要素数を取得します。
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">enumTypeが列挙型でない場合にスローされます。</exception>
        public static int GetEnumCount(this Type enumType)
        {
            if (!enumType.IsEnum)
            {
                // The exception message is the offending type's name.
                throw new InvalidOperationException(enumType.ToString());
            }
            // Enum.GetValues returns one entry per declared member, so members that share a value
            // are each counted.
            return Enum.GetValues(enumType).Length;
        }

        /// <summary>
        /// <see cref="System.Collections.Generic.IEnumerable&lt;T>"/>の型かどうかを取得する。
        /// </summary>
        /// <param name="type">対象タイプ。</param>
        /// <returns>判定結果。</returns>
        public static bool IsGenericIEnumerable(this Type type)
        {
            // GetInterfaces lists the interfaces a type implements. string passes through
            // IEnumerable<char>, but the interface type IEnumerable<int> itself does not list
            // itself and so returns false.
            return type.GetInterfaces().Any(
                t => t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>)));
        }
    }
}
