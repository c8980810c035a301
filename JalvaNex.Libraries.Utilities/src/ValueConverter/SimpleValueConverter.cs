/*
 * Converts between strings and primitive values with fixed defaults: dates use yyyy/MM/dd,
 * optionally with HH:mm:ss, under the invariant culture; numbers use en-GB; booleans are "1" or
 * "0"; dictionaries are key="value" pairs joined by semicolons. The parsing methods turn null or
 * empty input into a default value, while malformed non-empty input still throws from the
 * underlying parser. The formatters share those defaults, so boolean and date output reads back
 * through the matching parser.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JalvaNex.Libraries.Utilities.ValueConverter
{
    public class SimpleValueConverter : IValueConverter
    {
        /// <summary>
        /// Built once per instance from the constant pattern, whose anchors require the whole
        /// string to match.
        /// </summary>
        private readonly Regex _dictionaryRegex = new Regex(DefaultDictionaryConversionRegex);

        protected static CultureInfo DefaultDateTimeConversionCultureInfo = CultureInfo.InvariantCulture;
        /// <summary>
        /// en-GB uses '.' as the decimal separator and ',' for thousands, so decimal parsing and
        /// formatting do not depend on the machine culture.
        /// </summary>
        protected static CultureInfo DefaultNumberConversionCultureInfo = new CultureInfo("en-GB");

        #region constants
        /// <summary>
        /// Backslashes make '/', ' ' and ':' literal, so output never picks up a culture's own date
        /// or time separators.
        /// </summary>
        protected const string DefaultDateTimeConversionFormat = @"yyyy\/MM\/dd\ HH\:mm\:ss";
        protected const string DefaultDateConversionFormat = @"yyyy\/MM\/dd";
        /// <summary>
        /// Each key is letters or digits and each value is quoted text without quotes, and a
        /// semicolon after a pair is optional.
        /// </summary>
        protected const string DefaultDictionaryConversionRegex = @"^((?<key>[0-9a-zA-Z]+)[=][""](?<value>[^""]*)[""][;]?)*$";
        /// <summary>
        /// Keeps at most four decimal places, rounding beyond that, and drops trailing zeros; for
        /// example, 2.123456 prints as 2.1235.
        /// </summary>
        protected const string DefaultDecimalConversionFormat = @"0.####";

        #endregion

        public char ConvertToChar(string value)
        {
            // Only the first character is kept, so "abc" gives 'a', and empty input gives the null
            // character.
            return value.IsNullOrEmpty() ? '\0' : value[0];
        }

        public Dictionary<string, string> ConvertToDictionary(string value)
        {
            var result = new Dictionary<string, string>();

            if (!value.IsNullOrEmpty())
            {
                // The repeated group records every pair in Captures, so key and value captures
                // line up by index: a="x";B="y" yields a→x and b→y. A string that does not fully
                // match has no captures and gives an empty dictionary, and because keys are
                // lower-cased, a key repeated in any letter case makes Add throw.
                Match m = _dictionaryRegex.Match(value);
                var max = m.Groups["key"].Captures.Count;
                for (var i = 0; i < max; i++)
                    result.Add(m.Groups["key"].Captures[i].Value.ToLower(), m.Groups["value"].Captures[i].Value);
            }

            return result;
        }

        public DateTime ConvertToDateTime(string value, string dateTimeFormat = null, CultureInfo cultureInfo = null)
        {
            // ParseExact demands the exact layout, so text in another layout, or with only a date
            // part, throws FormatException.
            return value.IsNullOrEmpty() ? DateTime.MinValue : DateTime.ParseExact(value, dateTimeFormat ?? DefaultDateTimeConversionFormat, cultureInfo ?? DefaultDateTimeConversionCultureInfo);
        }

        public DateTime ConvertToDate(string value, string dateFormat = null, CultureInfo cultureInfo = null)
        {
            return value.IsNullOrEmpty() ? DateTime.MinValue : DateTime.ParseExact(value, dateFormat ?? DefaultDateConversionFormat, cultureInfo ?? DefaultDateTimeConversionCultureInfo);
        }

        public Guid ConvertToGuid(string value)
        {
            if (string.IsNullOrEmpty(value))
                return Guid.Empty;

            try
            {
                return new Guid(value);
            }
            catch (Exception e)
            {
                // The caught exception is kept as the inner exception, and its type name and the
                // offending value go into the message.
                throw new Exception(string.Format("{0} while trying to convert the value '{1}' to Guid", e.GetType(), value), e);
            }
        }

        public short ConvertToShort(string value, short defaultValueIfNull = 0, CultureInfo culture = null)
        {
            if (value.IsNullOrEmpty()) return defaultValueIfNull;

            // Values outside -32768..32767 throw OverflowException, and non-numeric text throws
            // FormatException.
            return Convert.ToInt16(value.IsNullOrEmpty() ? "0" : value, culture ?? DefaultNumberConversionCultureInfo);
        }

        public int ConvertToInt(string value, int defaultValueIfNull = 0, CultureInfo culture = null)
        {
            if (value.IsNullOrEmpty()) return defaultValueIfNull;

            return Convert.ToInt32(value.IsNullOrEmpty() ? "0" : value, culture ?? DefaultNumberConversionCultureInfo);
        }

        public bool ConvertToBool(string value)
        {
            // Only the exact string "1" is true; "true", "0", null and anything else give false.
            return (value == "1");
        }

        public decimal ConvertToDecimal(string value, decimal defaultValueIfNull = 0, CultureInfo culture = null)
        {
            if (value.IsNullOrEmpty()) return defaultValueIfNull;

            return Convert.ToDecimal(value, culture ?? DefaultNumberConversionCultureInfo);
        }

        public string ConvertGuidToString(Guid value)
        {
            return value.ToString();
        }

        public string ConvertDecimalToString(decimal value, string format = null, CultureInfo culture = null)
        {
            var adequateValue = value.RemoveTraillingZeros();

            // A caller-supplied format or culture replaces the four-decimal en-GB default.
            return adequateValue.ToString(format ?? DefaultDecimalConversionFormat, culture ?? DefaultNumberConversionCultureInfo);
        }

        public string ConvertBoolToString(bool value)
        {
            return (value) ? "1" : "0";
        }

        public string ConvertIntToString(int value)
        {
            return value.ToString();
        }

        public string ConvertDateToString(DateTime value, string format = null)
        {
            // The culture is fixed to invariant here, unlike the number methods, which accept one.
            return value.ToString(format ?? DefaultDateConversionFormat, DefaultDateTimeConversionCultureInfo);
        }

        public string ConvertDateTimeToString(DateTime value, string format = null)
        {
            return value.ToString(format ?? DefaultDateTimeConversionFormat, DefaultDateTimeConversionCultureInfo);
        }

        public string ConvertEnumToString<E>(E enumValue)
        {
            return enumValue.ToString();
        }
    }
}
