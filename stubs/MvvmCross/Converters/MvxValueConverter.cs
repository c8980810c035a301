// Replacement for MvvmCross written for this project: value converters of bindings.
using System;
using System.Globalization;
using MvvmCross.Binding;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MvxBindingConstant.UnsetValue;
        }
    }

    /// <summary>
    /// Typed converter from T (to any object); an input that isn't a T gives UnsetValue.
    /// </summary>
    public abstract class MvxValueConverter<TFrom> : IMvxValueConverter
    {
        /// <summary>
        /// Here only an input of the wrong type gives UnsetValue, and an exception from the typed
        /// Convert, NotImplementedException included, reaches the caller. MvvmCross catches any
        /// such exception and returns UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!MvxConverterCast.TryCast(value, out TFrom typed))
            {
                return MvxBindingConstant.UnsetValue;
            }

            return Convert(typed, targetType, parameter, culture);
        }

        protected virtual object Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Typed converter from TFrom to TTo; an input of the wrong type gives UnsetValue.
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// As above: only a type mismatch is turned into UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!MvxConverterCast.TryCast(value, out TFrom typed))
            {
                return MvxBindingConstant.UnsetValue;
            }

            return Convert(typed, targetType, parameter, culture);
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!MvxConverterCast.TryCast(value, out TTo typed))
            {
                return MvxBindingConstant.UnsetValue;
            }

            return ConvertBack(typed, targetType, parameter, culture);
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal static class MvxConverterCast
    {
        /// <summary>
        /// Null fits a reference or nullable type; otherwise the value must be of the type.
        /// </summary>
        public static bool TryCast<T>(object value, out T typed)
        {
            if (value is T cast)
            {
                typed = cast;
                return true;
            }

            typed = default(T);
            return value == null && (!typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null);
        }
    }
}
