using System;
using System.Globalization;

namespace At.Soldera.Sms2.Shared.Base
{
    /// <summary>
    /// A point in time together with the time zone it is meant in.
    /// </summary>
    public class DateTimeWithTimeZoneInfo
    {
        public DateTimeWithTimeZoneInfo(DateTime dateTime, TimeZoneInfo timeZoneInfo)
        {
            DateTime = dateTime;
            TimeZoneInfo = timeZoneInfo;
        }

        public DateTime DateTime { get; }

        public TimeZoneInfo TimeZoneInfo { get; }

        /// <summary>
        /// Reads "&lt;date-time in round-trip "o" form&gt;|&lt;time zone id&gt;", for example
        /// "2026-12-14T10:30:00.0000000|UTC". Text not of that form, or an unknown zone, throws.
        /// </summary>
        public static DateTimeWithTimeZoneInfo FromTransferString(string value)
        {
            var parts = value.Split('|');
            if (parts.Length != 2)
                throw new FormatException("Expected <date-time>|<time zone id>, got \"" + value + "\"");

            return new DateTimeWithTimeZoneInfo(
                DateTime.ParseExact(parts[0], "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                TimeZoneInfo.FindSystemTimeZoneById(parts[1]));
        }
    }
}
