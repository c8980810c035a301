/*
 * Shows a view when the bound value is an empty IList, null or not an IList at all; a list with
 * one or more items collapses it.
 */
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using System.Collections;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Core.Visibility
{
    public class ListCount2VisibilityInverterValueConverter : BaseVisibilityValueConverter
    {
        #region Overrides of BaseVisibilityValueConverter
        public override VisibilityTypeEnum ConvertToVisibility(object value, object parameter,
            CultureInfo culture)
        {
            var list = value as IList;
            // Collections that do not implement IList, such as a plain IEnumerable, count as empty
            // here.
            if (list != null && list.Count > 0)
                return VisibilityTypeEnum.Collapsed;

            return VisibilityTypeEnum.Visible;
        }

        #endregion
    }
}
