/*
 * Keeps a list that several threads can change, and reports every change through
 * INotifyCollectionChanged and INotifyPropertyChanged. Each mutator takes the upgradeable read
 * lock first. It takes the write lock only while the base list is changed, then drops back to the
 * upgradeable lock while it raises its events. A change and its notifications therefore run as one
 * unit, and other threads can still read in between. Collection-changed events can be held back
 * while QueueDeferredCollectionChanged is on, and are replayed, or collapsed into one Reset, when
 * it is turned off. Handlers whose target is a WPF DispatcherObject are run on that object's
 * dispatcher thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Threading;

namespace At.Soldera.Sms2.Shared.Utils.Collections
{
    [Serializable]
    public class ThreadSafeObservableCollection<T> : CustomCollectionBase<T>, INotifyCollectionChanged, INotifyPropertyChanged, System.Collections.IEnumerable
    {
        /// <summary>
        /// Property name sent in PropertyChanged when an add, remove or clear changes the number of
        /// items.
        /// </summary>
        private const string CountString = "Count";
        /// <summary>
        /// "Item[]" is the property name WPF bindings listen for to refresh anything bound through
        /// the indexer.
        /// </summary>
        private const string IndexerName = "Item[]";
        /// <summary>
        /// Counts CollectionChanged dispatches in progress; CheckReentrancy reads it to refuse
        /// changes made from inside a handler.
        /// </summary>
        private readonly SimpleMonitor monitor = new SimpleMonitor();
        /// <summary>
        /// Recursion is supported so that a handler running on the same thread can read the list
        /// while a change is still holding the upgradeable lock. It is not serialized; a
        /// deserialized collection makes its own.
        /// </summary>
        [NonSerialized]
        private ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Holds held-back collection-changed events in the order they were raised; it is non-null
        /// only while queuing is enabled.
        /// </summary>
        private ConcurrentQueue<NotifyCollectionChangedEventArgs> ccqueue;
        /// <summary>
        /// While true, OnCollectionChanged raises nothing: the event is queued if queuing is on and
        /// dropped otherwise. PropertyChanged events are never deferred.
        /// </summary>
        private bool deferNotification;
        private bool queueDeferredCollectionChanged;

        public ThreadSafeObservableCollection()
        {
        }

        public ThreadSafeObservableCollection(IList<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("collection");
            }
            CopyFrom(list);
        }

        public ThreadSafeObservableCollection(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            CopyFrom(collection);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Chooses what turning queuing off does: false replays each queued event in order, true
        /// discards them and raises a single Reset instead.
        /// </summary>
        public bool ForceResetOnDisableQueuing { get; set; }

        /// <summary>
        /// Turning this on defers and queues collection-changed events; turning it off flushes
        /// them. Setting the current value again does nothing.
        /// </summary>
        public bool QueueDeferredCollectionChanged
        {
            get
            {
                return queueDeferredCollectionChanged;
            }
            set
            {
                // Changes hold the upgradeable lock while they raise their events, so holding it
                // here keeps a change on another thread from raising its event amid the replay.
                rwLock.EnterUpgradeableReadLock();
                try
                {
                    lock (this)
                    {
                        if (queueDeferredCollectionChanged != value)
                        {
                            queueDeferredCollectionChanged = value;
                            // deferNotification must be cleared before the replay below; otherwise
                            // each replayed event would fall back into OnCollectionChanged's
                            // deferral branch and be lost.
                            deferNotification = value;
                            if (value)
                            {
                                // Each queuing period starts with a fresh empty queue.
                                ccqueue = new ConcurrentQueue<NotifyCollectionChangedEventArgs>();
                            }
                            else if (ccqueue != null)
                            {
                                if (!ForceResetOnDisableQueuing)
                                {
                                    while (ccqueue != null && ccqueue.TryDequeue(out NotifyCollectionChangedEventArgs e))
                                    {
                                        OnCollectionChanged(e);
                                    }
                                }
                                else
                                {
                                    // This Reset is raised whenever a queue existed, even if
                                    // nothing was queued.
                                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                                }
                                // Clearing the queue makes OnCollectionChanged stop enqueuing even
                                // if DeferNotification is later set again.
                                ccqueue = null;
                            }
                        }
                    }
                }
                finally
                {
                    rwLock.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Lets a subclass suspend collection-changed events without touching the queue. With
        /// queuing off, events raised while this is true are dropped, not stored.
        /// </summary>
        protected bool DeferNotification
        {
            get
            {
                return deferNotification;
            }
            set
            {
                deferNotification = value;
            }
        }

        /// <summary>
        /// Public entry point for MoveItem, which does the locking and notification.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// The write lock is released before the events so that handlers, even on other threads,
        /// can read the list. The upgradeable lock stays held, so any other change, which must take
        /// it first, waits until these events are done.
        /// </summary>
        protected override void ClearItems()
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                rwLock.EnterWriteLock();
                try
                {
                    // Checked under the write lock, so a change attempted from inside a handler is
                    // refused before the list is touched.
                    CheckReentrancy();
                    base.ClearItems();
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                OnPropertyChanged(CountString);
                OnPropertyChanged(IndexerName);
                // A clear is reported as one Reset, not as a removal per item.
                OnCollectionReset();
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        protected override void RemoveItem(int index)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                rwLock.EnterWriteLock();
                // The item is read before removal because the Remove event must carry it.
                T removedItem = this[index];
                try
                {
                    CheckReentrancy();
                    base.RemoveItem(index);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                OnPropertyChanged(CountString);
                OnPropertyChanged(IndexerName);
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, index);
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                rwLock.EnterWriteLock();
                try
                {
                    CheckReentrancy();
                    base.InsertItem(index, item);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                OnPropertyChanged(CountString);
                OnPropertyChanged(IndexerName);
                // The Add event carries the inserted item and the index it was inserted at.
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        protected override void SetItem(int index, T item)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                rwLock.EnterWriteLock();
                T originalItem;
                try
                {
                    CheckReentrancy();
                    // The old value is captured for the Replace event before it is overwritten.
                    originalItem = this[index];
                    base.SetItem(index, item);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                // A replacement keeps the count the same, so only Item[] is announced.
                OnPropertyChanged(IndexerName);
                OnCollectionChanged(NotifyCollectionChangedAction.Replace, originalItem, item, index);
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        protected virtual void MoveItem(int oldIndex, int newIndex)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                // Read under the upgradeable lock, which already keeps out other writers, so the
                // item at oldIndex cannot change before the write lock is taken.
                T movedItem = this[oldIndex];
                rwLock.EnterWriteLock();
                try
                {
                    CheckReentrancy();
                    // newIndex counts positions after the removal: for [A,B,C], Move(0,2) removes
                    // A to give [B,C], then inserts it at 2, giving [B,C,A].
                    base.RemoveItem(oldIndex);
                    base.InsertItem(newIndex, movedItem);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                // The count is unchanged by a move, so only Item[] is announced.
                OnPropertyChanged(IndexerName);
                OnCollectionChanged(NotifyCollectionChangedAction.Move, movedItem, newIndex, oldIndex);
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Null or empty input returns at once, without locking or events.
        /// </summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            if (items != null && items.Any())
            {
                rwLock.EnterUpgradeableReadLock();
                try
                {
                    rwLock.EnterWriteLock();
                    try
                    {
                        CheckReentrancy();
                        foreach (T item in items)
                        {
                            // Each item is appended at the current Count, which keeps the input
                            // order. base.InsertItem is called directly, so no per-item events are
                            // raised.
                            base.InsertItem(Count, item);
                        }
                    }
                    finally
                    {
                        rwLock.ExitWriteLock();
                    }
                    // The whole batch is announced as one Reset; no Count or Item[] property
                    // change is raised for it.
                    OnCollectionReset();
                }
                finally
                {
                    rwLock.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Removes the item at the first index IndexOf reports and returns true. If the item is
        /// absent, it returns false and raises no event.
        /// </summary>
        public virtual bool RemoveItem(T item)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                // The lookup runs under the upgradeable lock; every other change also needs that
                // lock, so the index is still valid when the write lock is taken.
                int index = IndexOf(item);
                if (index < 0)
                {
                    return false;
                }
                rwLock.EnterWriteLock();
                T removedItem = this[index];
                try
                {
                    CheckReentrancy();
                    base.RemoveItem(index);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                OnPropertyChanged(CountString);
                OnPropertyChanged(IndexerName);
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, index);
                return true;
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        public void AddItem(T item)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                int index = -1;
                rwLock.EnterWriteLock();
                try
                {
                    CheckReentrancy();
                    // The index is read inside the write lock, so the Add event reports the
                    // position the item actually received.
                    index = Count;
                    base.InsertItem(index, item);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                OnPropertyChanged(CountString);
                OnPropertyChanged(IndexerName);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        public void AddItem(T item, int index)
        {
            CheckThreadingAccess();
            rwLock.EnterUpgradeableReadLock();
            try
            {
                rwLock.EnterWriteLock();
                try
                {
                    CheckReentrancy();
                    base.InsertItem(index, item);
                }
                finally
                {
                    rwLock.ExitWriteLock();
                }
                OnPropertyChanged(CountString);
                OnPropertyChanged(IndexerName);
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
            }
            finally
            {
                rwLock.ExitUpgradeableReadLock();
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, e);
            }
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Deferred events go into the queue only while queuing is on and a queue exists;
            // otherwise they are discarded.
            if (deferNotification)
            {
                if (QueueDeferredCollectionChanged && ccqueue != null)
                {
                    ccqueue.Enqueue(e);
                }
                return;
            }
            NotifyCollectionChangedEventHandler collectionChanged = CollectionChanged;
            if (collectionChanged != null)
            {
                // Marks a dispatch as in progress for CheckReentrancy; the using block lowers the
                // count again even if a handler throws.
                using (BlockReentrancy())
                {
                    // Handlers are called one by one, so each can be sent to its own dispatcher.
                    Delegate[] invocationList = collectionChanged.GetInvocationList();
                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)invocationList[i];
                        DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                        if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                        {
                            // Dispatcher.Invoke is synchronous, so this change's locks stay held
                            // until the UI-thread handler has returned.
                            dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                }
            }
        }

        protected IDisposable BlockReentrancy()
        {
            monitor.Enter();
            return monitor;
        }

        protected void CheckReentrancy()
        {
            // Refuses a change only when a dispatch is in progress and more than one handler is
            // attached. With a single handler, that handler may still change the collection.
            if (monitor.Busy && CollectionChanged != null && CollectionChanged.GetInvocationList().Length > 1)
            {
                throw new InvalidOperationException("Reentrancy not allowed");
            }
        }

        /// <summary>
        /// Writes straight into the base Items list rather than through InsertItem, so building the
        /// collection takes no lock and raises no events. If Items is null, nothing is copied.
        /// </summary>
        private void CopyFrom(IEnumerable<T> collection)
        {
            IList<T> items = Items;
            if (collection != null && items != null)
            {
                foreach (T item in collection)
                {
                    items.Add(item);
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index, int oldIndex)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            // NotifyCollectionChangedEventArgs takes the new item before the old one, so the
            // arguments are passed on in that order here.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
        }

        private void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override IEnumerator<T> GetEnumerator()
        {
            // The base enumerator is created lazily through the delegate and is given the same
            // lock that the mutators use.
            return new SafeEnumerator<T>(() => base.GetEnumerator(), rwLock);
        }

        private void CheckThreadingAccess()
        {
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The lock field is not serialized, so it is null after deserialization until it is
            // recreated here.
            rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        /// <summary>
        /// Nesting counter returned by BlockReentrancy: Enter raises it and Dispose lowers it, so
        /// Busy stays true until every open dispatch has ended.
        /// </summary>
        [Serializable]
        private class SimpleMonitor : IDisposable
        {
            private int busyCount;

            public bool Busy
            {
                get
                {
                    return busyCount > 0;
                }
            }

            public void Enter()
            {
                busyCount++;
            }

            public void Dispose()
            {
                busyCount--;
            }
        }
    }
}
