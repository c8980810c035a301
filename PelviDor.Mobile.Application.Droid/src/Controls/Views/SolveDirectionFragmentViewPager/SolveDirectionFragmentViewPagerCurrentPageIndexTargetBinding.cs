/*
 * Binds an int index to a SolveDirectionFragmentViewPager in both directions. A value coming from
 * the view model goes through SetValueImpl, which converts it to an int and turns the pager with
 * animation only when it is on another page. Values going back come from the pager's PageSelected
 * event, which SubscribeToEvents hooks and Dispose unhooks.
 */
using Android.Support.V4.View;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager
{
    /// <summary>
    /// TwoWay: the bound index moves the pager to that page, and a page the user turns to is
    /// reported back as its index.
    /// </summary>
    public class SolveDirectionFragmentViewPagerCurrentPageIndexTargetBinding : MvxAndroidTargetBinding
    {
        private readonly SolveDirectionFragmentViewPager _viewPager;

        public SolveDirectionFragmentViewPagerCurrentPageIndexTargetBinding(SolveDirectionFragmentViewPager viewPager) : base(viewPager)
        {
            _viewPager = viewPager;
        }

        public override Type TargetType => typeof(int);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var viewPager = target as SolveDirectionFragmentViewPager;
            // A null value is ignored, so the pager keeps its page rather than being sent to page
            // zero.
            if (viewPager == null || value == null) return;

            // Convert.ToInt32 accepts boxed numbers and numeric strings, so a long 2 and "2" both
            // become 2.
            var index = Convert.ToInt32(value);
            // Skipping the move when the pager is already there avoids a second animated scroll
            // when an index it just reported comes back from the view model.
            if (viewPager.CurrentItem != index)
            {
                viewPager.SetCurrentItem(index, true);
            }
        }

        public override void SubscribeToEvents()
        {
            if (_viewPager != null)
            {
                _viewPager.PageSelected += ViewPager_PageSelected;
            }
        }

        private void ViewPager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            FireValueChanged(e.Position);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _viewPager != null)
            {
                // Unhooking on dispose stops the pager's event from keeping this binding alive.
                _viewPager.PageSelected -= ViewPager_PageSelected;
            }

            base.Dispose(isDisposing);
        }
    }
}
