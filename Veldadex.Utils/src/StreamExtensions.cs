using System.Collections.Generic;
using System.IO;

namespace Veldadex.Utils
{
    /// <summary>
    /// Streamオブジェクトの拡張メソッドを提供します。
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// <see cref="System.IO.StreamReader"/>が参照する、文字の行からなるストリームから行を順に取得します。
        /// </summary>
        /// <param name="reader">行を読み込む<see cref="System.IO.StreamReader"/>。</param>
        /// <returns>
        /// ストリームの終わりまでの各行。
        /// </returns>
        /// <exception cref="System.IO.IOException">入出力処理上のエラー(ストリームの読み出しエラー、対象パスの不正など)が発生した場合にスローされます。</exception>
        public static IEnumerable<string> ReadLines(this StreamReader reader)
        {
            // ReadLine returns null at the end of the stream, which ends the sequence. Lines are
            // read only as they are enumerated.
            while (reader.ReadLine() is string text)
            {
                yield return text;
            }
        }

        /// <summary>
        /// <see cref="string"/>の<see cref="IEnumerable{T}"/>を、行として
        /// システムのデフォルトのコンテンツ終了を使用して書き込みます。
        /// </summary>
        /// <param name="writer">テキストを書き込む<see cref="System.IO.StreamWriter"/>。</param>
        /// <param name="values">書き込み対象の文字列。</param>
        /// <exception cref="System.IO.IOException">入出力処理上のエラー(ストリームの読み出しエラー、対象パスの不正など)が発生した場合にスローされます。</exception>
        public static void WriteLines(this StreamWriter writer, IEnumerable<string> values)
        {
            foreach (var value in values)
            {
                // Each line ends with the writer's NewLine.
                writer.WriteLine(value);
            }
        }
    }
}
