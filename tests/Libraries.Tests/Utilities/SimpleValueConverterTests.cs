/*
 * Checks how SimpleValueConverter turns decimals into text and parses ints, chars and key-value
 * strings, using one shared converter instance.
 */
using System.Globalization;
using JalvaNex.Libraries.Utilities.ValueConverter;
using Xunit;

namespace Libraries.Tests.Utilities
{
    public class SimpleValueConverterTests
    {
        private readonly SimpleValueConverter _converter = new SimpleValueConverter();

        /// <summary>
        /// With the "G" format trailing zeros are dropped (2.5000 gives 2.5, 3.00 gives 3). With a
        /// null format the value is rounded to four decimals, so 1.23456 gives 1.2346.
        /// </summary>
        [Theory]
        [InlineData("2.5000", "G", "2.5")]
        [InlineData("3.00", "G", "3")]
        [InlineData("1.23456", null, "1.2346")]
        public void DecimalsAreWrittenWithoutTrailingZeros(string value, string format, string expected)
        {
            Assert.Equal(expected, _converter.ConvertDecimalToString(decimal.Parse(value, CultureInfo.InvariantCulture), format));
        }

        [Fact]
        public void EmptyTextGivesTheDefaultsAndDictionaryKeysAreLowered()
        {
            Assert.Equal(7, _converter.ConvertToInt("", 7));
            Assert.Equal('\0', _converter.ConvertToChar(null));

            // Pairs are key="value" separated by ';'. Keys come back lower-cased and quotes are
            // stripped, while spaces inside a value are kept. Text that matches no pair yields an
            // empty dictionary, not an exception.
            var dictionary = _converter.ConvertToDictionary("A=\"1\";bB=\"x y\"");
            Assert.Equal("1", dictionary["a"]);
            Assert.Equal("x y", dictionary["bb"]);
            Assert.Empty(_converter.ConvertToDictionary("broken"));
        }
    }
}
