/*
 * Checks Conversion's helpers: hex text to int and back, joining items with a separator, and
 * splitting MAC text into bytes.
 */
using System;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void ConvertsBetweenHexNumbersListsAndMacAddresses()
        {
            Assert.Equal(255, Conversion.Hex2Int("FF"));
            // Int2Hex always writes eight upper-case digits, padding with zeros.
            Assert.Equal("000000FF", Conversion.Int2Hex(255));
            // A null item is written as the word null.
            Assert.Equal("1,null,a", Conversion.ToString(new object[] { 1, null, "a" }, ','));
            Assert.Equal(new byte[] { 0x00, 0x1A, 0xFF }, Conversion.MacToByteArray("00:1A:FF"));
        }

        [Fact]
        public void Hex2IntTakesEmptyAsZeroAndRefusesBadDigits()
        {
            Assert.Equal(0, Conversion.Hex2Int(""));
            Assert.Equal(0, Conversion.Hex2Int(null));
            // Eight F digits read as -1, so the value wraps into the signed range instead of
            // overflowing, and Int2Hex(-1) gives the same text back.
            Assert.Equal(-1, Conversion.Hex2Int("FFFFFFFF"));
            Assert.Equal("FFFFFFFF", Conversion.Int2Hex(-1));
            Assert.Throws<FormatException>(() => Conversion.Hex2Int("0xFG"));
        }

        [Fact]
        public void ToStringOfNullOrEmptyInputIsEmpty()
        {
            Assert.Equal(string.Empty, Conversion.ToString(null, ','));
            Assert.Equal(string.Empty, Conversion.ToString(new object[0], ','));
        }

        [Fact]
        public void MacToByteArrayTriesEachDelimiterAndNeedsThreeParts()
        {
            // A dash or dot separator is recognised without being passed; any other separator must
            // be given, as the underscore is.
            Assert.Equal(new byte[] { 1, 2, 3 }, Conversion.MacToByteArray("01-02-03"));
            Assert.Equal(new byte[] { 1, 2, 3 }, Conversion.MacToByteArray("01.02.03"));
            Assert.Equal(new byte[] { 1, 2, 3 }, Conversion.MacToByteArray("01_02_03", '_'));
            // Fewer than three parts gives an empty array rather than an exception.
            Assert.Empty(Conversion.MacToByteArray("01:02"));
            // Hex 100 is 256, which does not fit in a byte.
            Assert.Throws<OverflowException>(() => Conversion.MacToByteArray("01:02:100"));
            Assert.Throws<FormatException>(() => Conversion.MacToByteArray("01:02:XY"));
        }
    }
}
