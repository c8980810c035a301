/*
 * Three converters turn a bound collection's size into view state. The first is a has-items flag.
 * The second is a visibility that shows a view only when the collection has items. The third is an
 * inverted visibility for content that should show only when it is empty. All three count through
 * SafeCount and treat a null collection as empty.
 */
using System;
using System.Collections;
using System.Globalization;
using Android.Widget;
using JalvaNex.Libraries.Core.Extensions;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ListCountToBoolValueConverter : MvxValueConverter<IEnumerable, bool>
    {
        protected override bool Convert(IEnumerable value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for a non-null collection with at least one item.
            return (value != null) ? value.SafeCount() > 0 : false;
        }
    }

    public class ListCountToVisibilityInvertedValueConverter : MvxValueConverter<IEnumerable, Android.Views.ViewStates>
    {
        protected override Android.Views.ViewStates Convert(IEnumerable value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null counts as empty, so the inverted converter returns Visible both for null and
            // for a count of 0.
            if(value != null)
            {
                return (value.SafeCount() <= 0) ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }
            else
            {
                return Android.Views.ViewStates.Visible;
            }
            
        }
    }

    public class ListCountToVisibilityValueConverter : MvxValueConverter<IEnumerable, Android.Views.ViewStates>
    {
        protected override Android.Views.ViewStates Convert(IEnumerable value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gone for null or a count of 0 and Visible otherwise, the exact mirror of the
            // inverted converter above.
            if (value != null)
            {
                return (value.SafeCount() > 0) ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }
            else
            {
                return Android.Views.ViewStates.Gone;
            }
        }
    }
}
