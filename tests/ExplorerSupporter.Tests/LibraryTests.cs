/*
 * Exercises the Veldadex.Utils calls that need no window: object pools, the tagged task list, the
 * finalizable wrapper, lazy creation, and the collection, text, parse, reflection, stream and
 * geometry helpers. Nested helper classes override the library's hooks or subscribe to its events,
 * so the assertions can check how often it creates, clears, disposes or relays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Veldadex.Utils;
using Veldadex.Utils.Convert;
using Veldadex.Utils.Reflection;
using Veldadex.Utils.Struct;
using Veldadex.Utils.Windows;
using Veldadex.Utils.Windows.Native;
using Xunit;

namespace ExplorerSupporter.Tests
{
    /// <summary>
    /// The public calls of Veldadex.Utils that need no window.
    /// </summary>
    public class LibraryTests
    {
        private class CountingPool : ObjectPool<List<int>>
        {
            public int Created;
            public int Cleared;

            public CountingPool(int capacity) : base(capacity) { }

            protected override List<int> CreateInstance()
            {
                Created++;
                return new List<int>();
            }

            protected override void OnClear(List<int> instance) => Cleared++;
        }

        [Fact]
        public void ObjectPoolReusesReturnedInstancesUpToItsCapacity()
        {
            // With capacity 1, both rents find the pool empty and create instances. Returning
            // first fills the only slot and second is dropped, so Count is 1, the next rent gives
            // back first, and the one after that creates a new instance.
            var pool = new ObjectPoolSimple<List<int>>(1);
            var first = pool.Rent();
            var second = pool.Rent();
            pool.Return(first);
            pool.Return(second);

            Assert.Equal(1, pool.Count);
            Assert.Same(first, pool.Rent());
            Assert.NotSame(second, pool.Rent());
            Assert.Throws<ArgumentNullException>(() => pool.Return(null));
        }

        [Fact]
        public void DisposedObjectPoolClearsWhatItHoldsAndRefusesUse()
        {
            var pool = new CountingPool(10);
            var instances = new[] { pool.Rent(), pool.Rent() };
            instances.ForEach(pool.Return);
            // Dispose runs OnClear on both held instances and empties the pool; Rent and Return
            // afterwards throw ObjectDisposedException.
            pool.Dispose();

            Assert.Equal(2, pool.Created);
            Assert.Equal(2, pool.Cleared);
            Assert.Equal(0, pool.Count);
            Assert.Throws<ObjectDisposedException>(() => pool.Rent());
            Assert.Throws<ObjectDisposedException>(() => pool.Return(instances[0]));
        }

        private interface IMove { }

        private interface IDraw { }

        private struct TaskItem : IMove, IDraw
        {
            public int Value;
        }

        [Fact]
        public void TagTaskListRunsItemsPerTagAndRemovesFlaggedOnesOnlyWhenAsked()
        {
            // With capacity 2, the third AddItem is refused and returns false; each accepted
            // item's initializer gets the item array and its id so it can set Value.
            var list = new TagTaskList<TaskItem>(2);
            List<int> Visit<TTag>()
            {
                var seen = new List<int>();
                list.ForEach<TTag>((items, id) => seen.Add(items[id].Value));
                return seen;
            }

            Assert.True(list.AddItem<IMove, IDraw>((items, id) => items[id].Value = 1));
            Assert.True(list.AddItem<IMove>((items, id) => items[id].Value = 2));
            Assert.False(list.AddItem<IDraw>((items, id) => items[id].Value = 3));
            Assert.Equal(new[] { 1, 2 }, Visit<IMove>());
            Assert.Equal(new[] { 1 }, Visit<IDraw>());

            // SetRemoveFlag only marks the item, which is still visited; RemoveFlaggedItems takes
            // it out of every tag, leaving IDraw empty.
            list.ForEach<IMove>((items, id) => { if (items[id].Value == 1) list.SetRemoveFlag(id); });
            Assert.Equal(new[] { 1, 2 }, Visit<IMove>());
            list.RemoveFlaggedItems();
            Assert.Equal(new[] { 2 }, Visit<IMove>());
            Assert.Empty(Visit<IDraw>());

            // The slot freed by the removal accepts a new item, bringing Count back to 2.
            Assert.True(list.AddItem<IDraw>((items, id) => items[id].Value = 4));
            Assert.Equal(new[] { 4 }, Visit<IDraw>());
            Assert.Equal(2, list.Count);
            Assert.Equal(2, list.CountHistoryMax);
        }

        private class CountingDisposable : IDisposable
        {
            public int Disposed;

            public void Dispose() => Disposed++;
        }

        [Fact]
        public void FinalizableDisposesItsObjectOnceAndIsNotWrappedTwice()
        {
            var inner = new CountingDisposable();
            // Disposing the wrapper twice disposes the inner object once and clears Object;
            // ToFinalizable returns an object that is already an AnonymousFinalizable unchanged,
            // and it refuses null.
            var wrapper = inner.ToFinalizable();
            wrapper.Dispose();
            wrapper.Dispose();

            Assert.Equal(1, inner.Disposed);
            Assert.Null(wrapper.Object);
            IDisposable wrapped = new AnonymousFinalizable<IDisposable>(inner);
            Assert.Same(wrapped, wrapped.ToFinalizable());
            Assert.Throws<ArgumentNullException>(() => ((IDisposable)null).ToFinalizable());
        }

        [Fact]
        public void DelayInitObjectCreatesItsInstanceOnFirstUse()
        {
            int calls = 0;
            // The factory does not run until the implicit conversion to string; that is its only
            // run, and Instance returns the same object.
            var delayed = new DelayInitObject<string>(() => { calls++; return "x"; });
            Assert.Equal(0, calls);

            string value = delayed;
            Assert.Equal("x", value);
            Assert.Same(value, delayed.Instance);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void CollectionHelpers()
        {
            var collection = new Collection<string> { "a", "bb", "c", "dd" };
            Assert.True(collection.RemoveItems(i => i.Length == 2));
            Assert.Equal(new[] { "a", "c" }, collection);
            Assert.False(collection.RemoveItems(i => i == "z"));

            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1 }.Concat(2, 3));

            var dictionary = new Dictionary<string, int> { { "a", 1 } };
            // ToReadOnlyDictionary wraps the dictionary rather than copying it, so the key added
            // afterwards is visible through it.
            var readOnly = dictionary.ToReadOnlyDictionary();
            dictionary["b"] = 2;
            Assert.Equal(2, readOnly["b"]);
            Assert.Equal(1, dictionary.GetValueOrDefault("a", 5));
            Assert.Equal(5, dictionary.GetValueOrDefault("z", 5));

            // Items compare by length, so b equals the earlier a and is dropped, while bb is kept.
            Assert.Equal(new[] { "a", "bb" }, new[] { "a", "b", "bb" }.Distinct(new EqualityComparer<string, int>(i => i.Length)));
        }

        [Fact]
        public void TextHelpers()
        {
            // Quotes are stripped only when the same character opens and closes the text, and a
            // text holding that quote inside is kept whole.
            Assert.Equal("a b", "\"a b\"".EraseEnclosure("'\""));
            Assert.Equal("'a\"", "'a\"".EraseEnclosure("'\""));
            Assert.Equal("\"a\"b\"", "\"a\"b\"".EraseEnclosure('"'));
            Assert.Equal("1-2", "{0}-{1}".FormatBy(1, 2));
            Assert.Equal("ab", new[] { "a", "b" }.JoinString());
            Assert.Equal("[1,2]", new[] { 1, 2 }.JoinString("[", ",", "]"));
        }

        [Fact]
        public void ParseAndConvertHelpers()
        {
            // The parsers return null on failure: 99999999999 overflows int but fits long, the
            // IntPtr case needs a 64-bit process, and a hex prefix is not accepted.
            Assert.Equal(12, "12".ToInt32());
            Assert.Null("99999999999".ToInt32());
            Assert.Equal(99999999999L, "99999999999".ToInt64());
            Assert.Equal(new IntPtr(123456789012), "123456789012".ToIntPtr());
            Assert.Null("0x10".ToIntPtr());
            Assert.Equal(new DateTime(2020, 1, 2), "20200102".ToDateTime("yyyyMMdd"));
            Assert.Null(((string)null).ToDateTime("yyyyMMdd"));

            Assert.Equal(new[] { 1, -2 }, new[] { 1, -2 }.ToBytes().ToIntValues());
            Assert.Equal(8, new[] { 1, -2 }.ToBytes().Count());
        }

        private class Holder
        {
            public int Field = 1;
            public int Property { get; set; }
        }

        [Fact]
        public void TypeAndReflectionHelpers()
        {
            // DayOfWeek has seven members and a non-enum type throws; string counts as a generic
            // enumerable because it implements IEnumerable<char>.
            Assert.Equal(7, typeof(DayOfWeek).GetEnumCount());
            Assert.Throws<InvalidOperationException>(() => typeof(string).GetEnumCount());
            Assert.True(typeof(string).IsGenericIEnumerable());
            Assert.False(typeof(int).IsGenericIEnumerable());

            var holder = new Holder();
            holder.SetFieldValue("Field", 5);
            Assert.Equal(5, holder.GetFieldValue("Field"));
            Assert.Throws<ArgumentException>(() => holder.GetFieldValue("Property"));
        }

        [Fact]
        public void ChainStreamSectionKeyAndDebugHelpers()
        {
            var seen = new List<int>();
            // Chain with an action returns its input, and with a function returns the result;
            // ChainIf runs only when the predicate holds, so 4 is never added.
            Assert.Equal(3, 3.Chain(seen.Add));
            Assert.Equal("3", 3.Chain(i => i.ToString()));
            Assert.Equal(4, 4.ChainIf(i => i > 10, seen.Add));
            Assert.Equal(new[] { 3 }, seen);

            var stream = new MemoryStream();
            using (var writer = new StreamWriter(stream))
            {
                writer.WriteLines(new[] { "a", "", "b" });
            }
            // Disposing the writer also closes the MemoryStream, which still allows ToArray, so
            // the reader works on a fresh stream over those bytes; the empty line survives the
            // round trip.
            using (var reader = new StreamReader(new MemoryStream(stream.ToArray())))
            {
                Assert.Equal(new[] { "a", "", "b" }, reader.ReadLines().ToArray());
            }

            Assert.Equal(new SectionKey("a", "b"), new SectionKey("a", "b"));
            Assert.NotEqual(new SectionKey("a", "b"), new SectionKey("b", "a"));
            Assert.Throws<ArgumentException>(() => new SectionKey("a", "b\n"));

            bool ran = false;
            var watch = Debug.MeasureTime(() => ran = true);
            Assert.True(ran);
            Assert.False(watch.IsRunning);
        }

        private class RelayingCollection : ObservableItemCollection<NotifyString>
        {
            public readonly List<string> Relayed = new List<string>();

            public RelayingCollection() => ItemPropertyChanged += (sender, e) => Relayed.Add(((NotifyString)sender).Value);
        }

        [Fact]
        public void ObservableItemCollectionRelaysPropertyChangedOfItemsItHolds()
        {
            var items = new RelayingCollection();
            var item = new NotifyString("a");
            items.Add(item);
            item.Value = "b";
            items.Remove(item);
            item.Value = "c";
            var cleared = new NotifyString("d");
            items.Add(cleared);
            items.Clear();
            cleared.Value = "e";

            // Only the change made while the item is held is relayed; after Remove or Clear the
            // item's changes no longer reach the collection, and adding an item relays nothing.
            Assert.Equal(new[] { "b" }, items.Relayed);
        }

        [Fact]
        public void RaiseNeedsAMemberOfACapturedObject()
        {
            PropertyChangedEventHandler handler = (sender, e) => { };
            // A constant lambda names no member of a captured object, so Raise throws when there
            // is a handler; with a null handler it returns without looking at the expression.
            Assert.Throws<ArgumentException>(() => handler.Raise(() => 1));
            ((PropertyChangedEventHandler)null).Raise(() => 1);
        }

        [Fact]
        public void RectMovesWithoutChangingItsSize()
        {
            // The 20 by 40 rect moves to (50, 0) keeping its size, giving right 70 and bottom 40;
            // setting Width to 100 then moves right to 150 with left fixed.
            var rect = new Windef.RECT { left = 10, top = 20, right = 30, bottom = 60 };
            rect.SetPosLeftTop(50, 0);
            rect.Width = 100;

            Assert.Equal(new[] { 50, 0, 150, 40 }, new[] { rect.left, rect.top, rect.right, rect.bottom });
        }
    }
}
