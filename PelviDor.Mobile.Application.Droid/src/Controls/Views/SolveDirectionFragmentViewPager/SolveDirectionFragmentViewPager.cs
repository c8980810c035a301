using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager
{
    /// <summary>
    /// Pager of the map points of the solve and correct directions screens, one fragment a point.
    /// Its current page is bound through the CurrentPage and CurrentPageIndex bindings.
    /// </summary>
    public class SolveDirectionFragmentViewPager : FragmentViewPager
    {
        public SolveDirectionFragmentViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SolveDirectionFragmentViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
