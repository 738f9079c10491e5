/*
 * Checks the program's own rules that need no window: parsing quick-access lines, turning paths
 * into explorer folder paths, ordering and capping the open history, NotifyString change events,
 * classing explorer windows by style, and the assembly metadata and Readme that help and about
 * read. StyledWindow supplies only style words and throws from every other member, so a
 * classification that reads anything else fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Veldadex.Utils.Windows;
using Veldadex.Utils.Windows.Native;
using Xunit;
using static Veldadex.Utils.Windows.Native.User32;

namespace ExplorerSupporter.Tests
{
    /// <summary>
    /// The program's own rules that need no window.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void QuickAccessLinesAddRemoveReplaceAndExpandTags()
        {
            var items = new QuickAccessCollection();
            // Comment and blank lines are skipped, runs of tabs split the name from the path, and
            // extra fields are dropped. A repeated name replaces its entry and moves it to the
            // end, a name alone removes it, [UserProfile] expands to that folder, and an unknown
            // tag expands to nothing.
            items.AppendPathes(new[]
            {
                "# comment", "", "Home\t/home", "Work\t\t/work\textra", "Home\t/new-home",
                "Gone\t/gone", "Gone", "Profile\t[UserProfile]/sub", "Unknown\t[NoSuchFolder]x",
            });

            Assert.Equal(new[] { "Work", "Home", "Profile", "Unknown" }, items.Select(i => i.Name));
            Assert.Equal(
                new[] { "/work", "/new-home", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/sub", "x" },
                items.Select(i => i.Path));
            Assert.DoesNotContain(items, i => i.IsSeparator);
        }

        [Fact]
        public void ExplorerPathIsTheFolderEndingInABackslash()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ExplorerPath").TrimStart('/');
            Directory.CreateDirectory("/" + folder);
            string expected = "\\" + folder.Replace('/', '\\') + "\\";

            // A file path is cut to its folder, slashes become backslashes with one at the end,
            // and a leading double slash keeps both.
            Assert.Equal("\\" + expected, ("//" + folder).ToExplorerPath());
            Assert.Equal(expected, ("/" + folder + "/file.txt").ToExplorerPath());
        }

        [Fact]
        public void OpenHistoryKeepsEachPathOnceNewestFirstWithinCapacity()
        {
            // With capacity 3, adding a, b, c gives c b a; a again moves to the front, d pushes
            // out b, and null is ignored. Lowering Capacity keeps only the newest.
            var history = new OpenHistoryCollection(3);
            foreach (var path in new[] { "a", "b", "c", "a", "d", null })
            {
                history.AddFirstAsUnique(path);
            }
            Assert.Equal(new[] { "d", "a", "c" }, history.Select(i => i.Value));

            history.Capacity = 1;
            Assert.Equal(new[] { "d" }, history.Select(i => i.Value));
        }

        [Fact]
        public void OpenHistoryLoadedFromFileKeepsItsOrderAndDropsTheOverflow()
        {
            var history = new OpenHistoryCollection(2);
            foreach (var path in new[] { "a", "b", "a", "c" })
            {
                // A repeat moves to the end, so a b a gives b a; once the history is full, c is
                // dropped instead of evicting b.
                history.AddLastAsUnique(path);
            }
            Assert.Equal(new[] { "b", "a" }, history.Select(i => i.Value));
        }

        [Fact]
        public void NotifyStringRaisesOnlyWhenItsValueChanges()
        {
            var text = new NotifyString("a");
            var raised = new List<string>();
            text.PropertyChanged += (sender, e) =>
            {
                Assert.Same(text, sender);
                raised.Add(e.PropertyName);
            };

            // Assigning the same value raises nothing; HasValue is true for an empty string and
            // false only when no value was given.
            text.Value = "a";
            text.Value = "b";

            Assert.Equal(new[] { "Value" }, raised);
            Assert.Equal("b", (string)text);
            Assert.True(text.Equals("b"));
            Assert.True(new NotifyString("").HasValue);
            Assert.False(new NotifyString().HasValue);
        }

        [Theory]
        [InlineData(WindowStyles.OVERLAPPEDWINDOW | WindowStyles.VISIBLE, ExplorerType.NormalWindow)]
        [InlineData(WindowStyles.CAPTION | WindowStyles.SYSMENU, ExplorerType.SpecialWindow)]
        [InlineData(WindowStyles.DLGFRAME | WindowStyles.THICKFRAME, ExplorerType.System)]
        internal void ExplorerTypeFollowsTheWindowStyle(WindowStyles style, ExplorerType expected)
        {
            Assert.Equal(expected, new StyledWindow(style).GetExplorerType());
        }

        [Fact]
        public void HelpAndAboutFindWhatTheyRead()
        {
            var assembly = typeof(MainWindowViewModel).Assembly;

            Assert.Equal("ExplorerSupporter", assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title);
            Assert.False(string.IsNullOrEmpty(assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright));
            // Readme.txt must sit beside the program assembly, which is found through its CodeBase
            // location.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath), "Readme.txt")));
        }

        private class StyledWindow : IReadOnlyWindowObject
        {
            public StyledWindow(WindowStyles style) => WindowLongParams = new WindowLongParams(style, 0);

            public WindowLongParams WindowLongParams { get; }

            public IntPtr HWnd => throw new NotSupportedException();
            public uint ThreadId => throw new NotSupportedException();
            public uint ProcessId => throw new NotSupportedException();
            public Process Process => throw new NotSupportedException();
            public bool IsActive => throw new NotSupportedException();
            public bool IsWindow => throw new NotSupportedException();
            public bool IsWindowVisible => throw new NotSupportedException();
            public string WindowText => throw new NotSupportedException();
            public WindowPlacement WindowPlacement => throw new NotSupportedException();
        }
    }
}
