/*
 * Turns a bound value into a native visibility in two steps: a subclass maps the value to
 * VisibilityTypeEnum, then an INativeVisibility resolved from the IoC container turns that into
 * the platform's visibility object.
 */
using MvvmCross;
using MvvmCross.Converters;
using JalvaNex.Plugins.Converters.Core.Visibility.Interfaces;
using System;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Core.Visibility
{
    public abstract class BaseVisibilityValueConverter : MvxValueConverter
    {
        private INativeVisibility _nativeVisiblity;

        /// <summary>
        /// Resolved on the first Convert and cached per converter instance, so INativeVisibility
        /// must be registered before any binding runs.
        /// </summary>
        private INativeVisibility NativeVisibility =>
            _nativeVisiblity ?? (_nativeVisiblity = Mvx.IoCProvider.Resolve<INativeVisibility>());

        #region Overrides of MvxValueConverter

        public sealed override object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var convert = ConvertToVisibility(value, parameter, culture);
            return NativeVisibility.ToNative(convert);
        }

        #endregion

        public abstract Core.Visibility.Enums.VisibilityTypeEnum ConvertToVisibility (
            object value, object parameter, CultureInfo culture);
    }
}
