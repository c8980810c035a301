/*
 * Fragment view pager adapter for the main view that passes everything to its base. The only
 * change is how collection change notifications are handled.
 */
using Android.Support.V4.App;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using System;
using System.Collections.Specialized;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class MainViewFragmentViewPagerAdapter : FragmentViewPagerAdapter
    {
        public MainViewFragmentViewPagerAdapter(FragmentManager fragmentManager, int itemTemplateId, IMvxAndroidBindingContext bindingContext) : base(fragmentManager, itemTemplateId, bindingContext)
        {
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            // An ObjectDisposedException thrown by the base refresh is swallowed, so a change
            // notification that arrives after something involved was disposed ends silently
            // instead of crashing the app.
            try
            {
                base.NotifyDataSetChanged(e);
            }
            catch (ObjectDisposedException) { }
        }
    }
}
