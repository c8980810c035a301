using System;
using System.Globalization;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    /// <summary>
    /// A yes/no setting's value ("1" checked, "0" not, as ConfigurationBoolean keeps it) as a check
    /// box's state, and back.
    /// </summary>
    public class ConfigurationValue2BoolValueConverter : MvxValueConverter<string, bool>
    {
        #region Methods
        protected override bool Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == "1";
        }

        protected override string ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? "1" : "0";
        }
        #endregion
    }
}
