/*
 * Checks that GetLinkPath reads a shortcut's target from a hand-built shell link written to this
 * instance's temp file, both with and without an ID list before the LinkInfo. A missing file gives
 * an empty string instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace ExplorerSupporter.Tests
{
    /// <summary>
    /// Windows.GetLinkPath, which a dropped shortcut goes through.
    /// </summary>
    public class LinkPathTests : IDisposable
    {
        private readonly string path = Path.GetTempFileName();

        public void Dispose() => File.Delete(path);

        /// <summary>
        /// A shell link with a LinkInfo that holds a local base path and a common path suffix.
        /// </summary>
        private static byte[] ShellLink(bool withIdList, string localBasePath, string commonPathSuffix)
        {
            var header = new byte[0x4C];
            header[0] = 0x4C;
            // The flags word always sets 0x2 and adds 0x1 only when the length-prefixed ID list
            // follows the header.
            BitConverter.GetBytes(0x2u | (withIdList ? 0x1u : 0u)).CopyTo(header, 0x14);
            var bytes = new List<byte>(header);
            if (withIdList)
            {
                bytes.AddRange(BitConverter.GetBytes((ushort)3));
                bytes.AddRange(new byte[] { 1, 2, 3 });
            }

            const int linkInfoHeaderSize = 28;
            byte[] basePath = Encoding.ASCII.GetBytes(localBasePath + "\0");
            byte[] suffix = Encoding.ASCII.GetBytes(commonPathSuffix + "\0");
            int suffixOffset = linkInfoHeaderSize + basePath.Length;
            // Seven 32-bit LinkInfo fields come first, with the total size leading and the offsets
            // counted from the LinkInfo start. For C:\Users\ the base path takes 10 bytes at
            // offset 28, so the suffix sits at 38 and the total is 38 + 17 = 55.
            foreach (int value in new[] { suffixOffset + suffix.Length, linkInfoHeaderSize, 0x1, 0, linkInfoHeaderSize, 0, suffixOffset })
            {
                bytes.AddRange(BitConverter.GetBytes(value));
            }
            bytes.AddRange(basePath);
            bytes.AddRange(suffix);
            return bytes.ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GetLinkPathReadsTheShortcutsTarget(bool withIdList)
        {
            File.WriteAllBytes(path, ShellLink(withIdList, @"C:\Users\", @"Public\Documents"));

            Assert.Equal(@"C:\Users\Public\Documents", Veldadex.Utils.Windows.Windows.GetLinkPath(path));
        }

        [Fact]
        public void GetLinkPathOfAMissingFileIsEmpty()
        {
            Assert.Equal("", Veldadex.Utils.Windows.Windows.GetLinkPath(path + ".missing.lnk"));
        }
    }
}
