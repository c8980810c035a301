/*
 * Declares paired conversions between strings and dates, date-times, ints, decimals, booleans and
 * GUIDs, plus one-way parsing into shorts, chars and string dictionaries and one-way formatting of
 * enums. Date and number parsers accept an optional format or CultureInfo, and the int, short and
 * decimal parsers also take a fallback value that defaults to zero. The interface fixes no format
 * or culture itself, so those come from each implementation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalvaNex.Libraries.Utilities.ValueConverter
{
    public interface IValueConverter
    {
        DateTime ConvertToDate(string value, string dateFormat = null, CultureInfo cultureInfo = null);
        string ConvertDateToString(DateTime value, string format = null);

        DateTime ConvertToDateTime(string value, string dateTimeFormat = null, CultureInfo cultureInfo = null);
        string ConvertDateTimeToString(DateTime value, string format = null);

        int ConvertToInt(string value, int defaultValueIfNull = 0, CultureInfo culture = null);
        string ConvertIntToString(int value);

        short ConvertToShort(string value, short defaultValueIfNull = 0, CultureInfo culture = null);

        decimal ConvertToDecimal(string value, decimal defaultValueIfNull = 0, CultureInfo culture = null);
        string ConvertDecimalToString(decimal value, string format = null, CultureInfo culture = null);

        string ConvertBoolToString(bool value);
        bool ConvertToBool(string value);

        Guid ConvertToGuid(string value);
        string ConvertGuidToString(Guid value);

        char ConvertToChar(string value);
        
        Dictionary<string, string> ConvertToDictionary(string value);

        string ConvertEnumToString<E>(E enumValue);
    }
}
