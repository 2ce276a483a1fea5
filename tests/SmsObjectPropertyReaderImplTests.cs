/*
 * Checks SmsObjectPropertyReaderImpl, which collects values from an XDocument by dotted element
 * path and converts element text to the requested type. Most cases share one reader instance, and
 * Values parses the XML and materializes the results. Covered are conversion under a non-invariant
 * culture, DateTime being refused unless the reader is built with true, deserializing whole
 * elements versus reading their Int32 children, falling back to a default, and flattening all
 * leaves into path-to-text maps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using At.Soldera.Sms2.Shared.Base;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    /// <summary>
    /// Serializable type with public fields, used as a target that has to be deserialized from a
    /// whole element.
    /// </summary>
    [Serializable]
    public class Point
    {
        public int X;
        public int Y;
    }

    public class SmsObjectPropertyReaderImplTests
    {
        private static readonly SmsObjectPropertyReaderImpl Reader = new SmsObjectPropertyReaderImpl();

        private static List<T> Values<T>(string xml, string path)
        {
            return Reader.GetPropertyValues<T>(XDocument.Parse(xml), path).ToList();
        }

        [Fact]
        public void ReadsTypedValuesByDottedPath()
        {
            ISmsObjectPropertyReader reader = SmsObjectPropertyReaderImpl.GetInstance();
            var doc = XDocument.Parse("<Root><Door><Id>1</Id></Door><Door><Id>2</Id></Door><Id>9</Id></Root>");

            // "Door.Id" matches only Id elements under Door, so the root's own Id is not included.
            Assert.Equal(new[] { 1, 2 }, reader.GetPropertyValues<int>(doc, "Door.Id"));
            Assert.Equal(1, reader.GetPropertyValueOrDefault(doc, "Door.Id", -1));
        }

        [Fact]
        public void ConvertsTextToNumbersEnumsNullablesAndZonedTimes()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so getting 1.5 back from "1.5" shows
            // the conversion does not follow the current culture. The finally block restores the
            // culture for other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { 1.5 }, Values<double>("<R><A>1.5</A></R>", "A"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Enum values are accepted both by name and as numeric text, and 1 maps to Monday.
            Assert.Equal(new List<DayOfWeek> { DayOfWeek.Friday, DayOfWeek.Monday }, Values<DayOfWeek>("<R><A>Friday</A><A>1</A></R>", "A"));
            Assert.Equal(new int?[] { 3 }, Values<int?>("<R><A>3</A></R>", "A"));
            Assert.Throws<FormatException>(() => Values<int>("<R><A>x</A></R>", "A"));

            // The text is split at the pipe into a date-time and a time-zone id, and a value
            // without the zone part is rejected.
            var zoned = Values<DateTimeWithTimeZoneInfo>("<R><A>2026-12-14T10:30:00.0000000|UTC</A></R>", "A").Single();
            Assert.Equal(new DateTime(2026, 12, 14, 10, 30, 0), zoned.DateTime);
            Assert.Equal(TimeZoneInfo.Utc.BaseUtcOffset, zoned.TimeZoneInfo.BaseUtcOffset);
            Assert.Throws<FormatException>(() => Values<DateTimeWithTimeZoneInfo>("<R><A>2026-12-14</A></R>", "A"));
        }

        [Fact]
        public void DateTimeIsRefusedOnEnumerationUnlessAllowed()
        {
            var doc = XDocument.Parse("<R><A>2026-12-14T10:30:00</A></R>");
            // The call itself does not throw: the refusal only comes when the result is
            // enumerated.
            var values = Reader.GetPropertyValues<DateTime>(doc, "A");

            Assert.Throws<ArgumentException>(() => values.ToList());
            Assert.Throws<ArgumentException>(() => Reader.GetPropertyValues<DateTime?>(doc, "A").ToList());
            Assert.Throws<ArgumentException>(() => SmsObjectPropertyReaderImpl.GetInstance().GetPropertyValueOrDefault(doc, "A", DateTime.MinValue));
            // A reader constructed with true converts DateTime values normally.
            Assert.Equal(new DateTime(2026, 12, 14, 10, 30, 0), new SmsObjectPropertyReaderImpl(true).GetPropertyValues<DateTime>(doc, "A").Single());
        }

        [Fact]
        public void ElementContentIsDeserializedWholeOrReadFromBuiltInTypeChildren()
        {
            var point = Values<Point>("<R><Point><X>1</X><Y>2</Y></Point></R>", "Point").Single();
            Assert.Equal(1, point.X);
            Assert.Equal(2, point.Y);

            // int is serializable too: the whole element fails to deserialize as an int, so the
            // Int32 children are read one by one and other children are skipped.
            Assert.Equal(new[] { 4, 5 }, Values<int>("<R><A><Int32>4</Int32><Foo>6</Foo><Int32>5</Int32></A></R>", "A"));
            // The element's direct text gives the value and its Int32 child is not used, while the
            // empty A yields nothing.
            Assert.Equal(new[] { 7 }, Values<int>("<R><A>7<Int32>8</Int32></A><A/></R>", "A"));
        }

        [Fact]
        public void GetPropertyValueOrDefaultFallsBackToTheDefault()
        {
            var doc = XDocument.Parse("<R><A><Foo>1</Foo></A><A><Int32>2</Int32></A></R>");

            // The first A has no Int32 child and yields no value, so the result comes from the
            // second A.
            Assert.Equal(2, Reader.GetPropertyValueOrDefault(doc, "A", -1));
            Assert.Equal(-1, Reader.GetPropertyValueOrDefault(doc, "B", -1));
            Assert.Equal(-1, Reader.GetPropertyValueOrDefault<int>(null, "A", -1));
        }

        [Fact]
        public void GetAllPropertyValuesMapsLeavesToPathsFirstOneWinning()
        {
            var doc = XDocument.Parse(
                "<Root><Name>Door</Name><Size><W>3</W><H>4</H></Size>" +
                "<Ids><Int32>1</Int32><Int32>2</Int32></Ids><Mixed> x <Int32>9</Int32>y</Mixed><Name>Other</Name></Root>");

            // Nested leaves get dot-joined paths and Int32 children are joined with ';'. For mixed
            // content, the text parts are trimmed and joined while the Int32 child is left out.
            // The second Name is dropped because the first value for a path wins.
            var expected = new Dictionary<string, string>
            {
                { "Name", "Door" }, { "Size.W", "3" }, { "Size.H", "4" }, { "Ids", "1;2" }, { "Mixed", "x;y" }
            };
            Assert.Equal(expected, Reader.GetAllPropertyValues(doc));
            Assert.Null(Reader.GetAllPropertyValues(null));
        }

        [Fact]
        public void GetAllPropertyValuesAsKeyValueKeepsEveryLeafAndUntrimmedTexts()
        {
            var doc = XDocument.Parse("<Root><Name>Door</Name><Mixed> x <Int32>9</Int32>y</Mixed><Name>Other</Name></Root>");

            // Unlike the dictionary form, this keeps both Name entries in document order and
            // leaves " x " untrimmed.
            var expected = new[]
            {
                new KeyValuePair<string, string>("Name", "Door"),
                new KeyValuePair<string, string>("Mixed", " x ;y"),
                new KeyValuePair<string, string>("Name", "Other")
            };
            Assert.Equal(expected, Reader.GetAllPropertyValuesAsKeyValue(doc));
            Assert.Null(Reader.GetAllPropertyValuesAsKeyValue(null));
        }
    }
}
