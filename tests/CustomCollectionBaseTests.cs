/*
 * Pins the behaviour of CustomCollectionBase. Built over a caller's list, it works on that very
 * list and routes every change through four overridable hooks, whether the change comes through
 * the generic or the non-generic interface. Built over an array it refuses all changes, and it
 * range-checks indexes. Its non-generic CopyTo and lookups accept only arrays and arguments that
 * fit the element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using At.Soldera.Sms2.Shared.Utils.Collections;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    public class CustomCollectionBaseTests
    {
        /// <summary>
        /// Records each hook call before handing it to the base class, so the test can compare the
        /// exact sequence of calls.
        /// </summary>
        private class RecordingCollection : CustomCollectionBase<int>
        {
            public readonly List<string> Calls = new List<string>();

            public RecordingCollection(IList<int> list) : base(list)
            {
            }

            protected override void InsertItem(int index, int item)
            {
                Calls.Add("Insert " + index + " " + item);
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                Calls.Add("Remove " + index);
                base.RemoveItem(index);
            }

            protected override void SetItem(int index, int item)
            {
                Calls.Add("Set " + index + " " + item);
                base.SetItem(index, item);
            }

            protected override void ClearItems()
            {
                Calls.Add("Clear");
                base.ClearItems();
            }
        }

        [Fact]
        public void EveryChangeGoesThroughTheHooksOfTheCallersOwnList()
        {
            var list = new List<int>();
            var collection = new RecordingCollection(list);
            IList nonGeneric = collection;

            // The list runs 1; 2,1; 2,3; 2,3,4; 2,3,4,5; 6,3,4,5; removing 3 at index 1 leaves
            // 6,4,5; removing 42 finds nothing and calls no hook; removing 4 at index 1 leaves
            // 6,5; a string is ignored without a hook; RemoveAt(0) leaves 5.
            collection.Add(1);
            collection.Insert(0, 2);
            collection[1] = 3;
            nonGeneric.Add(4);
            nonGeneric.Insert(3, 5);
            nonGeneric[0] = 6;
            Assert.True(collection.Remove(3));
            Assert.False(collection.Remove(42));
            nonGeneric.Remove(4);
            nonGeneric.Remove("not an int");
            collection.RemoveAt(0);
            Assert.Equal(new[] { 5 }, list);
            collection.Clear();

            Assert.Equal(new[]
            {
                "Insert 0 1", "Insert 0 2", "Set 1 3", "Insert 2 4", "Insert 3 5", "Set 0 6",
                "Remove 1", "Remove 1", "Remove 0", "Clear"
            }, collection.Calls);
            // An item added to the caller's list after Clear shows up in the collection, so the
            // collection reads through that list rather than a copy.
            list.Add(7);
            Assert.Equal(new[] { 7 }, collection);
        }

        [Fact]
        public void ReadOnlyListRefusesEveryChange()
        {
            // Over an array, every change is refused and the collection reports a fixed size.
            var collection = new CustomCollectionBase<int>(new[] { 1, 2 });
            IList nonGeneric = collection;

            Assert.Throws<NotSupportedException>(() => collection.Add(3));
            Assert.Throws<NotSupportedException>(() => collection.Insert(0, 3));
            Assert.Throws<NotSupportedException>(() => collection[0] = 3);
            // Remove is refused even though 1 is in the list.
            Assert.Throws<NotSupportedException>(() => collection.Remove(1));
            Assert.Throws<NotSupportedException>(() => collection.RemoveAt(0));
            Assert.Throws<NotSupportedException>(() => collection.Clear());
            Assert.Throws<NotSupportedException>(() => nonGeneric.Remove(1));
            Assert.True(nonGeneric.IsFixedSize);
            Assert.Equal(new[] { 1, 2 }, collection);
        }

        [Fact]
        public void IndexesOutsideTheListAreRefused()
        {
            // Built with the default constructor and filled through Add.
            var collection = new CustomCollectionBase<int> { 1 };

            Assert.Throws<ArgumentOutOfRangeException>(() => collection.Insert(-1, 0));
            // Insert accepts an index up to Count, as the Insert(1, 2) below shows, while the
            // indexer and RemoveAt accept only indexes below Count.
            Assert.Throws<ArgumentOutOfRangeException>(() => collection.Insert(2, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => collection[1] = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => collection.RemoveAt(1));
            collection.Insert(1, 2);
            Assert.Equal(new[] { 1, 2 }, collection);
        }

        [Fact]
        public void NonGenericCopyToFillsCompatibleArraysOnly()
        {
            ICollection collection = new CustomCollectionBase<int> { 1, 2 };
            var objects = new object[3];

            // Copying from index 1 leaves slot 0 of the target array untouched.
            collection.CopyTo(objects, 1);

            Assert.Equal(new object[] { null, 1, 2 }, objects);
            Assert.Throws<ArgumentNullException>(() => collection.CopyTo(null, 0));
            // A multidimensional array is refused.
            Assert.Throws<ArgumentException>(() => collection.CopyTo(new int[2, 2], 0));
            // Two items do not fit from index 1 of a two-slot array.
            Assert.Throws<ArgumentException>(() => collection.CopyTo(new object[2], 1));
            Assert.Throws<ArgumentException>(() => collection.CopyTo(new string[2], 0));
            // A long array is refused as well as a string array, so the target's element type must
            // hold an int without conversion.
            Assert.Throws<ArgumentException>(() => collection.CopyTo(new long[2], 0));
            // Arguments that are not ints simply miss: Contains returns false and IndexOf returns
            // -1, without throwing.
            Assert.False(((IList)collection).Contains("1"));
            Assert.Equal(-1, ((IList)collection).IndexOf(null));
        }
    }
}
