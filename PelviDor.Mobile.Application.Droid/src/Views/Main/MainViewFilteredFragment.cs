/*
 * Hosts the services pages in a view pager and opens the services search dialog. OnCreateView
 * attaches a pager adapter built on the child fragment manager and the Android binding context.
 * ForceService only records a page index and raises a flag, and the next OnResume consumes the
 * flag and animates the pager to that page. The flag starts true, so the first resume also jumps,
 * to page 0 unless ForceService ran first. Pausing clears the view model's filter, and a search
 * notification opens MainViewSearchFragment bound to the same view model.
 */
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using JalvaNex.Libraries.Core.Messages.Bases;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Threading.Tasks;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;

namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    public class MainViewFilteredFragment : PelviDorFragmentView<MainServicesViewModel>
    {
        #region Attributtes
        /// <summary>
        /// Raised at construction and by ForceService, and lowered once OnResume has applied the
        /// page switch.
        /// </summary>
        private bool _forceServiceIndex = true;
        private MainViewSearchFragment _mainViewSearchFragment;
        /// <summary>
        /// Pager page to select on the next resume; it stays 0 until ForceService sets it.
        /// </summary>
        private int _forcedServiceIndex;

        #endregion Attributtes

        #region Properties

        protected override int FragmentId => 0;

        #endregion

        public MainViewFilteredFragment(MainServicesViewModel viewModel) 
            : base(viewModel)
        { }

        public MainViewFilteredFragment()
        { }
        #region Fragment_Override_Methods

        public override void OnResume()
        {
            base.OnResume();
            if (_forceServiceIndex)
            {
                //The first time we need to switch to the other page here because it does not work when we do it on ForceService
                _forceServiceIndex = false;
                // The pager is not kept in a field, so it is looked up again; the null check
                // covers a layout without it.
                var myViewPager = this.View.FindViewById<FragmentViewPager>(Resource.Id.myViewPager);
                if (myViewPager != null)
                {
                    myViewPager.SetCurrentItem(_forcedServiceIndex, true);
                }
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            if (TypedViewModel != null)
            {
                // Because the filter is cleared on pause, a filter set through the search dialog
                // does not outlive leaving this screen.
                TypedViewModel.ClearFilter();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            HasOptionsMenu = false;

            var myViewPager = view.FindViewById<FragmentViewPager>(Resource.Id.myViewPager);
            if (myViewPager != null)
            {
                myViewPager.Adapter = new MainViewFragmentViewPagerAdapter(
                    ChildFragmentManager,
                    Resource.Layout.pagerTabStrip,
                    BindingContext as IMvxAndroidBindingContext);

                // Keeps up to 8 pages on each side of the current one alive, so swiping does not
                // destroy and rebuild their child fragments.
                myViewPager.OffscreenPageLimit = 8;
            }

            return view;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationShowServicesSearchMessage>(OnShowServicesSearchAsync, "DEFAULT");
        }

        #endregion

        #region Methods

        Task OnShowServicesSearchAsync(NotificationShowServicesSearchMessage message)
        {
            // A new dialog is built for each message. It gets the Activity as the context for its
            // AlertDialog and this fragment's view model, so its filter commands act on the same
            // data.
            _mainViewSearchFragment = new MainViewSearchFragment(Activity);
            _mainViewSearchFragment.ViewModel = TypedViewModel;
            _mainViewSearchFragment.Show(Activity.FragmentManager, "Filter");
            // Completes at once, because the dialog runs on its own after Show.
            return Task.FromResult(true);
        }

        public void ForceService(int serviceIndex)
        {
            // Takes effect only at the next OnResume, so calling it while the fragment is resumed
            // does not move the pager.
            _forceServiceIndex = true;
            _forcedServiceIndex = serviceIndex;
        }
        #endregion Methods
    }
}
