/*
 * Shows a view only when the bound value is an IList with at least one item; an empty list, null
 * or a non-IList value collapses it.
 */
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using System.Collections;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Core.Visibility
{
    public class ListCount2VisibilityValueConverter : BaseVisibilityValueConverter
    {
        #region Overrides of BaseVisibilityValueConverter
        public override VisibilityTypeEnum ConvertToVisibility(object value, object parameter,
            CultureInfo culture)
        {
            // Collections that do not implement IList, such as a plain IEnumerable, count as empty
            // here.
            var list = value as IList;
            if (list != null && list.Count > 0)
                return VisibilityTypeEnum.Visible;

            return VisibilityTypeEnum.Collapsed;
        }

        #endregion
    }
}
