/*
 * Reads and writes line-based settings text made of "[section]" headers, "key=value" lines and
 * other lines that are kept verbatim. Load parses each line into a Line and keeps them in a linked
 * list in file order. Save writes every Line's Text back, so only lines touched by SetValue change
 * their spelling. GetValue and SetValue address a value by section and key, and both act on the
 * last occurrence when a key repeats. GetValues and SetValues use SectionKeyAccessor to map public
 * class-typed fields of T to sections and their public fields to keys, converting through
 * ValueStringToObject and ValueObjectToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace Veldadex.Utils
{
    /// <summary>
    /// 設定ファイルを操作します。
    /// </summary>
    public class ConfigFile
    {
        #region 便利関数

        /// <summary>
        /// セクション名が有効な値かを取得します。
        /// </summary>
        /// <param name="section">セクション名。</param>
        /// <returns>判定結果。</returns>
        private static bool IsValidSection(string section)
        {
            // Sections and keys share one rule: the name is non-null, non-empty and contains no
            // control characters.
            return SectionKey.IsValidName(section);
        }

        /// <summary>
        /// キー名が有効な値かを取得します。
        /// </summary>
        /// <param name="key">キー名。</param>
        /// <returns>判定結果。</returns>
        private static bool IsValidKey(string key)
        {
            return SectionKey.IsValidName(key);
        }

        /// <summary>
        /// 値が有効な値かを取得します。
        /// </summary>
        /// <param name="value">値。</param>
        /// <returns>判定結果。</returns>
        private static bool IsValidValueString(string value)
        {
            // An empty value passes, because Any over no characters is false. A null value makes
            // Enumerable.Any throw ArgumentNullException.
            return !value.Any(c => char.IsControl(c));
        }

        /// <summary>
        /// 値の型が有効な型かを取得します。
        /// </summary>
        /// <param name="type">型。</param>
        /// <returns>判定結果。</returns>
        private static bool IsValidValueType(Type type)
        {
            // These four families are exactly the ones ValueStringToObject can turn back into
            // objects, so a field is mapped only if it can be read.
            return (type == typeof(string) || 
                    IsValidPrimitiveValueType(type) || 
                    IsValidNullableValueType(type) ||
                    typeof(ICustomKey).IsAssignableFrom(type));
        }

        /// <summary>
        /// 値の型が有効なプリミティブ型かを取得します。
        /// </summary>
        /// <param name="type">型。</param>
        /// <returns>判定結果。</returns>
        private static bool IsValidPrimitiveValueType(Type type)
        {
            // Of the primitive types, this leaves bool, byte, sbyte, short, ushort, int, uint,
            // long, ulong, double and float, which are the eleven types parsed in
            // ValueStringToObject.
            return type.IsPrimitive && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr);
        }

        /// <summary>
        /// 値の型が有効なNullableインスタンスかを取得します。
        /// </summary>
        /// <param name="type">型。</param>
        /// <returns>判定結果。</returns>
        private static bool IsValidNullableValueType(Type type)
        {
            // Only a Nullable that wraps an accepted primitive passes. For example, int? is
            // accepted but char? is not.
            return type.IsGenericType && 
                   type.GetGenericTypeDefinition() == typeof(Nullable<>) && 
                   IsValidPrimitiveValueType(Nullable.GetUnderlyingType(type));
        }

        #endregion 便利関数

        #region クラス - Line

        /// <summary>
        /// 設定ファイルの一行を格納します。
        /// </summary>
        private class Line
        {
            /// <summary>
            /// 行の種類を<see cref="Line.LineType" />を格納します。
            /// </summary>
            /// <returns>種類。</returns>
            public enum LineType
            {
                /// <summary>
                /// 空白行。
                /// </summary>
                None,

                /// <summary>
                /// コメント行。
                /// </summary>
				Comment,

                /// <summary>
                /// セクション行。
                /// </summary>
                Section,

                /// <summary>
                /// キー行。
                /// </summary>
                KeyValue,
            }

            /// <summary>
            /// 行の原文を<see cref="System.String" />で取得します。
            /// </summary>
            /// <returns>行の原文。</returns>
            public string Text { get; private set; }

            /// <summary>
            /// 行の種類を<see cref="Line.LineType" />で取得します。
            /// </summary>
            /// <returns>行の種類。</returns>
            public LineType Type { get; }

            /// <summary>
            /// 行のセクションを<see cref="System.String" />で取得します。<br/>
            /// 空白行、コメント行、キー行の場合はnullを取得します。
            /// </summary>
            /// <returns>セクション。</returns>
            public string Section { get; }

            /// <summary>
            /// 行のキーを<see cref="System.String" />で取得します。<br/>
            /// 空白行、コメント行、セクション行の場合はnullを取得します。
            /// </summary>
            /// <returns>キー。</returns>
            public string Key { get; }

            /// <summary>
            /// 行の値を<see cref="System.String" />で取得します。<br/>
            /// 空白行、コメント行、セクション行の場合はnullを取得します。
            /// </summary>
            /// <returns>値。</returns>
            public string Value { get; private set; }

            /// <summary>
            /// デバッグ用のテキストを取得します。
            /// </summary>
            /// <returns>デバッグ用テキスト。</returns>
            public override string ToString()
            {
                return string.Format("({0}){1}", Type, Text);
            }

            /// <summary>
            /// 指定したパラメータから新しいインスタンスを作成します。
            /// </summary>
            /// <param name="text">行の原文。</param>
            /// <param name="type">行の種類。</param>
            /// <param name="section">行のセクション。</param>
            /// <param name="key">行のキー。</param>
            /// <param name="value">行の値。</param>
            private Line(string text, LineType type, string section = null, string key = null, string value = null)
            {
                Text = text;
                Type = type;
                Section = section;
                Key = key;
                Value = value;
            }

            /// <summary>
            /// セクション行のインスタンスを作成します。
            /// </summary>
            /// <param name="section">セクション名。</param>
            /// <returns>作成したインスタンス。</returns>
            public static Line CreateSection(string section)
            {
                // The text is built as "[name]", which is the same shape that CreateFromText
                // recognises as a section line.
                return new Line(string.Format("[{0}]", section), LineType.Section, section: section);
            }

            /// <summary>
            /// キー行のインスタンスを作成します。
            /// </summary>
            /// <param name="key">キー名。</param>
            /// <param name="value">値の文字列表現。</param>
            /// <returns>作成したインスタンス。</returns>
            public static Line CreateKeyValue(string key, string value)
            {
                // Key lines created here always use the plain "key=value" spelling with no spaces.
                return new Line(MakeKeyValueText(key, value), LineType.KeyValue, key: key, value: value);
            }

            /// <summary>
            /// 指定したテキストからLineインスタンスを作成します。
            /// </summary>
            /// <param name="text">行の原文。</param>
            /// <returns>作成したインスタンス。</returns>
            public static Line CreateFromText(string text)
            {
                // コメント
                if (text.Length >= 2 && text[0] == '/' && text[1] == '/')
                {
                    // Lines starting with "//" are checked first, so "//[A]" or "//a=1" stays a
                    // comment.
                    return new Line(text, LineType.Comment);
                }

                // セクション行
                if (text.Length >= 2 && text[0] == '[' && text[text.Length - 1] == ']')
                {
                    // The brackets are stripped without trimming, so "[ A ]" yields the section "
                    // A ", which does not match "A".
                    var section = text.Substring(1, text.Length - 2);
                    return new Line(text, LineType.Section, section: section);
                }

                // キー行
                var indexOfEqual = text.IndexOf('=');
                // The value must be at least 1 so the key is non-empty; a line such as "=x" falls
                // through to the comment case.
                if (indexOfEqual >= 1)
                {
                    // The split happens at the first '=', with no trimming. "a=b=c" gives key "a"
                    // and value "b=c", and "a = 1" gives key "a " and value " 1".
                    var key = text.Substring(0, indexOfEqual);
                    var value = text.Substring(indexOfEqual + 1);
                    return new Line(text, LineType.KeyValue, key: key, value: value);
                }
                // Everything else, including empty lines, is stored as Comment, so it is never
                // matched and is written back unchanged.
                return new Line(text, LineType.Comment);
            }

            /// <summary>
            /// キー行、値から行のテキストを作成します。
            /// </summary>
            /// <param name="key">キー名。</param>
            /// <param name="value">値の文字列表現。</param>
            /// <returns>行テキスト。</returns>
            private static string MakeKeyValueText(string key, string value)
            {
                return string.Format("{0}={1}", key, value);
            }

            /// <summary>
            /// 値を更新します。
            /// </summary>
            /// <param name="value">値の文字列表現。</param>
            public void SetValue(string value)
            {
                Value = value;
                // The line text is rebuilt from Key and the new Value, so an edited line loses its
                // original spelling. Untouched lines keep theirs.
                Text = MakeKeyValueText(Key, Value);
            }

        }

        #endregion クラス - Line

        #region クラス - SectionKeyAccessor

        /// <summary>
        /// セクションとキーに対応する公開フィールドへのアクセスを容易にします。
        /// </summary>
        private class SectionKeyAccessor<T> where T : class
        {
            #region クラス - SectionKeyAccessor.Item

            /// <summary>
            /// セクションとキーに対応するフィールド情報を格納します。
            /// </summary>
            public class Item
            {
                /// <summary>
                /// SectionInfo is a field of T that holds a section object, and KeyInfo is a field
                /// on that object's type.
                /// </summary>
                private readonly FieldInfo SectionInfo;
                private readonly FieldInfo KeyInfo;

                /// <summary>
                /// セクション名を<see cref="System.String" />で取得します。
                /// </summary>
                /// <returns>セクション名。</returns>
                public string Section => SectionInfo.Name;

                /// <summary>
                /// キー名を<see cref="System.String" />で取得します。
                /// </summary>
                /// <returns>キー名。</returns>
                public string Key => KeyInfo.Name;

                /// <summary>
                /// 値の型を<see cref="System.Type" />で取得します。
                /// </summary>
                /// <returns>値の型。</returns>
                public Type ValueType => KeyInfo.FieldType;

                /// <summary>
                /// 指定したフィールド情報からインスタンスを作成します。
                /// </summary>
                /// <param name="section">セクション名。</param>
                /// <param name="key">キー名。</param>
                public Item(FieldInfo section, FieldInfo key)
                {
                    this.SectionInfo = section;
                    this.KeyInfo = key;
                }

                /// <summary>
                /// 指定したインスタンスから値を取得します。
                /// </summary>
                /// <param name="src">取得対象のインスタンス。</param>
                /// <returns>値。</returns>
                public object GetValueFrom(T src)
                {
                    // The section object is read from src first and the key field is read from it.
                    // The section field must hold an instance, because the key is an instance
                    // field.
                    var section = SectionInfo.GetValue(src);
                    return KeyInfo.GetValue(section);
                }

                /// <summary>
                /// 指定したインスタンスに値を追加します。
                /// </summary>
                /// <param name="target">追加対象のインスタンス。</param>
                /// <param name="value">追加する値。</param>
                public void SetValueTo(T target, object value)
                {
                    var section = SectionInfo.GetValue(target);
                    // The value is written into the existing section object. No section object is
                    // created here.
                    KeyInfo.SetValue(section, value);
                }
            }

            #endregion クラス - SectionKeyAccessor.Item

            /// <summary>
            /// セクションとキーに対応するフィールド情報を<see cref="System.Collections.Generic.IEnumerable&lt;T>" />で取得します。
            /// </summary>
            /// <returns>セクション＆キー情報。</returns>
            public IEnumerable<Item> SectionKeys => Items.AsEnumerable();

            /// <summary>
            /// Items keeps the order produced by reflection in the constructor, and lookups return
            /// the first match in that order.
            /// </summary>
            private LinkedList<Item> Items = new LinkedList<Item>();

            /// <summary>
            /// フィールド情報を取得するクラスのインスタンスを初期化します。
            ///このクラスに便利なメソッドが用意されています。
            /// </summary>
            public SectionKeyAccessor()
            {
                // Each public instance field of T whose type is a class counts as a section, and
                // each of that type's public instance fields with a supported value type counts as
                // a key. Example: with class S { public W Win; } and class W { public int Width;
                // }, one Item results, with Section "Win" and Key "Width".
                typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)
                         .Where(i => i.FieldType.IsClass).SelectMany(
                             section => section.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public)
                                               .Where(i => ConfigFile.IsValidValueType(i.FieldType))
                                               .Select(key => new Item(section, key))
                                )
                         .ForEach(i => Items.AddLast(i));
            }

            /// <summary>
            /// Returns null when no item has this exact, case-sensitive section and key.
            /// </summary>
            public object GetValueFrom(T src, string section, string key)
            {
                var item = Items.FirstOrDefault(i => i.Section == section && i.Key == key);
                return item?.GetValueFrom(src);
            }

            /// <summary>
            /// 指定したインスタンスに、指定したセクションとキーに対応する値を追加します。
            /// </summary>
            /// <param name="target">追加対象のインスタンス。</param>
            /// <param name="section">セクション名。</param>
            /// <param name="key">キー名。</param>
            /// <param name="value">値。</param>
            /// <returns>判定結果。</returns>
            public bool SetValueTo(T target, string section, string key, object value)
            {
                // The search is linear and exact. The return value is false when nothing matched,
                // and in that case target is left untouched.
                var item = Items.FirstOrDefault(i => i.Section == section && i.Key == key);
                item?.SetValueTo(target, value);
                return (item != null);
            }

        }

        #endregion クラス - SectionKeyAccessor

        #region 例外 - NotSupportedConfigFileException

        /// <summary>
        /// 非対応形式の設定ファイルに対して、本クラスが想定していない形式でアクセスしようとした場合にスローされる例外。
        /// 一般的には発生しえない例外です。<br/>
        /// 本クラスのAPIリファレンスに記載のない状況で本例外が発生した場合、<br/>
        /// 現在アクセスしようとしているファイルが本クラスの予期した形式ではないと考えられます。
        /// </summary>
        [Serializable]
        public class NotSupportedConfigFileException : NotSupportedException
        {
            /// <summary>
            /// 指定したメッセージで例外オブジェクトを初期化します。
            /// </summary>
            /// <param name="message">メッセージ。</param>
            public NotSupportedConfigFileException(string message)
                : base(message)
            {
            }
        }

        #endregion 例外 - NotSupportedConfigFileException

        #region インタフェース - ICustomKey

        /// <summary>
        /// シリアライズ化、デシリアル化したいユーザー定義型で実装する必要があります。
        /// </summary>
        public interface ICustomKey
        {
            /// <summary>
            /// シリアライズ化する。
            /// </summary>
            /// <returns>シリアライズ化した文字列。</returns>
            string Serialize();

            /// <summary>
            /// デシリアライズ化する。
            /// </summary>
            /// <param name="s">デシリアライズ化する元の文字列。</param>
            void Deserialize(String s);

        }

        #endregion インタフェース - ICustomKey

        // 設定ファイルをテキストデータとして保持するためのリスト
        private LinkedList<Line> Lines = new LinkedList<Line>();

        /// <summary>
        /// 本クラスを初期化します。
        /// </summary>
        public ConfigFile()
        {
            ;
        }

        /// <summary>
        /// 本クラスに設定ファイルを読み込んだ状態で初期化します。
        /// </summary>
        /// <param name="path">設定ファイルのパス。</param>
        public ConfigFile(string path)
        {
            // Construction with a path loads immediately, so Load's exceptions surface from the
            // constructor.
            Load(path);
        }

        /// <summary>
        /// 設定ファイルのデータを<see cref="Clear" />します。
        /// </summary>
        public void Clear()
        {
            Lines.Clear();
        }

        /// <summary>
        /// フォルダから設定ファイルを読み込みます。
        /// </summary>
        /// <param name="path">設定ファイルのパス。</param>
        /// <exception cref="System.IO.FileNotFoundException">指定したパスに指定したファイルが存在しない場合にスローされます。</exception>
        /// <exception cref="ConfigFile.NotSupportedConfigFileException">非対応形式の設定ファイルだと想定された場合にスローされます。</exception>
        public void Load(string path)
        {
            // The list is cleared before the file is opened, so if opening fails the instance is
            // left empty rather than holding the previous content.
            Lines.Clear();

            using (var reader = new StreamReader(path))
            {
                // Each line is parsed once and appended in file order, so Lines mirrors the file
                // line by line.
                reader.ReadLines().Select(line => Line.CreateFromText(line))
                                  .ForEach(i => Lines.AddLast(i));

                if (Lines.Any(i => i == null))
                {
                    Lines.Clear();
                    throw new NotSupportedConfigFileException("Invalid file data.");
                }
            }
        }

        /// <summary>
        /// フォルダに設定ファイルを書き込みます。
        /// </summary>
        /// <param name="path">設定ファイルのパス。</param>
        /// <exception cref="System.IO.IOException">入出力処理上のエラー(設定ファイルの読み出しエラー、対象パスの不正など)が発生した場合にスローされます。</exception>
        public void Save(string path)
        {
            // StreamWriter replaces any existing file at path. Every stored Text is written as its
            // own line.
            using (var writer = new StreamWriter(path))
            {
                writer.WriteLines(Lines.Select(i => i.Text));
            }
        }

        /// <summary>
        /// 指定したセクション名、キー名に対応する値を取得します。
        /// </summary>
        /// <param name="section">セクション名。</param>
        /// <param name="key">キー名。</param>
        /// <returns>値。対応する値が存在しない場合はnull。</returns>
        /// <exception cref="System.ArgumentException">引数が有効な値でない場合にスローされます。</exception>
        public string GetValue(string section, string key)
        {
            // Names are validated before searching, so invalid names throw instead of returning
            // null.
            if (!IsValidSection(section)) throw new ArgumentException("Invalid section.", "section");
            if (!IsValidKey(key)) throw new ArgumentException("Invalid key.", "key");

            // 逆順で検索。後の値を取得するため
            Line lastValidKeyValue = null;    // 最後の一番近いキー行
            // The scan runs from the end, and a value is confirmed only when its section header is
            // reached. Example: for "[A]","x=1","x=2","[B]","x=3" and the query A/x, x=3 is held
            // and then dropped at [B], x=2 is held, x=1 is ignored, and [A] returns "2".
            for (var itr = Lines.Last; itr != null; itr = itr.Previous)
            {
                switch (itr.Value.Type)
                {
                    case Line.LineType.Section:
                        // セクションが変わる場合
                        if (lastValidKeyValue?.Key == key && itr.Value.Section == section)
                        {
                            // The key line held since the last header belongs to this header's
                            // block, and it is the last occurrence in that block.
                            return lastValidKeyValue.Value;
                        }
                        // The candidate is dropped whenever a header is passed, so a key from one
                        // block is never reported for a different section.
                        lastValidKeyValue = null;
                        break;

                    case Line.LineType.KeyValue:
                        // The first line met going backward is the key's last line in this
                        // section; earlier lines of the same key do not replace it.
                        if (itr.Value.Key == key && lastValidKeyValue == null)
                        {
                            lastValidKeyValue = itr.Value;
                        }
                        break;
                }
            }
            // Null is returned when the key occurs in no block of the section, including when it
            // only appears before the first header.
            return null;
        }

        /// <summary>
        /// 指定したセクション名、キー名に対応する値を格納します。
        /// </summary>
        /// <param name="section">セクション名。</param>
        /// <param name="key">キー名。</param>
        /// <param name="value">値。</param> 
		/// <returns>なし。</returns>
		/// <exception cref="System.ArgumentException">引数が有効な値でない場合にスローされます。</exception>
		public void SetValue(string section, string key, string value)
        {
            if (!IsValidSection(section)) throw new ArgumentException("Invalid section.", "section");
            if (!IsValidKey(key)) throw new ArgumentException("Invalid key.", "key");
            // The value is checked as well because it is written into a single line, and a control
            // character such as a newline would break the line structure.
            if (!IsValidValueString(value)) throw new ArgumentException("Invalid value.", "value");

            // This holds the matching key line. A later match overwrites it, so the last
            // occurrence is updated, which is the one GetValue reads.
            Line validLineKeyValue = null;          // 指定したセクションの指定したキー行
            // This holds the insertion point: the last header or key line seen in a block of the
            // section while the key is still unmatched.
            LinkedListNode<Line> lastNodeSection = null;            // 指定したセクションの最終行
            // currLineSection is updated on every header, including after a match, so keys in
            // later blocks are attributed to the correct section.
            Line currLineSection = null;            // 現在参照中のセクション行

            for (var itr = Lines.First; itr != null; itr = itr.Next)
            {
                switch (itr.Value.Type)
                {
                    case Line.LineType.Section:
                        currLineSection = itr.Value;
                        // Once the key has been found, or when the header is for another section,
                        // the insertion point is left alone.
                        if (validLineKeyValue != null || currLineSection.Section != section)
                            continue;
                        lastNodeSection = itr;
                        break;

                    case Line.LineType.KeyValue:
                        // KeyValueで最終行を探す
                        if (currLineSection?.Section == section && itr.Value.Key == key)
                        {
                            validLineKeyValue = itr.Value;
                            lastNodeSection = null;
                        }
                        // Comment and blank lines are never taken as the insertion point, so a new
                        // key goes right after the last key line or header of the section.
                        if (validLineKeyValue == null && currLineSection?.Section == section)
                            lastNodeSection = itr;
                        break;
                }
            }

            // An existing key line is edited in place, and no other line moves.
            if (validLineKeyValue != null)
            {
                // 指定したセクションの指定したキー行が有効な場合
                validLineKeyValue.SetValue(value);
                return;
            }

            // Example: for "[A]","y=1","//c","[B]", SetValue("A","x","5") inserts after "y=1",
            // giving "[A]","y=1","x=5","//c","[B]".
            if (lastNodeSection != null)
            {
                // 指定したセクションが存在し、指定したキー行が存在しない場合
                Lines.AddAfter(lastNodeSection, Line.CreateKeyValue(key, value));
                return;
            }

            // 指定したセクションが存在しない場合
            Lines.AddLast(Line.CreateSection(section));
            Lines.AddLast(Line.CreateKeyValue(key, value));
        }

        /// <summary>
        /// 指定した参照型インスタンスが持つ各セクションの公開フィールドの値を設定ファイルから取得します。
        /// </summary>
        /// <typeparam name="T">参照型。</typeparam>
        /// <param name="target">対象参照型インスタンス。</param>
        /// <returns>なし。</returns>
        public void GetValues<T>(T target) where T : class
        {
            // Each mapped field is read from the text. Null or empty values are skipped, and so
            // are values that fail to convert, which leaves those fields at their current values.
            var kv = new SectionKeyAccessor<T>();
            foreach (var item in kv.SectionKeys)
            {
                var value = GetValue(item.Section, item.Key);
                if (!value.IsNullOrEmpty())
                {
                    var obj = ValueStringToObject(value, item.ValueType);
                    if (obj != null)
                    {
                        item.SetValueTo(target, obj);
                    }
                }
            }
        }

        /// <summary>
        /// 指定した参照型インスタンスが持つ各セクションの公開フィールドの値を設定ファイルに格納します。
        /// </summary>
        /// <typeparam name="T">参照型。</typeparam>
        /// <param name="src">対象参照型インスタンス。</param>
        /// <returns>なし。</returns>
        public void SetValues<T>(T src) where T : class
        {
            // Fields holding null are skipped, so they leave no line. Other fields go through
            // SetValue and are edited in place or added in reflection order.
            var kv = new SectionKeyAccessor<T>();
            foreach (var item in kv.SectionKeys)
            {
                var obj = item.GetValueFrom(src);
                if (obj != null)
                {
                    var value = ValueObjectToString(obj);
                    SetValue(item.Section, item.Key, value);
                }
            }
        }

        /// <summary>
        /// Returns null when parsing fails or the type is not handled; GetValues treats null as
        /// "leave the field unchanged".
        /// </summary>
        private static object ValueStringToObject(string str, Type type)
        {
            if (type == typeof(string)) return str;
            // The TryParse overloads used here parse with the current culture, matching the
            // current-culture ToString in ValueObjectToString.
            if (type == typeof(bool)) { if (!bool.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(byte)) { if (!byte.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(sbyte)) { if (!sbyte.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(short)) { if (!short.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(ushort)) { if (!ushort.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(int)) { if (!int.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(uint)) { if (!uint.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(long)) { if (!long.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(ulong)) { if (!ulong.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(double)) { if (!double.TryParse(str, out var t)) return null; return t; }
            if (type == typeof(float)) { if (!float.TryParse(str, out var t)) return null; return t; }
            // A Nullable is parsed as its underlying primitive. The boxed result is assignable to
            // the Nullable field.
            if (IsValidNullableValueType(type)) return ValueStringToObject(str, Nullable.GetUnderlyingType(type));
            if (typeof(ICustomKey).IsAssignableFrom(type))
            {
                // A new instance is created through the type's parameterless constructor and then
                // filled by Deserialize.
                var store = Activator.CreateInstance(type) as ICustomKey;
                store.Deserialize(str);
                return store;
            }
            return null;
        }

        private static string ValueObjectToString(object obj)
        {
            var t = obj.GetType();
            string str;

            // A boxed Nullable arrives here as its underlying primitive. For example, a bool is
            // written as "True" or "False", which bool.TryParse reads back regardless of case.
            if (t.IsPrimitive || t == typeof(string))
            {
                str = obj.ToString();
            }
            else if (obj is ICustomKey cKey)
            {
                str = cKey.Serialize();
            }
            else
            {
                // Any other runtime type, such as decimal, is rejected.
                throw new ArgumentException();
            }
            // Output from Serialize or ToString that contains a control character is rejected
            // before it can reach a line.
            if (!IsValidValueString(str)) throw new ArgumentException("Invalid character is used.", "obj");

            return str;
        }
    }

    #region 拡張メソッド - ConvertExtensions

    /// <summary>
    /// StringオブジェクトのToHoge拡張メソッドを提供します。
    /// </summary>
    public static class ConvertExtensions
    {
        private static string EncodeControlChars(this string src)
        {
            return System.Text.RegularExpressions.Regex.Replace(
                        src.Replace("\\", "\\\\"), @"\p{Cc}",
                        s => string.Format(@"\[{0:X2}]", (byte)s.Value[0]));
        }

        private static string DecodeControlChars(this string src)
        {
            return System.Text.RegularExpressions.Regex.Replace(
                        src, @"\\\\|\\\[[0-9A-F]{2}\]",
                        s => s.Value == @"\\" ? @"\" : ((char)byte.Parse(s.Value.Substring(2, 2),
                                        System.Globalization.NumberStyles.HexNumber)).ToString());
        }
    }

    #endregion 拡張メソッド - ConvertExtensions
}
