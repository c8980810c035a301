// JalvaNex.Libraries.Droid, written for this project from its callers: a view pager whose pages are
// the fragments of its adapter's items.
using System;
using System.Collections;
using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;

namespace JalvaNex.Libraries.Droid.Support.V4.Components.Controls
{
    public class FragmentViewPager : Android.Support.V4.View.ViewPager
    {
        public FragmentViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected FragmentViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The items of the adapter (the pages).</summary>
        public IEnumerable ItemsSource
        {
            get => (Adapter as FragmentViewPagerAdapter)?.ItemsSource ?? (Adapter as FragmentViewPagerStateAdapter)?.ItemsSource;
            set
            {
                if (Adapter is FragmentViewPagerAdapter adapter)
                {
                    adapter.ItemsSource = value;
                }
                else if (Adapter is FragmentViewPagerStateAdapter stateAdapter)
                {
                    stateAdapter.ItemsSource = value;
                }
            }
        }
    }
}
