/*
 * MeasureTime runs the action synchronously and returns the stopped Stopwatch. If the action
 * throws, the exception propagates and no stopwatch is returned.
 */
using System;
using System.Diagnostics;

namespace Veldadex.Utils
{
    /// <summary>
    /// デバッグ用の機能を提供するクラスです。
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// 指定した操作の実行時間を計測する。
        /// </summary>
        /// <param name="action">計測する操作。</param>
        /// <returns>計測した実行時間を格納するストップウォッチ。</returns>
        public static Stopwatch MeasureTime(Action action) 
        {
            var sw = Stopwatch.StartNew();
            action();
            sw.Stop();
            return sw;
        }
    }
}
