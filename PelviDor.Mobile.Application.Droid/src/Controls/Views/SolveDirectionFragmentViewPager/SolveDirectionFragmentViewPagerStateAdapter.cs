using Android.Support.V4.App;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager
{
    /// <summary>
    /// Pages of the solve directions pager: the item template bound to each map point.
    /// </summary>
    public class SolveDirectionFragmentViewPagerStateAdapter : FragmentViewPagerStateAdapter
    {
        public SolveDirectionFragmentViewPagerStateAdapter(FragmentManager fragmentManager, int itemTemplateId, IMvxAndroidBindingContext bindingContext) : base(fragmentManager, itemTemplateId, bindingContext)
        {
        }
    }
}
