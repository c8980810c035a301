/*
 * Shows statistics as pages of a view pager with a page indicator inside HostView. It expands the
 * activity's app bar when its view is created. Back presses go to the view model's BackCommand.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.HostContent, true)]
    [Register("pelvidor.mobile.application.droid.views.StatisticsView")]
    public class StatisticsView : PelviDorHostedFragmentView<StatisticsViewModel>
    {
        #region checkConfiguration and instances

        public override bool AnimateToolbar => true;

        public override bool AlwaysReplaceFragment => true;

        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View mainView = base.OnCreateView(inflater, container, savedInstanceState);

            SetChildFragmentManagerInViewPagerAdapter(mainView, Resource.Id.statsViewPager, Resource.Layout.statsViewPagerPageIndicator);

            // Activity is null while the fragment is detached, and the app bar may be missing, so
            // both steps are null-safe. Expanding it shows the full toolbar.
            AppBarLayout appBarLayout = Activity?.FindViewById<AppBarLayout>(Resource.Id.appbar);
            appBarLayout?.SetExpanded(true);

            return mainView;
        }

        /// <summary>
        /// Without a view model, default back handling applies. Otherwise back is always consumed:
        /// BackCommand runs when it can execute, and nothing happens when it can't.
        /// </summary>
        protected override bool OnBackPressed()
        {
            if (TypedViewModel == null)
            {
                return base.OnBackPressed();
            }

            if (TypedViewModel.BackCommand.CanExecute())
            {
                TypedViewModel.BackCommand.Execute();
            }

            return true;
        }
    }
}
