/*
 * Adds log4net ILog extensions that log a message only when a condition holds, or only the first
 * time a text appears. Each If method returns its condition, so a call can serve as the test of an
 * if statement. Every once-path checks and records the text in the shared set under a single lock.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace At.Soldera.Sms2.Shared.Utils.Extensions
{
  public static class ILogExtensions
  {
    /// <summary>
    /// One set shared by every logger and every level, keyed by message text only. After a text is
    /// logged once at any level, the same text is suppressed at all levels for once-calls. Each
    /// call checks, logs and records under a lock on the set, so concurrent callers log a text once.
    /// </summary>
    static readonly HashSet<string> messages = new HashSet<string>();

    /// <summary>
    /// Logs at Info when conditionResult is true. With logOnlyOnce false, the set is neither read
    /// nor written, so the text logs on every call even if it was recorded earlier. WarnIf, ErrorIf
    /// and FatalIf follow the same steps.
    /// </summary>
    public static bool InfoIf(this ILog logger, bool conditionResult, string message, bool logOnlyOnce = false)
    {
      if (conditionResult)
      {
        lock (messages)
        {
          if (logOnlyOnce && messages.Contains(message))
          {
            // A suppressed repeat still returns true, so the caller's branch runs although nothing
            // was logged.
            return true;
          }

          logger.Info(message);
          if (logOnlyOnce)
          {
            messages.Add(message);
          }
        }
      }

      // A false condition skips the lock and the logging entirely.
      return conditionResult;
    }

    public static bool WarnIf(this ILog logger, bool conditionResult, string message, bool logOnlyOnce = false)
    {
      if (conditionResult)
      {
        lock (messages)
        {
          if (logOnlyOnce && messages.Contains(message))
          {
            return true;
          }

          logger.Warn(message);
          if (logOnlyOnce)
          {
            messages.Add(message);
          }
        }
      }

      return conditionResult;
    }

    public static bool ErrorIf(this ILog logger, bool conditionResult, string message, bool logOnlyOnce = false)
    {
      if (conditionResult)
      {
        lock (messages)
        {
          if (logOnlyOnce && messages.Contains(message))
          {
            return true;
          }

          logger.Error(message);
          if (logOnlyOnce)
          {
            messages.Add(message);
          }
        }
      }

      return conditionResult;
    }

    public static bool FatalIf(this ILog logger, bool conditionResult, string message, bool logOnlyOnce = false)
    {
      if (conditionResult)
      {
        lock (messages)
        {
          if (logOnlyOnce && messages.Contains(message))
          {
            return true;
          }

          logger.Fatal(message);
          if (logOnlyOnce)
          {
            messages.Add(message);
          }
        }
      }

      return conditionResult;
    }

    

    /// <summary>
    /// Formats before deduplicating, so the key is the final text. WarnFormatOnce("Port {0} busy",
    /// 9000) logs once, and a repeat with 9000 is dropped, while 9001 gives a new text and logs.
    /// </summary>
    public static void WarnFormatOnce(this ILog logger, string format, params object[] args)
    {
      // string.Format runs outside the lock. A format whose placeholders exceed the args throws
      // FormatException before anything is logged or recorded.
      string message = string.Format(format, args);
      lock (messages)
      {
        if (messages.Contains(message))
        {
          return;
        }

        logger.Warn(message);
        messages.Add(message);
      }
    }

    public static void InfoFormatOnce(this ILog logger, string format, params object[] args)
    {
      string message = string.Format(format, args);
      lock (messages)
      {
        if (messages.Contains(message))
        {
          return;
        }

        // The text is recorded only after logging succeeds, under the same lock that guards the
        // check.
        logger.Info(message);
        messages.Add(message);
      }
    }

    public static void ErrorFormatOnce(this ILog logger, string format, params object[] args)
    {
      string message = string.Format(format, args);
      lock (messages)
      {
        if (messages.Contains(message))
        {
          return;
        }

        logger.Error(message);
        messages.Add(message);
      }
    }

    public static void FatalFormatOnce(this ILog logger, string format, params object[] args)
    {
      string message = string.Format(format, args);
      lock (messages)
      {
        if (messages.Contains(message))
        {
          return;
        }

        // Every level shares one set, so a text already logged once at Warn is never repeated here
        // at Fatal.
        logger.Fatal(message);
        messages.Add(message);
      }
    }
  }
}
