/*
 * Holds the settings kept in the ini file. The general section carries the format version that
 * ExplorerSupporterCore checks and stamps, and the window section carries position, size, button
 * panel size and the topmost flag.
 */
using System.Runtime.CompilerServices;

namespace ExplorerSupporter
{
    using Veldadex.Utils;
    using Microsoft.Win32;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    class ExplorerSupporterConfig
    {
        public SectionGeneral General = new SectionGeneral();

        public SectionWindow Window = new SectionWindow();

        public class SectionGeneral
        {
            public int Version;
        }

        public class SectionWindow
        {
            /// <summary>
            /// These are nullable and left null by a fresh instance, unlike Width and Height, which
            /// default to zero.
            /// </summary>
            public int? Left;
            public int? Top;
            public int Width;
            public int Height;
            public int? ButtonPanelWidth;
            public int? ButtonPanelHeight;
            public bool Topmost = true;
        }
    }
}
