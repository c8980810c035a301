/*
 * Shows the services list inside HostView through one of two child fragments placed in
 * listContent: a filtered list and a drag-sort list. Both children get the same ServicesViewModel
 * from the main view model through GetFragmentViewModel. OnCreate creates the children, or reloads
 * their view models if they already exist, and always opens the filtered page first. Messages
 * switch pages: manual order opens drag-sort, while sort completed and forced services return to
 * the filtered page. Other messages clear the recycler view's selection, open the visible-fields
 * dialog, or launch a map intent. A change to ServicesViewModel makes any existing child reload
 * its view model.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Views.Main;
using PelviDor.Mobile.Application.ViewModels;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.HostContent, true)]
    [Register("pelvidor.mobile.application.droid.views.MainView")]
    public class MainView : PelviDorHostedFragmentView<MainViewModel>, IFragmentHost
    {
        private IAsyncLoadableFactory<IParametersManager> _parametersManagerFactory;
        private MainViewFilteredFragment _filteredFragment;
        private MainViewDragSortFragment _mainViewDragSortFragment;
        private MainViewServiceVisibleFieldsFragment _mainViewServiceVisibleFieldsFragment;

        #region checkConfiguration and instances
        /// <summary>
        /// Resolved from the IoC container on first read, then cached in the field.
        /// </summary>
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory => _parametersManagerFactory ?? (_parametersManagerFactory = MvvmCross.Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>());
        public override bool AnimateToolbar => true;

        public override bool AlwaysReplaceFragment => true;
        #endregion


        /// <summary>
        /// Last page passed to ShowFragment, stored as an int; it stays -1 until the first call.
        /// </summary>
        private int currentFragmentId = -1;

        public MainView()
        {
            DelegateContextOptionsToChild = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            EnsureChildFragmentsAreLoaded();
        }

        /// <summary>
        /// The first call creates both children, and later calls reload their view models instead.
        /// Errors are logged rather than rethrown, so OnCreate still completes.
        /// </summary>
        private void EnsureChildFragmentsAreLoaded()
        {
            try
            {

                if (_filteredFragment == null)
                {
                    _filteredFragment = new MainViewFilteredFragment();
                }
                else
                {
                    _filteredFragment.EnsureViewModelIsLoaded(true);
                }

                if (_mainViewDragSortFragment == null)
                {
                    _mainViewDragSortFragment = new MainViewDragSortFragment();
                }
                else
                {
                    _mainViewDragSortFragment.EnsureViewModelIsLoaded(true);
                }

                // The filtered page is shown on every create, even if drag-sort was showing
                // before.
                ShowFragment(Constants.Presentation.MainViewPageType.Filtered);
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }

        }


        #region Managing messages on the view

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationForceServicesMessage>(OnShowServicesAsync, Constants.Presentation.ContextType.Default);
            SubscribeEvent<NotificationShowManualOrderMessage>(OnShowManualOrderAsync, Constants.Presentation.ContextType.Default);
            SubscribeEvent<NotificationClearSelectedServicesMessage>(OnClearSelectedServices, Constants.Presentation.ContextType.Default);
            SubscribeEvent<NotificationServicesSortCompletedMessage>(OnServicesSortCompletedAsync, Constants.Presentation.ContextType.Default);
            SubscribeEvent<NotificationShowServicesVisibleFieldsMessage>(OnNotificationShowServicesVisibleFieldsMessage, Constants.Presentation.ContextType.Default);
            SubscribeEvent<NotificationShowMapPointDirections>(OnShowMapPointDirections, Constants.Presentation.ContextType.Default);

        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // Only a change to ServicesViewModel matters here. Each child is null-checked because
            // it exists only after OnCreate.
            if (e.PropertyName.Equals(nameof(MainViewModel.ServicesViewModel)))
            {
                if (_filteredFragment != null)
                {
                    _filteredFragment.EnsureViewModelIsLoaded(true);
                }

                if (_mainViewDragSortFragment != null)
                {
                    _mainViewDragSortFragment.EnsureViewModelIsLoaded(true);
                }
            }
        }

        /// <summary>
        /// Replace swaps whatever is in listContent through ChildFragmentManager, so the pages are
        /// nested in this fragment. Commit only schedules the change. Any other page type replaces
        /// nothing but is still recorded in currentFragmentId.
        /// </summary>
        private void ShowFragment(Constants.Presentation.MainViewPageType fragmentId)
        {

            if (fragmentId == Constants.Presentation.MainViewPageType.Filtered)
            {
                FragmentTransaction ft = ChildFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.listContent, _filteredFragment);
                ft.Commit();
            }
            else if (fragmentId == Constants.Presentation.MainViewPageType.DragSort)
            {
                FragmentTransaction ft = ChildFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.listContent, _mainViewDragSortFragment);
                ft.Commit();
            }

            currentFragmentId = (int)fragmentId;
        }

        /// <summary>
        /// Returns a DummyViewModel while this view has no view model. Both page ids share
        /// ServicesViewModel, and any other id gets null. For example,
        /// (int)MainViewPageType.DragSort returns TypedViewModel.ServicesViewModel.
        /// </summary>
        public ViewModel GetFragmentViewModel(int fragmentId)
        {
            if (TypedViewModel == null)
            {
                return new DummyViewModel();
            }

            switch (fragmentId)
            {
                case (int)Constants.Presentation.MainViewPageType.Filtered:
                case (int)Constants.Presentation.MainViewPageType.DragSort:
                    return TypedViewModel.ServicesViewModel;
            }

            return null;
        }

        /// <summary>
        /// Notification that shows the services visible fields selector as a dialog.
        /// </summary>
        private async Task OnNotificationShowServicesVisibleFieldsMessage(NotificationShowServicesVisibleFieldsMessage msg)
        {
            // Creates a new dialog fragment on each message. The visible-fields selection is
            // refreshed before the view model is assigned, so the dialog opens with current
            // values. It is shown on the activity's SupportFragmentManager with tag
            // "VisibleFields", not on the child manager.
            _mainViewServiceVisibleFieldsFragment = new MainViewServiceVisibleFieldsFragment(Activity);

            await TypedViewModel.RefreshVisibleFieldsSelectionPropertiesAsync();

            _mainViewServiceVisibleFieldsFragment.ViewModel = TypedViewModel.ServicesViewModel;
            _mainViewServiceVisibleFieldsFragment.Show(Activity.SupportFragmentManager, "VisibleFields");
        }
        #endregion
        #region Messaged Events

        private Task OnShowManualOrderAsync(NotificationShowManualOrderMessage obj)
        {
            // Switches listContent to the drag-sort page so the user can order services by hand.
            ShowFragment(Constants.Presentation.MainViewPageType.DragSort);

            return Task.FromResult(true);
        }

        /// <summary>
        /// Mostrar servicios.
        /// </summary>
        private Task OnShowServicesAsync(NotificationForceServicesMessage obj)
        {
            //Mostrar servicios.

            ShowFragment(Constants.Presentation.MainViewPageType.Filtered);

            // ServiceIndex goes to the filtered fragment right after its replace is scheduled by
            // Commit.
            _filteredFragment.ForceService(obj.ServiceIndex);

            return Task.FromResult(true);
        }

        private Task OnClearSelectedServices(NotificationClearSelectedServicesMessage msg)
        {
            // The recycler view is searched for across the whole activity. Clearing is skipped
            // when it isn't found or has no selected items.
            var recyclerView = this.Activity.FindViewById<Controls.Views.ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView);
            if (recyclerView != null && recyclerView.SelectedItems.SafeCount() > 0)
            {
                recyclerView.SelectedItems.Clear();
            }

            return Task.FromResult(true);
        }

        private Task OnServicesSortCompletedAsync(NotificationServicesSortCompletedMessage arg)
        {
            // Sorting has finished, so the list goes back to the filtered page.
            ShowFragment(Constants.Presentation.MainViewPageType.Filtered);
            return Task.FromResult(true);
        }

        private Task OnShowMapPointDirections(NotificationShowMapPointDirections obj)
        {
            // A screen shown over this one (the maps) opens the directions itself.
            if (!ShowsMessages)
            {
                return Task.FromResult(true);
            }

            // The invariant culture keeps a dot as the decimal separator, because a comma would
            // break the "lat,lng" pair.
            var latitude = obj.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var longitude = obj.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var coordinates = latitude + "," + longitude;

            // Spaces in Number become '+'. For example, latitude 41.5, longitude -2.25 and Number
            // "Bay 3" give geo:41.5,-2.25?q=41.5,-2.25(Bay+3).
            var gmmIntentUri = Android.Net.Uri.Parse("geo:" + coordinates + "?q=" + coordinates + "(" + obj.Number.Replace(' ', '+') + ")");
            var mapIntent = new Android.Content.Intent(Android.Content.Intent.ActionView, gmmIntentUri);
            try
            {
                StartActivity(mapIntent);
            }
            catch (Android.Content.ActivityNotFoundException ex)
            {
                // An ActivityNotFoundException, raised when no app handles the geo URI, is logged
                // and the message still completes.
                LoggingManager.Instance.ErrorAsync(ex);
            }

            return Task.FromResult(true);
        }
        #endregion
    }
}
