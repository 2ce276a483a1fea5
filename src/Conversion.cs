/*
 * Static helpers that turn hex strings, object arrays and MAC address strings into numbers, joined
 * text and byte arrays.
 */
using System;
using System.Linq;

namespace At.Soldera.Sms2.Shared.Utils
{
    public class Conversion
    {
        public static int Hex2Int(string hexStr)
        {
            // Null or empty input gives 0. "FF" gives 255, and "FFFFFFFF" gives -1 because the hex
            // parse fills all 32 bits.
            if (!string.IsNullOrEmpty(hexStr))
            {
                return Int32.Parse(hexStr, System.Globalization.NumberStyles.HexNumber);
            }

            return 0;
        }

        public static string Int2Hex(int code)
        {
            // Always eight uppercase digits, so 255 becomes "000000FF".
            return code.ToString("X8");
        }

        public static string ToString(object[] args, char sep)
        {
            if (args != null && args.Count() > 0)
            {
                string result = args.Aggregate(
                    string.Empty,
                    (current, arg) => current + (arg == null ? "null" : arg.ToString()) + sep);
                // Each element is followed by the separator, so the last separator is cut off: {1,
                // null, "a"} with ',' gives "1,null,a".
                return result.Remove(result.Length - 1);
            }
            return string.Empty;
        }

        public static byte[] MacToByteArray(string mac, char specialDelimiter = '.')
        {
            string[] hex = mac.Split(':');

            // Two parts or fewer means the delimiter was not found, so the next one is tried. For
            // example, "00-1A-2B" fails on ':' and gives three bytes on '-'.
            if (hex.Length <= 2)
            {
                hex = mac.Split('-');
            }

            if (hex.Length <= 2)
            {
                hex = mac.Split(specialDelimiter);
            }

            if (hex.Length <= 2)
            {
                return new byte[] { };
            }

            var arr = new byte[hex.Length];

            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = Convert.ToByte(hex[i], 16);
            }

            return arr;
        }
    }
}
