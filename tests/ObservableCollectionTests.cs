/*
 * Runs one set of xUnit cases against both thread-safe observable collections through a generic
 * abstract base, with each concrete subclass supplying Move, AddRange and the queuing switch
 * because the two collections share no interface for them. Record flattens every PropertyChanged
 * and CollectionChanged into a string, so whole event sequences can be compared in order with a
 * single assertion. The shared cases cover event order, enumerating from inside a handler,
 * deferred queuing, changes made from a handler, and a writer thread held back by an open
 * enumerator. Each subclass then adds cases for its own removal, concurrency or serialization
 * members.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using At.Soldera.Sms2.Shared.Utils.Collections;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    /// <summary>
    /// The same cases for both observable collections, which share no interface for their own
    /// members; each subclass hands those members on.
    /// </summary>
    public abstract class ObservableCollectionTests<TCollection>
        where TCollection : CustomCollectionBase<string>, INotifyCollectionChanged, INotifyPropertyChanged, new()
    {
        protected abstract void Move(TCollection collection, int oldIndex, int newIndex);

        protected abstract void AddRange(TCollection collection, IEnumerable<string> items);

        /// <summary>
        /// Both subclasses set the reset flag before the queuing flag, so the flag is already in
        /// place when switching queuing off replays the held events.
        /// </summary>
        protected abstract void Queue(TCollection collection, bool queue, bool forceReset);

        /// <summary>
        /// Records each event as "Action new@index old@index" and each property change by name.
        /// </summary>
        protected static List<string> Record(TCollection collection)
        {
            var events = new List<string>();
            collection.PropertyChanged += (s, e) => events.Add(e.PropertyName);
            // Missing item lists print as "-" and unused indexes keep the event's -1, so adding
            // "a" at index 0 records "Add a@0 -@-1".
            collection.CollectionChanged += (s, e) => events.Add(string.Format("{0} {1}@{2} {3}@{4}",
                e.Action, Items(e.NewItems), e.NewStartingIndex, Items(e.OldItems), e.OldStartingIndex));
            return events;
        }

        private static string Items(System.Collections.IList items)
        {
            return items == null ? "-" : string.Join(",", items.Cast<string>());
        }

        [Fact]
        public void HandlersSeeEveryChange()
        {
            var collection = new TCollection();
            var events = Record(collection);

            collection.Add("a");
            collection.Insert(0, "b");
            collection[1] = "c";
            collection.Remove("b");
            collection.Add("d");
            Move(collection, 0, 1);
            collection.Clear();
            AddRange(collection, new[] { "e", "f" });

            // Each change to the count raises Count and Item[] before its collection event, while
            // Replace and Move raise only Item[]. For the move trace: after the removal the list
            // is [c], adding d gives [c,d], and Move(0,1) gives [d,c], reported as c moving from 0
            // to 1. AddRange raises a single Reset with no property changes at all.
            Assert.Equal(new[]
            {
                "Count", "Item[]", "Add a@0 -@-1",
                "Count", "Item[]", "Add b@0 -@-1",
                "Item[]", "Replace c@1 a@1",
                "Count", "Item[]", "Remove -@-1 b@0",
                "Count", "Item[]", "Add d@1 -@-1",
                "Item[]", "Move c@1 c@0",
                "Count", "Item[]", "Reset -@-1 -@-1",
                "Reset -@-1 -@-1"
            }, events);
            Assert.Equal(new[] { "e", "f" }, collection);
        }

        [Fact]
        public void HandlerOnTheSameThreadCanEnumerate()
        {
            var collection = new TCollection();
            var seen = new List<string>();
            // The handler enumerates the whole collection while the raising Add is still running,
            // and each snapshot already includes the item just added.
            collection.CollectionChanged += (s, e) => seen.Add(string.Join(",", collection));

            collection.Add("a");
            collection.Add("b");

            Assert.Equal(new[] { "a", "a,b" }, seen);
        }

        [Fact]
        public void QueuedEventsAreReplayedInOrderOrAsOneReset()
        {
            var collection = new TCollection();
            var events = new List<NotifyCollectionChangedAction>();
            collection.CollectionChanged += (s, e) => events.Add(e.Action);

            // Without a forced reset, the held events are replayed one by one and in order once
            // queuing is switched off, even though "a" is gone by then.
            Queue(collection, true, false);
            collection.Add("a");
            collection.Remove("a");
            Assert.Empty(events);
            Queue(collection, false, false);
            Assert.Equal(new List<NotifyCollectionChangedAction> { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, events);

            events.Clear();
            // With the forced reset, the two held Adds collapse into one Reset when queuing ends.
            Queue(collection, true, true);
            collection.Add("b");
            collection.Add("c");
            Queue(collection, false, true);
            Assert.Equal(new List<NotifyCollectionChangedAction> { NotifyCollectionChangedAction.Reset }, events);
        }

        [Fact]
        public void ChangeFromAHandlerIsRefusedOnlyWithTwoHandlers()
        {
            var collection = new TCollection();
            collection.CollectionChanged += (s, e) =>
            {
                // The Count check limits the nested Add to one level: inside the nested event the
                // count is 2, so the handler does nothing.
                if (collection.Count == 1)
                    collection.Add("from handler");
            };

            // With only one subscriber, the change made from inside the handler is accepted.
            collection.Add("a");
            Assert.Equal(new[] { "a", "from handler" }, collection);

            collection.Clear();
            // Clear raises its Reset at count 0, so the first handler stays idle there. Once this
            // second handler is attached, Add("b") brings the count to 1, the first handler's
            // nested Add is refused, and the exception comes out of Add("b").
            collection.CollectionChanged += (s, e) => { };
            Assert.Throws<InvalidOperationException>(() => collection.Add("b"));
        }

        [Fact]
        public void WriteFromAnotherThreadWaitsForAnOpenEnumerator()
        {
            var collection = new TCollection { "a" };
            // The enumerator is left open on purpose, so the write on the other thread has to wait
            // until it is disposed.
            var enumerator = collection.GetEnumerator();
            var writer = new Thread(() => collection[0] = "b");

            ThreadState state;
            writer.Start();
            // Polls until the writer is either blocked or finished. Checking both flags keeps the
            // loop from spinning forever if the write does not block.
            while (((state = writer.ThreadState) & (ThreadState.WaitSleepJoin | ThreadState.Stopped)) == 0)
            {
                Thread.Sleep(1);
            }

            // The writer must be waiting rather than finished, and the old value must still be in
            // place until the enumerator is disposed.
            Assert.Equal(ThreadState.WaitSleepJoin, state);
            Assert.Equal("a", collection[0]);
            enumerator.Dispose();
            writer.Join();
            Assert.Equal("b", collection[0]);
        }
    }

    /// <summary>
    /// Binds the shared cases to ThreadSafeObservableCollection and adds a case for its AddItem and
    /// RemoveItem members, including the index each event reports.
    /// </summary>
    public class ThreadSafeObservableCollectionTests : ObservableCollectionTests<ThreadSafeObservableCollection<string>>
    {
        protected override void Move(ThreadSafeObservableCollection<string> collection, int oldIndex, int newIndex)
        {
            collection.Move(oldIndex, newIndex);
        }

        protected override void AddRange(ThreadSafeObservableCollection<string> collection, IEnumerable<string> items)
        {
            collection.AddRange(items);
        }

        protected override void Queue(ThreadSafeObservableCollection<string> collection, bool queue, bool forceReset)
        {
            collection.ForceResetOnDisableQueuing = forceReset;
            collection.QueueDeferredCollectionChanged = queue;
        }

        [Fact]
        public void AddItemAndRemoveItemRaiseTheirEvents()
        {
            var collection = new ThreadSafeObservableCollection<string>();
            var events = Record(collection);

            collection.AddItem("a");
            // Inserting "b" at index 0 pushes "a" to index 1, which is why its removal reports
            // "a@1".
            collection.AddItem("b", 0);
            Assert.True(collection.RemoveItem("a"));
            // Removing an absent item returns false and adds nothing to the recorded events.
            Assert.False(collection.RemoveItem("x"));

            Assert.Equal(new[]
            {
                "Count", "Item[]", "Add a@0 -@-1",
                "Count", "Item[]", "Add b@0 -@-1",
                "Count", "Item[]", "Remove -@-1 a@1"
            }, events);
        }
    }

    /// <summary>
    /// Binds the shared cases to ThreadSafeDispatcherAwareObservableCollection and adds cases for
    /// RemoveItem, concurrent removal, and serialization through its Surrogate.
    /// </summary>
    public class ThreadSafeDispatcherAwareObservableCollectionTests : ObservableCollectionTests<ThreadSafeDispatcherAwareObservableCollection<string>>
    {
        protected override void Move(ThreadSafeDispatcherAwareObservableCollection<string> collection, int oldIndex, int newIndex)
        {
            collection.Move(oldIndex, newIndex);
        }

        protected override void AddRange(ThreadSafeDispatcherAwareObservableCollection<string> collection, IEnumerable<string> items)
        {
            collection.AddRange(items);
        }

        protected override void Queue(ThreadSafeDispatcherAwareObservableCollection<string> collection, bool queue, bool forceReset)
        {
            collection.ForceResetOnDisableQueuing = forceReset;
            collection.QueueDeferredCollectionChanged = queue;
        }

        [Fact]
        public void RemoveItemRaisesItsEvent()
        {
            // The initializer adds its items before Record subscribes, so only the removal's
            // events are seen.
            var collection = new ThreadSafeDispatcherAwareObservableCollection<string> { "a", "b" };
            var events = Record(collection);

            Assert.True(collection.RemoveItem("b"));
            Assert.False(collection.RemoveItem("x"));

            Assert.Equal(new[] { "Count", "Item[]", "Remove -@-1 b@1" }, events);
        }

        /// <summary>
        /// Two threads remove at once, by item and by index; each removal has to take the item it
        /// was asked for and report the item it took.
        /// </summary>
        [Fact]
        public void ConcurrentRemovalsTakeAndReportTheRightItems()
        {
            var items = Enumerable.Range(0, 2000).Select(i => i.ToString()).ToList();
            // Each run gets a fresh collection and two threads tagged with parity 0 and 1.
            // Exceptions are collected into failures, because an exception thrown on a worker
            // thread would not fail the test by itself.
            Action<Action<ThreadSafeDispatcherAwareObservableCollection<string>, int>> removeOnTwoThreads = remove =>
            {
                var collection = new ThreadSafeDispatcherAwareObservableCollection<string>(items);
                var removed = new List<string>();
                var failures = new List<string>();
                // The lock is needed because events are raised on both removing threads. Each
                // removal reports one item, taken from OldItems[0].
                collection.CollectionChanged += (s, e) => { lock (removed) removed.Add((string)e.OldItems[0]); };

                var threads = new[] { 0, 1 }.Select(parity => new Thread(() =>
                {
                    try { remove(collection, parity); }
                    catch (Exception e) { lock (failures) failures.Add(e.Message); }
                })).ToList();
                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());

                Assert.Empty(failures);
                Assert.Empty(collection);
                // Comparing the sorted lists requires that every one of the 2000 items was
                // reported exactly once.
                Assert.Equal(items.OrderBy(i => i), removed.OrderBy(i => i));
            };

            removeOnTwoThreads((collection, parity) =>
            {
                // Removal by item: each thread removes the numbers of its own parity, and a false
                // return counts as a failure.
                foreach (var item in items.Where(i => int.Parse(i) % 2 == parity))
                {
                    if (!collection.RemoveItem(item)) { throw new Exception("not removed: " + item); }
                }
            });
            removeOnTwoThreads((collection, parity) =>
            {
                // Removal by index: each thread removes index 0 a thousand times, so the two
                // threads together empty all 2000 items. Each event must still report the item
                // that was actually taken.
                for (var i = 0; i < items.Count / 2; i++) { collection.RemoveAt(0); }
            });
        }

        [Fact]
        public void SurrogateWritesAPlainListAndReadsTheCollectionBack()
        {
            var type = typeof(ThreadSafeDispatcherAwareObservableCollection<string>);
            // There are no known types, the item limit is int.MaxValue, extension data and object
            // references are not kept, and the collection's Surrogate is used.
            var serializer = new DataContractSerializer(type, new Type[0], int.MaxValue, false, false,
                ThreadSafeDispatcherAwareObservableCollection<string>.Surrogate);
            var stream = new MemoryStream();

            serializer.WriteObject(stream, new ThreadSafeDispatcherAwareObservableCollection<string> { "a", "b" });
            stream.Position = 0;
            // The written root carries the data-contract name of a plain string list, not the
            // collection type's own name.
            Assert.Equal("ArrayOfstring", XDocument.Load(stream).Root.Name.LocalName);
            stream.Position = 0;
            // Reading goes back through the same surrogate, which is what turns the plain list
            // into the collection type again.
            var read = serializer.ReadObject(stream);

            Assert.IsType<ThreadSafeDispatcherAwareObservableCollection<string>>(read);
            Assert.Equal(new[] { "a", "b" }, (ThreadSafeDispatcherAwareObservableCollection<string>)read);
        }
    }
}
