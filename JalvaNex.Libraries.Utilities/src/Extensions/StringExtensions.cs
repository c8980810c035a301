using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string source)
        {
            return string.IsNullOrEmpty(source);
        }

        public static bool IsNullOrWhiteSpace(this string source)
        {
            return string.IsNullOrWhiteSpace(source);
        }

        /// <summary>
        /// string.Format that never throws: a null template gives an empty string and a template
        /// that does not fit the arguments is returned unformatted.
        /// </summary>
        public static string SafeFormatTemplate(this string template, params object[] args)
        {
            if (template == null)
            {
                return string.Empty;
            }

            try
            {
                return string.Format(template, args ?? new object[0]);
            }
            catch (FormatException)
            {
                return template;
            }
        }

        /// <summary>
        /// Trims the text; a null text gives an empty string.
        /// </summary>
        public static string SafeTrim(this string source)
        {
            return source == null ? string.Empty : source.Trim();
        }

        /// <summary>
        /// False when either text is null.
        /// </summary>
        public static bool SafeContains(this string source, string value, bool caseSensitive = true)
        {
            if (source == null || value == null)
            {
                return false;
            }

            return source.IndexOf(value, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// True only for text that is a JSON object or array; never throws.
        /// </summary>
        public static bool SafeIsJson(this string source)
        {
            if (source.IsNullOrWhiteSpace())
            {
                return false;
            }

            var text = source.Trim();
            if (!((text.StartsWith("{") && text.EndsWith("}")) || (text.StartsWith("[") && text.EndsWith("]"))))
            {
                return false;
            }

            try
            {
                JToken.Parse(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns each hex digit into its four bits, e.g. "1F" gives "00011111"; null or empty gives
        /// an empty string.
        /// </summary>
        public static string GetBinaryFromHex(this string hexString)
        {
            if (hexString.IsNullOrEmpty())
            {
                return string.Empty;
            }

            var binary = new StringBuilder(hexString.Length * 4);
            foreach (char digit in hexString.Trim())
            {
                binary.Append(Convert.ToString(int.Parse(digit.ToString(), NumberStyles.HexNumber), 2).PadLeft(4, '0'));
            }

            return binary.ToString();
        }

        /// <summary>
        /// Parses a member name or number into the enum; throws like Enum.Parse when the text is
        /// not a member.
        /// </summary>
        public static T Parse2Enum<T>(this string value, bool ignoreCase = true) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }

        /// <summary>
        /// Adds a line break after a text that is not empty, so that empty parts of a template take
        /// no line; null gives an empty string.
        /// </summary>
        public static string AddCrIfNotEmpty(this string text)
        {
            return text.IsNullOrEmpty() ? string.Empty : text + Environment.NewLine;
        }
    }
}
