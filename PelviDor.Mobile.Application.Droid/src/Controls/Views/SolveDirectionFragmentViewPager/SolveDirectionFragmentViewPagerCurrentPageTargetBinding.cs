using MvvmCross.Binding;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager
{
    /// <summary>
    /// TwoWay: the bound item moves the pager to that item's page, and the page shown (one the user
    /// turns to, or the first page of new items) is reported back as its item. An item not among
    /// the pager's items is ignored.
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
                _viewPager.CurrentPageChanged += ViewPager_CurrentPageChanged;
            }
        }

        private void ViewPager_CurrentPageChanged(object sender, EventArgs e)
        {
            FireValueChanged(_viewPager.CurrentPage);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _viewPager != null)
            {
                _viewPager.CurrentPageChanged -= ViewPager_CurrentPageChanged;
            }

            base.Dispose(isDisposing);
        }
    }
}
