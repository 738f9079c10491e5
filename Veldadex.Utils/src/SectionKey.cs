using System;
using System.Linq;

namespace Veldadex.Utils
{
    /// <summary>
    /// セクション名とキー名を格納します。
    /// </summary>
    public struct SectionKey : IEquatable<SectionKey>
    {
        /// <summary>
        /// セクション名を<see cref="System.String" />で取得します。
        /// </summary>
        /// <returns>セクション名。</returns>
        public string Section { get; }

        /// <summary>
        /// キー名を<see cref="System.String" />で取得します。
        /// </summary>
        /// <returns>キー名。</returns>
        public string Key { get; }

        /// <summary>
        /// デバッグ用のテキストを取得します。
        /// </summary>
        /// <returns>デバッグ用テキスト。</returns>
        public override string ToString()
        {
            return string.Format("{0}, {1}", this.Section, this.Key);
        }

        /// <summary>
        /// ハッシュコードを取得する。
        /// </summary>
        /// <returns>ハッシュコード。</returns>
        public override int GetHashCode()
        {
            // XOR makes swapped names collide, for example ("a","b") and ("b","a") get the same
            // hash, though Equals still tells them apart.
            return Section.GetHashCode() ^ Key.GetHashCode();
        }

        /// <summary>
        /// 等価比較する。
        /// </summary>
        /// <param name="other">対象。</param>
        /// <returns>判定結果。</returns>
        public bool Equals(SectionKey other)
        {
            return (this.Section == other.Section) && (this.Key == other.Key);
        }

        /// <summary>
        /// 指定した名前から新しいインスタンスを作成します。
        /// </summary>
        /// <param name="section">セクション名。</param>
        /// <param name="key">キー名。</param>
        public SectionKey(string section, string key)
        {
            // Names are validated here, but a default(SectionKey) bypasses this constructor and
            // holds null names.
            if (!IsValidName(section)) throw new ArgumentException("Invalid section.", "section");
            if (!IsValidName(key)) throw new ArgumentException("Invalid key.", "key");

            Section = section;
            Key = key;
        }

        /// <summary>
        /// セクション名、キー名が有効な値かを取得します。
        /// </summary>
        /// <param name="value">セクション名、キー名。</param>
        /// <returns>判定結果。</returns>
        public static bool IsValidName(string value)
        {
            // Names must be non-empty and contain no control characters, so each one fits on one
            // line of the file.
            return (!string.IsNullOrEmpty(value) && !value.Any(c => char.IsControl(c)));
        }
    }
}
