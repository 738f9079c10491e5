/*
 * Sorts a window into one of three explorer kinds by its style bits. WindowGetter.GetExplorers
 * uses this to drop the System kind.
 */
namespace ExplorerSupporter
{
    using Veldadex.Utils.Windows;
    using static Veldadex.Utils.Windows.Native.User32;
    using Microsoft.Win32;
    using System.Windows;
    using System.Windows.Controls;

    static class ExplorerTypeExtensions
    {
        /// <summary>現在のエクスプローラのウィンドウの種類を返す</summary>
        public static ExplorerType GetExplorerType(this IReadOnlyWindowObject item)
        {
            WindowLongParams style = item.WindowLongParams;
            // HasFlag needs both CAPTION and DLGFRAME, so a window lacking either is System. A
            // window with every OVERLAPPEDWINDOW bit is NormalWindow, and any other is
            // SpecialWindow.
            if (style.STYLE.HasFlag(WindowStyles.CAPTION | WindowStyles.DLGFRAME))
            {
                if (style.STYLE.HasFlag(WindowStyles.OVERLAPPEDWINDOW))
                {
                    return ExplorerType.NormalWindow;
                }
                else
                {
                    return ExplorerType.SpecialWindow;
                }
            }
            else
            {
                return ExplorerType.System;
            }
        }
    }
}
