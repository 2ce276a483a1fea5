/*
 * Tests the log extension calls, Profiler, WeakEventHandler and the Raise extension. The logging
 * tests attach one shared MemoryAppender, once, to the log4net repository of the library's
 * assembly, and read back only the events of the logger a test used. Each test makes a logger with
 * a fresh Guid name and puts that name into its messages, so that the texts stay unique even where
 * once-only suppression spans loggers. The event tests show a weak handler calling its target
 * while the target lives, then doing nothing once the target has been collected, and Raise
 * tolerating a null handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using At.Soldera.Sms2.Shared.Utils.Diagnostics;
using At.Soldera.Sms2.Shared.Utils.Events;
using At.Soldera.Sms2.Shared.Utils.Extensions;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    public class LoggingTests
    {
        private static readonly MemoryAppender Appender = new MemoryAppender();

        static LoggingTests()
        {
            // Runs once per process, so every test appends to the same appender.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Profiler).Assembly), Appender);
        }

        /// <summary>
        /// A logger of its own for each test, since the once-only set is shared by all loggers.
        /// </summary>
        private static ILog NewLogger()
        {
            // A new Guid name each time gives a logger that no other test has used.
            return LogManager.GetLogger(typeof(Profiler).Assembly, Guid.NewGuid().ToString());
        }

        private static List<string> Logged(string loggerName)
        {
            // Each event is reduced to its level name and rendered message, in the order it was
            // logged.
            return Appender.GetEvents().Where(e => e.LoggerName == loggerName)
                .Select(e => e.Level.Name + " " + e.RenderedMessage).ToList();
        }

        [Fact]
        public void ProfilerLogsTheElapsedTimeAtDebugLevel()
        {
            using (Profiler.Create("work " + Guid.NewGuid()))
            {
            }

            // The message is the profiler's name, a colon and the elapsed milliseconds, for
            // example DEBUG work 1a2b : 0ms.
            Assert.Contains(Logged(typeof(Profiler).FullName), m => System.Text.RegularExpressions.Regex.IsMatch(m, "^DEBUG work .* : \\d+ms$"));
        }

        [Fact]
        public void IfCallsReturnTheConditionAndLogOnlyWhenItIsTrue()
        {
            var logger = NewLogger();
            var name = logger.Logger.Name;

            // Each call returns its condition: false logs nothing, true logs at the call's level.
            Assert.False(logger.InfoIf(false, "no"));
            Assert.True(logger.InfoIf(true, "i " + name));
            Assert.True(logger.WarnIf(true, "w " + name));
            Assert.True(logger.ErrorIf(true, "e " + name));
            Assert.True(logger.FatalIf(true, "f " + name));
            Assert.False(logger.FatalIf(false, "no"));

            Assert.Equal(new[] { "INFO i " + name, "WARN w " + name, "ERROR e " + name, "FATAL f " + name }, Logged(name));
        }

        [Fact]
        public void OnceOnlyMessagesAreSuppressedAtEveryLevel()
        {
            var logger = NewLogger();
            var once = "once " + logger.Logger.Name;
            var always = "always " + logger.Logger.Name;

            // Info logs once and records the text; Warn with the same text is suppressed yet
            // returns true; Error without the once flag logs; FatalFormatOnce is suppressed. For
            // the other text, Info logs, Warn with the once flag logs and records it, and Error
            // with the once flag is then suppressed.
            logger.InfoIf(true, once, true);
            Assert.True(logger.WarnIf(true, once, true));
            logger.ErrorIf(true, once);
            logger.FatalFormatOnce("{0}", once);
            logger.InfoIf(true, always);
            logger.WarnIf(true, always, true);
            logger.ErrorIf(true, always, true);

            Assert.Equal(new[] { "INFO " + once, "ERROR " + once, "INFO " + always, "WARN " + always }, Logged(logger.Logger.Name));
        }

        [Fact]
        public void FormatOnceCallsAreKeyedByTheFormattedText()
        {
            var logger = NewLogger();
            var name = logger.Logger.Name;

            // The key is the formatted text, whatever the level: the Info call repeating name 1 is
            // suppressed, and the second Fatal name 4 is suppressed too.
            logger.WarnFormatOnce("{0} {1}", name, 1);
            logger.InfoFormatOnce("{0} {1}", name, 1);
            logger.InfoFormatOnce("{0} {1}", name, 2);
            logger.ErrorFormatOnce("{0} {1}", name, 3);
            logger.FatalFormatOnce("{0} {1}", name, 4);
            logger.FatalFormatOnce("{0} {1}", name, 4);

            Assert.Equal(new[] { "WARN " + name + " 1", "INFO " + name + " 2", "ERROR " + name + " 3", "FATAL " + name + " 4" }, Logged(name));
        }

        /// <summary>
        /// Holds each event it is given until Release is set.
        /// </summary>
        private class GateAppender : AppenderSkeleton
        {
            /// <summary>
            /// Entered tells the test that a thread is inside Append; Release lets that thread go
            /// on.
            /// </summary>
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            protected override void Append(LoggingEvent loggingEvent)
            {
                Entered.Set();
                Release.Wait();
            }
        }

        [Fact]
        public void OnceOnlyMessageLoggedByTwoThreadsAtOnceIsLoggedOnce()
        {
            var logger = NewLogger();
            var name = logger.Logger.Name;
            var gate = new GateAppender();
            ((Logger)logger.Logger).AddAppender(gate);
            // The first thread logs the bare name through InfoFormatOnce and blocks in the gate;
            // the second uses WarnIf with the once flag and the same text.
            var first = new Thread(() => logger.InfoFormatOnce("{0}", name));
            var second = new Thread(() => logger.WarnIf(true, name, true));

            first.Start();
            gate.Entered.Wait();
            // Started only after the first thread is inside the appender, so both calls overlap.
            second.Start();
            // Time for the second call to log as well, unless it waits for the first to be recorded.
            second.Join(300);
            gate.Release.Set();
            first.Join();
            second.Join();

            // Only the first message reaches the store; the second, with the same text, is
            // suppressed.
            Assert.Equal(new[] { "INFO " + name }, Logged(name));
        }
    }

    public class EventsTests
    {
        /// <summary>
        /// Adds to the list passed as sender, so a call is visible to the test.
        /// </summary>
        private class Subscriber
        {
            public void OnEvent(object sender, EventArgs e)
            {
                ((List<string>)sender).Add("called");
            }
        }

        [Fact]
        public void WeakEventHandlerCallsTheTargetWhileItLives()
        {
            var subscriber = new Subscriber();
            var handler = new WeakEventHandler(subscriber.OnEvent);
            var calls = new List<string>();

            // Invoking the wrapped handler while the subscriber lives reaches OnEvent.
            handler.Handler(calls, EventArgs.Empty);

            Assert.Equal(new[] { "called" }, calls);
            // Keeps the subscriber reachable up to this point, so it cannot be collected before
            // the call above.
            GC.KeepAlive(subscriber);
        }

        [Fact]
        public void WeakEventHandlerNeitherKeepsTheTargetAliveNorCallsItOnceCollected()
        {
            WeakEventHandler handler = null;
            WeakReference target = null;
            // Made on a thread of its own, so that no stack slot of this one still holds the target.
            var maker = new Thread(() =>
            {
                var subscriber = new Subscriber();
                handler = new WeakEventHandler(subscriber.OnEvent);
                target = new WeakReference(subscriber);
            });
            maker.Start();
            maker.Join();
            // Collecting, waiting for finalizers and collecting again gives the collector a full
            // chance to reclaim the subscriber.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            var calls = new List<string>();

            // With the target gone, the handler returns without calling anything.
            handler.Handler(calls, EventArgs.Empty);

            Assert.False(target.IsAlive);
            Assert.Empty(calls);
        }

        [Fact]
        public void RaiseCallsASetHandlerAndIgnoresANullOne()
        {
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            object seen = null;
            NotifyCollectionChangedEventHandler handler = null;

            // Raise is an extension method, so calling it on a null handler is allowed and does
            // nothing.
            handler.Raise(this, args);
            handler += (s, e) => seen = e;
            handler.Raise(this, args);

            // The handler receives the very args object that was passed to Raise.
            Assert.Same(args, seen);
        }
    }
}
