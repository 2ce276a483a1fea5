using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace At.Soldera.Sms2.Shared.Utils.Collections
{
    /// <summary>
    /// List wrapper whose mutations all pass through the four protected virtual hooks (InsertItem,
    /// RemoveItem, SetItem, ClearItems), so subclasses can intercept every change.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    [DebuggerDisplay("Count = {Count}")]
    public class CustomCollectionBase<T> : IList<T>, IList {
        /// <summary>
        /// When supplied through the constructor this is the caller's own list, not a copy. Changes
        /// show up on both sides.
        /// </summary>
        private  IList<T> items;
        [NonSerialized]
        private object syncRoot;

        public int Count => items.Count;

        protected IList<T> Items => items;

        public T this[int index] {
            get { return items[index]; }
            set {
                // Read-only and range checks run before SetItem, so overrides only ever see a
                // valid index on a writable list.
                if (items.IsReadOnly)
                    throw new NotSupportedException("Not Supported, Collection is ready only");
                if (index < 0 || index >= items.Count)
                    throw new ArgumentOutOfRangeException("index " + index + " was outside Items count " + items.Count);
                SetItem(index, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCollectionBase"/> class.
        /// </summary>
        public CustomCollectionBase() {
            items = new List<T>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCollectionBase"/> class as a wrapper for the specified list.
        /// </summary>
        /// <param name="list">The list that is wrapped by the new collection.</param>
        public CustomCollectionBase(IList<T> list) {
            // The list is wrapped as is. If it is read-only, every mutating member throws
            // NotSupportedException.
            if (list == null)
                throw new ArgumentNullException(nameof(list));
            items = list;
        }

        /// <summary>
        /// Adds an item to the <seealso cref="CustomCollectionBase">CustomCollectionBase<T></seealso>.
        /// </summary>
        /// <param name="item">The object to add to the <seealso cref="CustomCollectionBase">CustomCollectionBase<T></seealso>.</param>
        public virtual void Add(T item) {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");

            // Appending is routed through InsertItem with index == Count, so subclasses see adds
            // as inserts at the end.
            var index = items.Count;
            InsertItem(index, item);
        }

        /// <summary>
        /// Removes all item from the <seealso cref="CustomCollectionBase">CustomCollectionBase<T></seealso>.
        /// </summary>
        public void Clear() {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");
            // Goes through ClearItems once rather than calling RemoveItem for each element.
            ClearItems();
        }

        public virtual void CopyTo(T[] array, int index) {
            items.CopyTo(array, index);
        }

        public virtual bool Contains(T item) {
            return items.Contains(item);
        }

        public virtual IEnumerator<T> GetEnumerator() {
            return items.GetEnumerator();
        }

        public virtual int IndexOf(T item) {
            return items.IndexOf(item);
        }

        public void Insert(int index, T item) {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");
            // index == Count is allowed and appends.
            if (index < 0 || index > items.Count)
                throw new ArgumentOutOfRangeException("index is invalid " + index);
            InsertItem(index, item);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <seealso cref="CustomCollectionBase">CustomCollectionBase<T></seealso>.
        /// </summary>
        /// <param name="item">The object to remove from the <seealso cref="CustomCollectionBase">CustomCollectionBase<T></seealso>.</param>
        /// <returns>
        /// true if item is successfully removed; otherwise, false.
        /// This method also returns false if item was not found in the <seealso cref="CustomCollectionBase">CustomCollectionBase<T></seealso>.
        /// </returns>
        public bool Remove(T item) {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");
            // The lookup uses the wrapped list's IndexOf, not the virtual IndexOf, so an override
            // of IndexOf does not change which item is removed.
            var index = items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveItem(index);
            return true;
        }

        /// <summary>
        /// Removes the item at the specified index of the <see cref="CustomCollectionBase"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index) {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");
            if (index < 0 || index >= items.Count)
                throw new ArgumentOutOfRangeException("index invalid " + index);
            RemoveItem(index);
        }

        /// <summary>
        /// Removes all elements from the <see cref="CustomCollectionBase"/>.
        /// </summary>
        protected virtual void ClearItems() {
            items.Clear();
        }

        /// <summary>
        /// Inserts an element into the <see cref="CustomCollectionBase"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        protected virtual void InsertItem(int index, T item) {
            items.Insert(index, item);
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="CustomCollectionBase"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected virtual void RemoveItem(int index) {
            items.RemoveAt(index);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        protected virtual void SetItem(int index, T item) {
            items[index] = item;
        }

        bool ICollection<T>.IsReadOnly => items.IsReadOnly;

        /// <summary>
        /// Reads the wrapped list directly, so an override of the generic GetEnumerator does not
        /// affect non-generic enumeration.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            return items.GetEnumerator();
        }

        void ICollection.CopyTo(Array array, int index) {
            if (array == null)
                throw new ArgumentNullException(nameof(array));

            if (array.Rank != 1)
                throw new ArgumentException("Multidimensional arrays not supported");

            if (array.GetLowerBound(0) != 0)
                throw new ArgumentException("LowerBound != 0");

            if (index < 0)
                throw new ArgumentException("Index < 0");

            if (array.Length - index < Count)
                throw new ArgumentException("Array + offset too small");

            // An exact T[] copies straight through the wrapped list.
            if (array is T[] tArray) {
                items.CopyTo(tArray, index);
                return;
            }

            // Catch the obvious case assignment will fail. We can't
            // find all possible problems by doing the check though.
            var targetType = array.GetType().GetElementType();
            // Assignability in either direction passes this check. A per-element store can still
            // fail, and that failure becomes an ArgumentException below.
            var sourceType = typeof(T);
            if (!(targetType.IsAssignableFrom(sourceType) || sourceType.IsAssignableFrom(targetType)))
                throw new ArgumentException("Invalid array type");

            // We can't cast array of value type to object[], so we don't support 
            // widening of primitive types here.
            var objects = array as object[];
            // With T = object and an int[] target the type check passes, but int[] is not
            // object[], so it is rejected here.
            if (objects == null)
                throw new ArgumentException("Invalid array type");

            var count = items.Count;
            try {
                for (var i = 0; i < count; i++)
                    objects[index++] = items[i];
            } catch (ArrayTypeMismatchException) {
                throw new ArgumentException("invalid array type");
            }
        }

        int IList.Add(object value) {

            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");
            Add((T)value);
            // Assumes InsertItem appended the item at the end. An override that places it
            // elsewhere makes this index inaccurate.
            return Count - 1;
        }

        bool IList.Contains(object value) {
            return IsCompatibleObject(value) && Contains((T)value);
        }

        int IList.IndexOf(object value) {
            return IsCompatibleObject(value) ? IndexOf((T)value) : -1;
        }

        void IList.Insert(int index, object value) {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");
            Insert(index, (T)value);
        }

        void IList.Remove(object value) {
            if (items.IsReadOnly)
                throw new NotSupportedException("Collection is Read Only");

            // Values of the wrong type, or null for a non-nullable value type, are ignored
            // silently instead of throwing.
            if (!IsCompatibleObject(value)) return;
            var index = items.IndexOf((T)value);
            if (index < 0) return;
            RemoveItem(index);
        }

        /// <summary>
        /// No member takes a lock; callers synchronize on SyncRoot themselves.
        /// </summary>
        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot {
            get {
                // Reusing the wrapped collection's SyncRoot means locking the wrapper and locking
                // the list take the same lock. CompareExchange makes racing callers agree on one
                // fallback object. The field is not serialized, so it is recreated after
                // deserialization.
                if (syncRoot == null) {
                    if (items is ICollection c) {
                        syncRoot = c.SyncRoot;
                    } else {
                        Interlocked.CompareExchange(ref syncRoot, new object(), null);
                    }
                }
                return syncRoot;
            }
        }

        object IList.this[int index] {
            get { return items[index]; }
            set {
                this[index] = (T)value;
            }
        }

        bool IList.IsReadOnly => items.IsReadOnly;

        /// <summary>
        /// Fixed size is taken from the wrapped IList when it has one; otherwise a read-only list
        /// counts as fixed size.
        /// </summary>
        bool IList.IsFixedSize => items is IList c ? c.IsFixedSize : items.IsReadOnly;

        private static bool IsCompatibleObject(object value) {
            // null is compatible only when T is a reference type or a nullable value type.
            return ((value is T) || ((value == null) && (default(T) == null)));
        }
    }
}
