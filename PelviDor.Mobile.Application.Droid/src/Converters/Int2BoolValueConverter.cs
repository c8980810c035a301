/*
 * Turns an integer into a flag: only values above zero give true, so zero and every negative value
 * give false.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class Int2BoolValueConverter : MvxValueConverter<int, bool>
    {
        #region Methods
        protected override bool Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value > 0);
        }        
        #endregion
    }
}
