/*
 * Shows a view for any non-empty string; null, the empty string and non-string values collapse it,
 * while whitespace-only strings count as non-empty and stay visible.
 */
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Core.Visibility
{
    public class String2VisibilityValueConverter : BaseVisibilityValueConverter
    {
        #region Overrides of BaseVisibilityValueConverter
        public override VisibilityTypeEnum ConvertToVisibility(object value, object parameter,
            CultureInfo culture)
        {
            var str = value as string;
            if (string.IsNullOrEmpty(str))
                return VisibilityTypeEnum.Collapsed;

            return VisibilityTypeEnum.Visible;
        }

        #endregion
    }
}
