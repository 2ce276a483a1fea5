/*
 * Holds a list that several threads can change, and reports each change to bound listeners. Each
 * mutator takes a ReaderWriterLock reader lock and upgrades to a writer lock only for the
 * base-list change. It then downgrades and raises Count, Item[] and CollectionChanged
 * notifications before it releases the reader lock. OnCollectionChanged sends each handler to the
 * dispatcher thread of its DispatcherObject target when that thread differs from the caller's, and
 * it can also hold events back or queue them for a later replay. A nested data contract surrogate
 * lets the collection be serialized as a plain List.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;


namespace At.Soldera.Sms2.Shared.Utils.Collections
{
    /// <summary>
    /// The overridden ClearItems, RemoveItem, InsertItem and SetItem share one lock-then-notify
    /// pattern, as do RemoveItem(T), MoveItem and AddRange; GetEnumerator passes the same lock to
    /// its enumerator.
    /// </summary>
    [Serializable]
    public class ThreadSafeDispatcherAwareObservableCollection<T> : CustomCollectionBase<T>, INotifyCollectionChanged, INotifyPropertyChanged, System.Collections.IEnumerable
	{
		#region Constructors

		public ThreadSafeDispatcherAwareObservableCollection()
		{ }

		public ThreadSafeDispatcherAwareObservableCollection(System.Collections.Generic.IEnumerable<T> collection)
		{
			if (collection == null) {
                throw new ArgumentNullException("collection");
            }

			// Items are copied without taking the lock or raising any event, because no listener
			// can be attached yet; a null source throws instead of giving an empty list.
			this.CopyFrom(collection);
		}

        #endregion
        #region Events

        /// <summary>
        /// The event fields are not serialized, so a deserialized collection starts with no
        /// subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

		[field: NonSerialized]
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#endregion
		#region Properties

		const string CountString = "Count";

		const string IndexerName = "Item[]";

		/// <summary>
		/// This is read only when QueueDeferredCollectionChanged goes from true to false; when it
		/// is set, the queued events are dropped and one Reset is sent in their place.
		/// </summary>
		public bool ForceResetOnDisableQueuing { get; set; }

		[NonSerialized]
		private ConcurrentQueue<NotifyCollectionChangedEventArgs> ccqueue;

		[NonSerialized]
		private bool queueDeferredCollectionChanged;
		/// <summary>
		/// Turning this on also sets DeferNotification and starts a fresh queue. Turning it off
		/// clears DeferNotification first, so the replayed events reach listeners instead of going
		/// back into the queue; the queue is then emptied and discarded. Setting the current value
		/// again does nothing.
		/// </summary>
		public bool QueueDeferredCollectionChanged
		{
			get { return this.queueDeferredCollectionChanged; }
			set
			{
				if (this.queueDeferredCollectionChanged != value)
				{
					this.queueDeferredCollectionChanged = value;
					this.deferNotification = value;

					if (value)
					{
						this.ccqueue = new ConcurrentQueue<NotifyCollectionChangedEventArgs>();
					}
					else
					{
						if (this.ccqueue != null)
						{
							if(!ForceResetOnDisableQueuing)
							{
								NotifyCollectionChangedEventArgs arg;
								while (this.ccqueue.TryDequeue(out arg))
								{
									this.OnCollectionChanged(arg);
								}
							}
							else
							{
								// For example, three queued Add events become a single Reset,
								// which tells listeners to re-read the whole list.
								this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
							}
							
							this.ccqueue = null;
						}
					}
				}
			}
		}

		[NonSerialized]
		private bool deferNotification;

		/// <summary>
		/// If this is set on its own, without queueing, CollectionChanged events raised in the
		/// meantime are discarded, not delayed; PropertyChanged is not affected.
		/// </summary>
		protected bool DeferNotification
		{
			get { return this.deferNotification; }
			set
			{
				this.deferNotification = value;
			}
		}

		#endregion
		#region All non-INPC properties / methods  

		/// <summary>
		/// Unlike the protected RemoveItem(int), this finds the item by IndexOf and returns false
		/// when it is absent, checking both before and after the lock upgrade.
		/// </summary>
		public bool RemoveItem(T item)
		{
			CheckReentrancy();

			// If the reader lock is not granted within 10000 ms the call throws before anything
			// changes; the upgrade has the same timeout.
			this.rwLock.AcquireReaderLock(10000);

			try
			{
				var index = this.IndexOf(item);

				if (index < 0)
					return false;


				// An upgrade may briefly give up the lock, so another writer can change the list
				// before it returns; the index is looked up again under the writer lock.
				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				T removedItem;

				try
				{
					index = this.IndexOf(item);

					if (index < 0)
						return false;

					removedItem = this[index];
					base.RemoveItem(index);
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				// Notifications go out after the downgrade, so no writer lock is held while
				// listeners run, though other writers wait until the reader lock is released
				// below. The Remove event carries the index the item had when it was removed.
				OnPropertyChanged(CountString);
				OnPropertyChanged(IndexerName);
				OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, index);

				return true;
			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// This is the public entry to MoveItem; only the base list operations it uses check the
		/// indexes.
		/// </summary>
		public void Move(int oldIndex, int newIndex)
		{
			MoveItem(oldIndex, newIndex);
		}

		#endregion

		#region Overrides regarding NPC + placing things on the right thread

		protected override void ClearItems()
		{
			CheckReentrancy();

			this.rwLock.AcquireReaderLock(10000);

			try
			{
				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				try
				{
					base.ClearItems();
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				this.OnPropertyChanged(CountString);
				this.OnPropertyChanged(IndexerName);
				// A clear is reported as one Reset instead of a Remove event for each item, so
				// listeners must re-read the list.
				this.OnCollectionReset();
			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		protected override void RemoveItem(int index)
		{
			CheckReentrancy();

			this.rwLock.AcquireReaderLock(10000);

			try
			{
				T removedItem;

				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				try
				{
					// Read under the writer lock, as the upgrade may let another writer in first.
					removedItem = this[index];
					base.RemoveItem(index);
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				OnPropertyChanged(CountString);
				OnPropertyChanged(IndexerName);
				OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, index);
			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		protected override void InsertItem(int index, T item)
		{
			CheckReentrancy();

			this.rwLock.AcquireReaderLock(10000);

			try
			{
				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				try
				{
					base.InsertItem(index, item);
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				this.OnPropertyChanged(CountString);
				this.OnPropertyChanged(IndexerName);
				this.OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		protected override void SetItem(int index, T item)
		{
			CheckReentrancy();

			this.rwLock.AcquireReaderLock(10000);

			try
			{

				T originalItem;

				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				try
				{
					originalItem = this[index];
					base.SetItem(index, item);
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				// A replacement leaves the count unchanged, so only Item[] is announced.
				this.OnPropertyChanged(IndexerName);
				// The helper passes the new item before the old one, which is the order the
				// Replace constructor of NotifyCollectionChangedEventArgs expects.
				this.OnCollectionChanged(NotifyCollectionChangedAction.Replace, originalItem, item, index);

			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		protected virtual void MoveItem(int oldIndex, int newIndex)
		{

			CheckReentrancy();

			this.rwLock.AcquireReaderLock(10000);

			try
			{
				T removedItem;

				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				try
				{
					// newIndex refers to the list after the removal: moving index 0 to 2 in [a, b,
					// c] gives [b, c] and then [b, c, a], reported as Move of a from 0 to 2.
					removedItem = this[oldIndex];

					base.RemoveItem(oldIndex);
					base.InsertItem(newIndex, removedItem);
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				this.OnPropertyChanged(IndexerName);
				this.OnCollectionChanged(NotifyCollectionChangedAction.Move, removedItem, newIndex, oldIndex);
			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		public virtual void AddRange(IEnumerable<T> items)
		{
			// Null or empty input returns before any lock is taken or any notification is sent.
			if (items == null || !items.Any()) { return; }

			CheckReentrancy();

			this.rwLock.AcquireReaderLock(10000);

			try
			{
				var newCookie = this.rwLock.UpgradeToWriterLock(10000);

				try
				{
					foreach (var item in items)
					{
						// The base insert skips the overridden InsertItem, so no per-item events
						// are raised; for example, three items added to a list of two land at
						// indexes 2, 3 and 4.
						base.InsertItem(this.Count, item);
					}
				}
				finally
				{
					this.rwLock.DowngradeFromWriterLock(ref newCookie);
				}

				// One Reset stands for all the additions; no Count or Item[] property change is
				// raised here.
				OnCollectionReset();
			}
			finally
			{
				this.rwLock.ReleaseReaderLock();
			}
		}

		#endregion

		#region To do with collection change notifications + reentrancy blocking 

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, e);
		}

		/// <summary>
		/// Raise CollectionChanged event to any listeners. Properties/methods modifying this ThreadSafeDispatcherAwareObservableCollection will raise
		/// this event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// While deferring, the event is queued only when queueing is on and a queue exists,
			// and otherwise it is discarded; in both cases nothing reaches listeners now.
			if (deferNotification)
			{
				if (this.QueueDeferredCollectionChanged && this.ccqueue != null)
				{
					this.ccqueue.Enqueue(e);
				}

				return;
			}

			if (this.CollectionChanged != null)
			{
				using (BlockReentrancy())
				{
					// Walking the invocation list lets each handler run on the thread that owns
					// its target, instead of calling the whole multicast delegate on the current
					// thread.
					var invocationList = this.CollectionChanged.GetInvocationList();

					foreach (NotifyCollectionChangedEventHandler x in invocationList)
					{
						// Synchronize calls from background threads back to the dispatcher thread of the listener.
						var dispatcherObject = x.Target as DispatcherObject;
						if ( dispatcherObject != null &&
						     !dispatcherObject.CheckAccess() )
						{
							// Invoke is synchronous, so when this is reached from a mutator, the
							// raising thread keeps its reader lock while it waits for the handler
							// to return.
							dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, x, this, e);
						}
						else
						{
							x(this, e);
						}
					}
				}
			}
		}

		/// <summary>
		/// The returned monitor's Dispose undoes this Enter, so a using block keeps Busy true
		/// exactly while handlers run.
		/// </summary>
		protected IDisposable BlockReentrancy()
		{
			this.monitor.Enter();
			return this.monitor;
		}

		protected void CheckReentrancy()
		{
			if (this.monitor.Busy)
			{
				// A change made from inside a CollectionChanged handler is refused only when more
				// than one handler is attached; with a single handler the reentrant change is
				// allowed.
				if ((this.CollectionChanged != null) && (this.CollectionChanged.GetInvocationList().Length > 1))
					throw new InvalidOperationException("Reentrancy not allowed");
			}
		}
		#endregion
		#region "Conveniences" 

		void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
		}

		void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index,
								 int oldIndex)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
		}

		void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
		}

		void OnCollectionReset()
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		#endregion
		#region Protected Members

		/// <summary>
		/// This counts nested BlockReentrancy scopes for CheckReentrancy.
		/// </summary>
		private readonly SimpleMonitor monitor = new SimpleMonitor();

		// Not serialized; a deserialized collection makes its own.
		[NonSerialized]
		System.Threading.ReaderWriterLock rwLock = new System.Threading.ReaderWriterLock();

		/// <summary>
		/// Field initializers do not run on a deserialized instance, so without this rwLock would
		/// be null and every locked method would fail. The queue and the deferral flags stay at
		/// their defaults, so queueing starts off.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			this.rwLock = new System.Threading.ReaderWriterLock();
		}

		private void CopyFrom(IEnumerable<T> collection)
		{
            // Adding straight to Items bypasses the overridden InsertItem and every notification;
            // nothing is added when Items is null.
            IList<T> items = this.Items;

            if (collection != null && items != null)
            {
                using (IEnumerator<T> enumerator = collection.GetEnumerator())
                {
                    while (enumerator.MoveNext()) {
                        items.Add(enumerator.Current);
                    }
                }
            }
		}

		[Serializable]
		private class SimpleMonitor : IDisposable
		{
			public bool Busy
			{
				get { return this.busyCount > 0; }
			}

			public void Enter()
			{
				this.busyCount++;
			}

			public void Dispose()
			{
				this.busyCount--;
			}

			private int busyCount;
		}

		#endregion

		#region Thread-safe enumerator 

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override IEnumerator<T> GetEnumerator()
		{
			// The base enumerator is passed as a factory, together with rwLock, instead of being
			// created here.
			return new SafeEnumerator<T>((() => base.GetEnumerator()), rwLock);
		}
		#endregion

		#region Serialization


		/// <summary>
		/// This lets DataContractSerializer treat the collection as List&lt;TItem&gt;: when
		/// writing, it is swapped for a list copy, and any List&lt;TItem&gt; read back is wrapped
		/// in a new collection.
		/// </summary>
		internal class CollectionSurrogate<TItem> : IDataContractSurrogate
		{
			public Type GetDataContractType(Type type)
			{
                if (typeof(ThreadSafeDispatcherAwareObservableCollection<TItem>).IsAssignableFrom(type))
				{
					return typeof(List<TItem>);
				}

				return type;
			}

			public object GetObjectToSerialize(object obj, Type targetType)
			{
                var collection = obj as ThreadSafeDispatcherAwareObservableCollection<TItem>;

				if (collection != null)
				{
					// ToList enumerates through the overridden GetEnumerator, so the snapshot is
					// taken through SafeEnumerator.
					var list = collection.ToList();

					return list;
				}

				return obj;
			}

			public object GetDeserializedObject(object obj, Type targetType)
			{
				var list = obj as List<TItem>;

				if (list != null)
				{
                    // Every List<TItem> is wrapped, not only those written from this collection,
                    // and the copying constructor raises no events.
                    return new ThreadSafeDispatcherAwareObservableCollection<TItem>(list);
				}

				return obj;
			}

			public object GetCustomDataToExport(Type clrType, Type dataContractType)
			{
				return null;
			}

			public object GetCustomDataToExport(System.Reflection.MemberInfo memberInfo, Type dataContractType)
			{
				return null;
			}

			public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
			{
				// The match uses prefixes only, so any imported type in System.Collections.Generic
				// whose name starts with List maps back to this collection; other types return
				// null.
				if (
					typeNamespace.StartsWith("System.Collections.Generic") &&
					typeName.StartsWith("List"))
				{
                    // remember GetDataContractType above returned a List<>
					// so put back the original type
                    return typeof(ThreadSafeDispatcherAwareObservableCollection<TItem>);
				}

				return null;
			}

			public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
			{ }

			public System.CodeDom.CodeTypeDeclaration ProcessImportedType(
				System.CodeDom.CodeTypeDeclaration typeDeclaration,
				System.CodeDom.CodeCompileUnit compileUnit)
			{
				return typeDeclaration;
			}
		}



		/// <summary>
		/// Each read creates a new surrogate that uses T as its item type.
		/// </summary>
		public static IDataContractSurrogate Surrogate
		{
			get { return new CollectionSurrogate<T>(); }
		}

		#endregion

	}
}
