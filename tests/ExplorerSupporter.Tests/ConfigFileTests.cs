/*
 * Tests ConfigFile, the ini reader and writer, both on raw keys and bound to
 * ExplorerSupporterConfig through GetValues and SetValues. Each test writes its lines to the temp
 * file this instance owns and parses them. The cases cover value fallbacks, a save that keeps
 * foreign keys and comments, the last line winning for repeats, and the refusal of bad names,
 * values and files.
 */
using System;
using System.IO;
using System.Linq;
using Veldadex.Utils;
using Xunit;

namespace ExplorerSupporter.Tests
{
    /// <summary>
    /// ConfigFile on its own and onto ExplorerSupporterConfig, as the program loads and saves its
    /// ini file.
    /// </summary>
    public class ConfigFileTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, and xUnit builds a new instance per test, so each
        /// test gets its own file, which Dispose deletes.
        /// </summary>
        private readonly string path = Path.GetTempFileName();

        public void Dispose() => File.Delete(path);

        private ConfigFile Load(params string[] lines)
        {
            File.WriteAllLines(path, lines);
            return new ConfigFile(path);
        }

        [Fact]
        public void GetValuesFillsTheConfigAndKeepsDefaultsForAbsentOrBadValues()
        {
            var config = new ExplorerSupporterConfig();
            // Height=abc cannot parse and leaves the int default 0, the empty ButtonPanelHeight
            // leaves the nullable at null, and the absent Topmost keeps its default true.
            Load("[General]", "Version=1", "[Window]", "Width=300", "Height=abc", "ButtonPanelHeight=").GetValues(config);

            Assert.Equal(1, config.General.Version);
            Assert.Equal(300, config.Window.Width);
            Assert.Equal(0, config.Window.Height);
            Assert.Null(config.Window.ButtonPanelHeight);
            Assert.Null(config.Window.Left);
            Assert.Null(config.Window.Top);
            Assert.True(config.Window.Topmost);
        }

        [Fact]
        public void SavedConfigComesBackAndKeysItDoesNotOwnSurvive()
        {
            // The file has no [General] section, so the save appends one at the end with a single
            // key line after it, while Left goes into the existing [Window] section ahead of
            // [Custom].
            var file = Load("// comment", "[Window]", "Other=x", "Width=1", "[Custom]", "Key=v");
            var config = new ExplorerSupporterConfig();
            config.Window.Left = -10;
            config.Window.Width = 200;
            config.Window.Topmost = false;
            file.SetValues(config);
            file.Save(path);

            var lines = File.ReadAllLines(path);
            Assert.Equal("// comment", lines[0]);
            Assert.True(Array.IndexOf(lines, "Left=-10") < Array.IndexOf(lines, "[Custom]"));
            Assert.Equal("[General]", lines[lines.Length - 2]);

            var reloaded = new ConfigFile(path);
            var loaded = new ExplorerSupporterConfig();
            reloaded.GetValues(loaded);
            Assert.Equal("x", reloaded.GetValue("Window", "Other"));
            Assert.Equal("v", reloaded.GetValue("Custom", "Key"));
            Assert.Equal(-10, loaded.Window.Left);
            Assert.Null(loaded.Window.Top);
            Assert.Equal(200, loaded.Window.Width);
            Assert.False(loaded.Window.Topmost);
        }

        [Fact]
        public void RepeatedKeyOrSectionReadsTheLastLine()
        {
            var file = Load("[Window]", "Topmost=True", "Topmost=False", "[A]", "k=1", "[B]", "k=2", "[A]", "k=3");
            // A duplicated key that is then set reads back as the new value, and a missing key
            // reads as null rather than throwing.
            file.SetValue("Window", "Topmost", "False");

            Assert.Equal("False", file.GetValue("Window", "Topmost"));
            Assert.Equal("3", file.GetValue("A", "k"));
            Assert.Null(file.GetValue("B", "missing"));
        }

        [Fact]
        public void BadNamesValuesAndFilesAreRefused()
        {
            var file = new ConfigFile();

            Assert.Throws<ArgumentException>(() => file.SetValue("Window", "Width", "1\n2"));
            Assert.Throws<ArgumentException>(() => file.SetValue("Win\tdow", "Width", "1"));
            Assert.Throws<ArgumentException>(() => file.GetValue("Window", ""));
            Assert.Throws<FileNotFoundException>(() => new ConfigFile(path + ".missing"));
        }
    }
}
