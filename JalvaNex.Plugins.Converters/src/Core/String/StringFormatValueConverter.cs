using System;
using System.Globalization;
using MvvmCross.Converters;

namespace JalvaNex.Plugins.Converters.Core.String
{
    /// <summary>
    /// Not used by the converter, which switches on parameter strings instead.
    /// </summary>
    public enum StringFormatType : int
    {
        Money = 0,
        Date,
    }

    /// <summary>
    /// Converter class that will format the text receives using the format string.
    /// Format the display output and also parse back the content converted to the
    /// format type.
    /// The converter parameter must be the string used for formating: 
    /// and ideally from a predefined list:
    ///   Please add formats as discovered but below format is used
    ///     "Money" - to format money amounts  in decimal.
    ///     "Date" - to format date to d-MMM-yy.
    ///     "LongDate" - To convert data to Day Date Month Year format.
    ///     
    /// </summary>

    public class StringFormatValueConverter : MvxValueConverter
    {
        #region Overrides of MvxValueConverter

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The parameter picks the format by name; a missing or empty name passes the value
            // through unchanged.
            var f = parameter as string;
            if (string.IsNullOrEmpty(f))
                return value; // no content to setup.

            string retValue = null;

            switch (f)
            {
                case "Money":
                    // Only a decimal is formatted; a double or float falls through and comes back
                    // as the original value.
                    var floatValue = value as decimal?;
                    if (floatValue.HasValue)
                        retValue = floatValue.Value.ToString("0.00");
                    break;
                case "Date":
                    var dateValue = value as DateTime?;
                    if (dateValue.HasValue)
                        retValue = dateValue.Value.ToString("d-MMM-yy");
                    break;
                case "LongDate":
                    var dateLongValue = value as DateTime?;
                    if (dateLongValue.HasValue)
                        retValue = dateLongValue.Value.ToString("dddd, dd MMMM yyyy");
                    break;
            }
            // default parameter unknown or an error occur.
            return retValue ?? value;
        }


        public override object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {

            var f = parameter as string;
            if (!string.IsNullOrEmpty(f))
            {
                // A non-string value gives null here, so it is treated as empty text below.
                var strValue = value as string;
                switch (f)
                {
                    case "Money":

                        if (!string.IsNullOrEmpty(strValue))
                        {
                            decimal returnVal;
                            // Parsing uses the current culture, so text must match the separator
                            // that formatting produced.
                            if (decimal.TryParse(strValue, out returnVal))
                                return returnVal;
                        }
                        // Empty or unparseable money text becomes zero, so the bound source is
                        // always given a decimal.
                        return Decimal.Zero;
                    case "Date":
                    // Both date formats parse back the same way; a long date parses only if the
                    // culture recognises its day and month names.
                    case "LongDate":
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            var dateTo = DateTime.MinValue;
                            if (DateTime.TryParse(strValue, out dateTo))
                                return dateTo;
                        }
                        // Empty or unparseable date text becomes DateTime.MinValue, so callers
                        // must treat that value as no date.
                        return DateTime.MinValue;
                }
            }

            // Unknown or missing parameters pass the value back unchanged.
            return value;
        }
        #endregion
    }
}
