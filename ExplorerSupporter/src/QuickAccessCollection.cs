/*
 * Builds the quick-access list from tab-separated text lines. Each line either deletes an entry by
 * name or replaces it with a new entry holding a name and a path. Separators are entries without a
 * name. Paths pass through ConvertPath, which swaps bracketed tags for folder locations through a
 * shared static evaluator.
 */
using Veldadex.Utils.Windows;
using Veldadex.Utils.Windows.Native;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ExplorerSupporter
{
    /// <summary>
    /// クイックアクセス <see cref="QuickAccessInfo"/> のリストを表すクラスです。
    /// </summary>
    public class QuickAccessCollection : ObservableItemCollection<QuickAccessInfo>
    {
        public void AddSeparator()
        {
            Add(new QuickAccessInfo());
        }

        public void AppendPathes(System.Collections.Generic.IEnumerable<string> lines)
        {
            void RemoveItem(string name)
            {
                var target = this.FirstOrDefault(i => i.Name == name);
                if (target != null)
                {
                    Remove(target);
                }
            }

            void AddItem(string name, string path)
            {
                Add(new QuickAccessInfo(name, path));
            }

            foreach (string line in lines)
            {
                if ((line == "") || (line[0] == '#'))
                {
                    continue;
                }
                // Empty fields are dropped, so runs of tabs act as one separator. For example,
                // "Docs\t\t[MyDocuments]" gives ["Docs", "[MyDocuments]"], and any fields after
                // the second are ignored.
                var split = line.Split('\t').Where(i => i != "").ToArray();
                switch (split.Length)
                {
                    // Reached only when the line consists of tabs alone.
                    case 0:
                        // なにもしない
                        break;
                    case 1:
                        RemoveItem(split[0]);
                        break;
                    default:
                        // A redefined name loses its old position: only the first entry with that
                        // name is removed, and the new entry goes at the end.
                        RemoveItem(split[0]);
                        AddItem(split[0], ConvertPath(split[1]));
                        break;
                }
            }
        }

        /// <summary>
        /// 文字列を置換して返します。
        /// </summary>
        /// <remarks>
        /// <para>
        /// [Download] の場合はダウンロードフォルダに置き換えます。
        /// </para>
        /// <para>
        /// それ以外のタグの場合は指定した名前のフォルダに置き換えます。
        /// </para>
        /// </remarks>
        private string ConvertPath(string src)
        {
            return Regex.Replace(src, @"(\[)(?<tag>.+?)(\])", evaluator);
        }

        private static readonly MatchEvaluator evaluator = new MatchEvaluator(Evaluator);

        private static string Evaluator(Match match)
        {
            string val = match.Value;
            if (val == "[Download]")
            {
                return Shell32.SHGetKnownFolderPath(Shell32.KnownFolder.Download);
            }
            // Strips the brackets and parses the tag as an Environment.SpecialFolder name, so
            // "[Desktop]" becomes the desktop folder path. An unknown tag is replaced by an empty
            // string.
            if (!Enum.TryParse(match.Value.Substring(1, match.Value.Length - 2), out Environment.SpecialFolder folder))
            {
                return "";
            }
            return Environment.GetFolderPath(folder);
        }
    }
}
