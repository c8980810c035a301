/*
 * Manifest deliveries screen with a date filter and per-delivery time editing through Android
 * picker dialogs. Tapping the date filter opens a date picker; the chosen date replaces the view
 * model's date but keeps its time of day. A message opens a time picker for one delivery, which is
 * remembered until the picked time goes back through the view model. On resume, the pager's bottom
 * padding is recomputed from the app bar. Back presses go to the view model.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Operation.Manifest;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.ManifestDeliveriesView")]
    public class ManifestDeliveriesView : PelviDorHostedFragmentView<ManifestDeliveriesViewModel>, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener, View.IOnClickListener
    {
        #region Attributes
        /// <summary>
        /// Root view kept from OnCreateView so OnResume can find the pager in it.
        /// </summary>
        private View _view;
        /// <summary>
        /// The delivery whose time picker is open; the picker callback carries only hour and
        /// minute, so OnTimeSet needs this to know which delivery to update.
        /// </summary>
        private ManifestDelivery _currentManifestDelivery;
        #endregion

        #region Fragment implementation
        public override bool AnimateToolbar => true;

        public override bool AlwaysReplaceFragment => true;
        #endregion

        #region Fragment Lifecycle methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            if (_view != null) _view.FindViewById<TextView>(Resource.Id.TVDateFilter).SetOnClickListener(this);
            var appBar = Activity?.FindViewById<AppBarLayout>(Resource.Id.appBarLayout);
            appBar?.SetExpanded(true);
            return _view;
        }

        public override void OnResume()
        {
            // Check if we're running on Android 5.0 or higher
            // Padding needs to be applc by hand bellow to ensure correct Toolbar behavior
            base.OnResume();
            var appBar = Activity?.FindViewById<AppBarLayout>(Resource.Id.appBarLayout);
            var _viewPager = _view.FindViewById<ViewGroup>(Resource.Id.VPPageContainer);

            var drawerLayout = Activity?.FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // The padding is the app bar's scroll range plus its top offset; for example, a range
            // of 168 and a top of -40 give 128.
            var bottomPadding = calculateBottomPadding(appBar);
            // From API 21 the toolbar height is subtracted, so 128 minus a 112-pixel toolbar
            // leaves 16. Earlier versions use the full value. Both paths then ask the drawer to
            // lay out again.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                var toolbar = Activity?.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                _viewPager.SetPadding(_viewPager.PaddingLeft,
                                      _viewPager.PaddingTop,
                                      _viewPager.PaddingRight,
                                      bottomPadding - toolbar.Height);
                drawerLayout.RequestLayout();
                return;
            }

            _viewPager.SetPadding(_viewPager.PaddingLeft,
                                  _viewPager.PaddingTop,
                                  _viewPager.PaddingRight,
                                  bottomPadding);
            drawerLayout.RequestLayout();
        }

        private int calculateBottomPadding(AppBarLayout dependency)
        {
            // Custom calculation which takes status bar height from dependant's top
            return dependency.TotalScrollRange + dependency.Top;
        }

        #endregion

        #region View Events
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, "DEFAULT");
            SubscribeEvent<NotificationShowManifestDeliveryTimePickerMessage>(OnShowManifestDeliveryTimePickerAsync);
        }

        private Task OnShowManifestDeliveryTimePickerAsync(
            NotificationShowManifestDeliveryTimePickerMessage obj)
        {
            _currentManifestDelivery = obj.CurrentManifestDelivery;
            var managerDeliveryTime = obj.CurrentManifestDelivery.Time;
            // The picker starts at the delivery's current time, in 24-hour mode.
            var timePicker = new TimePickerDialog(Context, this, managerDeliveryTime.Hour,
                managerDeliveryTime.Minute, true);

            // Button texts are set after Show because GetButton returns null until the dialog has
            // been created.
            timePicker.Show();
            timePicker.GetButton((int)DialogButtonType.Positive).Text = ViewModel.TextSource.GetText("Label_Button_Ok");
            timePicker.GetButton((int)DialogButtonType.Negative).Text = ViewModel.TextSource.GetText("Label_Button_Cancel");
            return Task.FromResult(true);
        }

        protected override bool OnBackPressed()
        {
            TypedViewModel?.BackCommand.Execute();
            // Back always goes through the view model's back command, and true is returned even
            // when there is no view model.
            return true;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.TVDateFilter)
            {
                DatePickerDialog dateDialog;
                // A date equal to DateTime.MinValue counts as unset, and today seeds the picker
                // instead.
                if (TypedViewModel.Date != DateTime.MinValue)
                    dateDialog = new DatePickerDialog(
                        Context, this, TypedViewModel.Date.Year,
                        TypedViewModel.Date.Month - 1, TypedViewModel.Date.Day);
                else
                {
                    dateDialog = new DatePickerDialog(
                        Context, this, DateTime.Now.Year,
                        DateTime.Now.Month - 1, DateTime.Now.Day);
                }

                dateDialog.DatePicker.CalendarViewShown = false;
                dateDialog.Show();
                dateDialog.GetButton((int)DialogButtonType.Positive).Text = TypedViewModel.TextSource.GetText("Label_Button_Ok");
                dateDialog.GetButton((int)DialogButtonType.Negative).Text = TypedViewModel.TextSource.GetText("Label_Button_Cancel");
            }
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (TypedViewModel != null)
                TypedViewModel.Date = new DateTime(year, monthOfYear + 1, dayOfMonth,
                    TypedViewModel.Date.Hour, TypedViewModel.Date.Minute, TypedViewModel.Date.Second);
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // The remembered delivery is passed back so the view model applies the picked hour and
            // minute to it.
            if (ViewModel != null)
                ViewModel.SetCurrentManifestDeliveryTime(hourOfDay, minute, _currentManifestDelivery);
        }

        #endregion
    }
}
