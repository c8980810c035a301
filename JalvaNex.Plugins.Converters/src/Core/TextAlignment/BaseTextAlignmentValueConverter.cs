/*
 * Turns a bound value into a native text alignment in two steps: a subclass maps the value to
 * TextAlignmentEnum, then an INativeTextAlignment resolved from the IoC container turns that into
 * the platform's alignment object.
 */
using MvvmCross;
using MvvmCross.Converters;
using JalvaNex.Plugins.Converters.Core.TextAlignment.Interfaces;
using System;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Core.TextAlignment
{
    public abstract class BaseTextAlignmentValueConverter : MvxValueConverter
    {
        private INativeTextAlignment _nativeTextAlignment;

        /// <summary>
        /// Resolved on the first Convert and cached per converter instance, so INativeTextAlignment
        /// must be registered before any binding runs.
        /// </summary>
        private INativeTextAlignment NativeTextAlignment =>
            _nativeTextAlignment ?? (_nativeTextAlignment = Mvx.IoCProvider.Resolve<INativeTextAlignment>());

        #region Overrides of MvxValueConverter

        public sealed override object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var convert = ConvertToTextAlignment(value, parameter, culture);
            return NativeTextAlignment.ToNative(convert);
        }

        #endregion

        public abstract Enums.TextAlignmentEnum ConvertToTextAlignment(object value, object parameter,
            CultureInfo culture);
    }
}
