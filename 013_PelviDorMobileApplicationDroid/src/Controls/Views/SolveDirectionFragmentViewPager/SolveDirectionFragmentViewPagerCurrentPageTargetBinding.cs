using Android.Support.V4.View;
using MvvmCross.Binding;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager
{
    /// <summary>
    /// TwoWay: the bound item moves the pager to that item's page, and a page the user turns to is
    /// reported back as its item. An item not among the pager's items is ignored.
    /// </summary>
    public class SolveDirectionFragmentViewPagerCurrentPageTargetBinding : MvxAndroidTargetBinding
    {
        private readonly SolveDirectionFragmentViewPager _viewPager;

        public SolveDirectionFragmentViewPagerCurrentPageTargetBinding(SolveDirectionFragmentViewPager viewPager) : base(viewPager)
        {
            _viewPager = viewPager;
        }

        public override Type TargetType => typeof(object);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var viewPager = target as SolveDirectionFragmentViewPager;
            if (viewPager == null || value == null) return;

            var index = viewPager.ItemsSource.GetPosition(value);
            if (index >= 0 && viewPager.CurrentItem != index)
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
            FireValueChanged(_viewPager.ItemsSource.ElementAt(e.Position));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _viewPager != null)
            {
                _viewPager.PageSelected -= ViewPager_PageSelected;
            }

            base.Dispose(isDisposing);
        }
    }
}
