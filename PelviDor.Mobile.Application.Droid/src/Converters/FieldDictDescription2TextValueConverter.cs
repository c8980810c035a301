/*
 * Shows the value of the first key-value pair in the bound list as text. Keys and every later pair
 * are ignored, so the list order decides what is displayed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Converters;
using System.Linq;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class FieldDictDescription2TextValueConverter : MvxValueConverter<List<KeyValuePair<string, string>>, string>
    {
        protected override string Convert(List<KeyValuePair<string, string>> value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.First().Value;
        }
    }
}
