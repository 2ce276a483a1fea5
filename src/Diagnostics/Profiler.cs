/*
 * Times a block of code: Create starts a stopwatch, and Dispose stops it and logs the text with
 * the elapsed milliseconds at debug level, so it fits a using statement.
 */
using System;
using System.Diagnostics;
using log4net;

namespace At.Soldera.Sms2.Shared.Utils.Diagnostics
{
    public class Profiler : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof (Profiler));

        private readonly Stopwatch stopWatch;
        private readonly string text;

        private Profiler(string text)
        {
            this.text = text;
            this.stopWatch = Stopwatch.StartNew();
        }

        public static Profiler Create(string text)
        {
            return new Profiler(text);
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.stopWatch.Stop();
            // log4net writes this only when debug logging is enabled, but the stopwatch runs
            // either way.
            Logger.DebugFormat("{0} : {1}ms", text, this.stopWatch.ElapsedMilliseconds);
        }

        #endregion
    }
}
