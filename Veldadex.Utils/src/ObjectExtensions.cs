namespace Veldadex.Utils
{
    /// <summary>
    /// ObjectオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// 指定したオブジェクトをコンソールに出力します。
        /// </summary>
        /// <typeparam name="T">オブジェクトの型。</typeparam>
        /// <param name="src">オブジェクト。</param>
        public static void WriteLine<T>(this T src)
        {
            // This writes ToString of the value, and an empty line for null.
            System.Console.WriteLine(src);
        }
    }
}
