/*
 * Formats byte sequences as text for logging. Each byte becomes either two uppercase hex digits,
 * optionally prefixed with 0x, or its decimal value, and the results are joined with a separator.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ElvoVel.Helpers
{
    public static class ByteConversions
    {
        /// <summary>
        /// With hex and showFormat on, {0x0A, 0xFF} gives "0x0A 0xFF"; with hex off it gives "10
        /// 255".
        /// </summary>
        public static string ToAggregate(this IEnumerable<byte> src, bool returnAsHex, bool showFormat = false, string separator = " ")
        {
            return returnAsHex ? aggregateHex(src, separator, showFormat) : aggregate(src, separator);
        }

        private static string aggregateHex(IEnumerable<byte> src, string separator, bool showFormat)
        {
            return aggregate(src.Select(x => x.ToHex(showFormat)), separator);
        }

        private static string aggregate<T>(IEnumerable<T> src, string separator)
        {
            // Every item is followed by the separator and the separator's characters are trimmed
            // from the end, so no tail is left: {1,2} gives "1 2", with "," "1,2".
            return src.Aggregate(string.Empty, (agValues, x) => $"{agValues}{x}{separator}").TrimEnd(separator.ToCharArray());
        }
    
        /// <summary>
        /// Formats one byte, for example 10 as "0A", or "0x0A" with showFormat.
        /// </summary>
        public static string ToHex(this byte src, bool showFormat = false)
        {
            var retVal = new StringBuilder();

            if (showFormat)
            {
                retVal.Append("0x");
            }

            // X2 pads to two digits, so 5 becomes "05"; the invariant culture gives the same text
            // on every machine.
            retVal.Append(src.ToString("X2", CultureInfo.InvariantCulture));

            return retVal.ToString();
        }
    }
}
