using System;
using System.Globalization;
using System.IO;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Converts command-line text to values and back.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Only digits are accepted, and the value must be above zero.
        /// </summary>
        public static int ToPositiveInteger(string text)
        {
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int value) || value <= 0)
            {
                throw new ArgumentException("\"" + text + "\" is not a positive integer");
            }
            return value;
        }
        /// <summary>
        /// Accepts true or false in any case.
        /// </summary>
        public static bool ToBool(string text)
        {
            if (bool.TryParse(text, out bool result)) return result;
            throw new ArgumentException("\"" + text + "\" is not a valid boolean value");
        }
        /// <summary>
        /// The text is written as UTF-8 without a byte order mark; the stream is left at position 0.
        /// </summary>
        public static MemoryStream ToMemoryStream(string text)
        {
            return new MemoryStream(new System.Text.UTF8Encoding(false).GetBytes(text ?? ""));
        }
        /// <summary>
        /// ISO 8601 date and time, independent of culture, e.g. "2024-01-31 13:05:00".
        /// </summary>
        public static string ToInternationalDateFormat(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
