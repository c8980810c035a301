/*
 * Hides a view when the bound value is a boolean true; false, null and any non-boolean value leave
 * it visible.
 */
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Core.Visibility
{
    public class Bool2InvertedVisibilityValueConverter : BaseVisibilityValueConverter
    {
        #region Overrides of BaseVisibilityValueConverter
        public override VisibilityTypeEnum ConvertToVisibility(object value, object parameter,
            CultureInfo culture)
        {
            // A boxed bool unboxes to bool?, while other types give null.
            var isBool = value as bool?;
            if (isBool.HasValue && isBool.Value)
                return VisibilityTypeEnum.Collapsed;

            return VisibilityTypeEnum.Visible;
        }

        #endregion
    }
}
