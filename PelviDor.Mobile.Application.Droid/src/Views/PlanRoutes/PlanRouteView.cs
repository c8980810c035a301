/*
 * Drives the route-planning screen's native side. It shows a non-cancelable busy dialog while the
 * view model's PlanRouteBusyMessage is not empty, and lets the user cancel planning from it. On a
 * pick-place message it starts a place-picker activity. The chosen place comes back in
 * OnActivityResult, and its coordinates and address are passed to the view model. The busy dialog
 * is created in OnCreateView and dismissed in OnDestroyView. Picker failures, place-selection
 * errors and Google API connection failures are logged, and selection errors also show a toast.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Google.Places;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlacePicker;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;

namespace PelviDor.Mobile.Application.Droid.Views.PlanRoutes
{
    /// <summary>
    /// Presented in HostViewModel's content_frame, added to the back stack and popped inclusively.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(HostViewModel), Resource.Id.content_frame, addToBackStack: true,
        popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    [Register("pelvidor.mobile.application.droid.views.planroutes.PlanRouteView")]
    public class PlanRouteView : PelviDorHostedFragmentView<PlanRouteViewModel>, Google.Places.IPlaceSelectionListener, GoogleApiClient.IOnConnectionFailedListener
    {
        /// <summary>
        /// Request code passed to StartActivityForResult. OnActivityResult handles only results
        /// carrying this code.
        /// </summary>
        protected readonly static int PLACE_PICKER_REQUEST = 3;

        /// <summary>
        /// Created in OnCreateView and released in OnDestroyView. OnPropertyChanged shows and hides
        /// it.
        /// </summary>
        private Dialog _planRouteBusyIndicator;
        protected Dialog PlanRouteBusyIndicator { get { return _planRouteBusyIndicator; } }

        /// <summary>
        /// SetCancelable(false) blocks back and outside taps. The only way for the user to close
        /// the dialog is the negative button, which calls CancelPlanRouteExecution.
        /// </summary>
        public Dialog CreateProgressDialog()
        {
            LayoutInflater inflater = LayoutInflater.From(this.Activity);
            View view = inflater.Inflate(Resource.Layout.progress_dialog, null);
            ProgressBar pb = view.FindViewById<ProgressBar>(Resource.Id.progress);
            pb.SetBackgroundColor(Color.Transparent);

            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
            builder.SetTitle("");
            builder.SetView(view);
            builder.SetCancelable(false);
            builder.SetNegativeButton(TextSource.GetText("Label_Button_Cancel"), ButtonCancelDialogClick);

            TextView backsView = view.FindViewById<TextView>(Resource.Id.progress_text);
            // The text is set only if the layout has the progress_text view.
            if (backsView != null)
            {
                backsView.Text = TextSource.GetText("Label_Message_RequestingPlanning");
            }

            return builder.Create();
        }

        /// <summary>
        /// Resolved from the IoC container on every access rather than cached.
        /// </summary>
        public ITextLanguageBinder TextSource
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            View rootView = base.OnCreateView(inflater, container, savedInstanceState);

            var reorderAddressesButton = rootView.FindViewById<ImageButton>(Resource.Id.ButtonReorderAddresses);
            TooltipCompat.SetTooltipText(reorderAddressesButton, TextSource.GetText("Label_Item_SolveDirections"));
            var changeROrderButton = rootView.FindViewById<ImageButton>(Resource.Id.ButtonChangeOrder);
            TooltipCompat.SetTooltipText(changeROrderButton, TextSource.GetText("Label_Item_LateDeliveryLeaveInFranchise"));

            // The dialog is created with the view and released when the view is destroyed, so
            // returning to this view does not stack a second dialog.
            if (_planRouteBusyIndicator == null)
            {
                _planRouteBusyIndicator = CreateProgressDialog();
            }

            return rootView;
        }

        /// <summary>
        /// Dismissed before the base teardown and set to null, so the next OnCreateView builds a
        /// new dialog for the current Activity.
        /// </summary>
        public override void OnDestroyView()
        {
            _planRouteBusyIndicator?.Dismiss();
            _planRouteBusyIndicator = null;
            base.OnDestroyView();
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationSolveAddressPickPlaceMessage>(OnPickPlaceAsync);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // Any value other than string.Empty, null included, shows the dialog. Only the empty
            // string hides it.
            if (e.PropertyName == nameof(TypedViewModel.PlanRouteBusyMessage))
            {
                // Skips showing or hiding when the activity is finishing.
                if (!this.Activity.IsFinishing)
                {
                    if (PlanRouteBusyIndicator != null && TypedViewModel.PlanRouteBusyMessage != string.Empty)
                        PlanRouteBusyIndicator.Show();
                    else
                        PlanRouteBusyIndicator?.Hide();
                }
            }
        }

        private void ButtonCancelDialogClick(object sender, EventArgs e)
        {
            TypedViewModel.CancelPlanRouteExecution();
        }

        protected Task OnPickPlaceAsync(NotificationSolveAddressPickPlaceMessage msg)
        {
            try
            {
                // The picker intent carries the API key and country code from the view model as
                // extras. The result comes back to OnActivityResult under PLACE_PICKER_REQUEST.
                var builder = new ALVIVOPlacePicker();
                Intent intent = builder.Build(Activity);
                intent.PutExtra("GoogleApiKey", TypedViewModel.GoogleApiKey);
                intent.PutExtra("CountryCode", TypedViewModel.CountryCode);
                this.StartActivityForResult(intent, PLACE_PICKER_REQUEST);
            }
            catch (GooglePlayServicesRepairableException e)
            {
                // Play Services exceptions are only logged. The returned task still completes with
                // true.
                LoggingManager.Instance.ErrorAsync(e);
            }
            catch (GooglePlayServicesNotAvailableException e)
            {
                LoggingManager.Instance.ErrorAsync(e);
            }

            return Task.FromResult<bool>(true);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            try
            {
                if (requestCode == PLACE_PICKER_REQUEST)
                {
                    if (resultCode == (int)Result.Ok)
                    {
                        // The picked Place is read from the extra stored under the key "lng".
                        var place = (Google.Places.Place)data.GetParcelableExtra("lng");

                        try
                        {
                            // A null address becomes an empty string, so the view model always
                            // receives a non-null string.
                            var address = String.IsNullOrEmpty(place.Address) ? "" : place.Address;
                            var lat = place.LatLng.Latitude;
                            var lng = place.LatLng.Longitude;

                            // Runs on the thread pool without being awaited. Exceptions thrown
                            // inside SetPickedPlaceAsync are not caught by the surrounding try
                            // blocks.
                            Task.Run(async () =>
                            {
                                await TypedViewModel.SetPickedPlaceAsync(lat, lng, address);
                            });
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (resultCode == global::Android.Gms.Location.Places.UI.PlacePicker.ResultError)
                    {
                        // Pulls the failure status out of the result intent, and logs its message
                        // at info level.
                        var status = global::Android.Gms.Location.Places.UI.Zza.GetStatus(Activity, data);
                        var message = "Plan Route error";
                        LoggingManager.Instance.InfoAsync(message, "PlacePicker: " + status.StatusMessage);
                    }
                    else if (resultCode == (int)Result.Canceled)
                    {
                        var message = "Plan Route error - Place picker: The user canceled the operation.";
                        LoggingManager.Instance.InfoAsync(message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs failures from the outer handling, such as a null data intent.
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// Place-selection errors are logged. Status code 9010 selects the daily-limit toast text;
        /// every other code gets the generic geolocation error.
        /// </summary>
        public void OnError(Statuses p0)
        {
            var message = $"Solve direction  error:";
            LoggingManager.Instance.ErrorAsync(message, p0.StatusMessage);

            if (p0.StatusCode == 9010)
            {
                ShowToast(TextSource.GetText("Message_Error_DailyLimitGeolocatingAddress"), ToastLength.Long);
            }
            else
            {
                ShowToast(TextSource.GetText("Message_Error_GeolocatingAddress"), ToastLength.Long);
            }
        }

        /// <summary>
        /// Left empty; picked places arrive through OnActivityResult instead.
        /// </summary>
        public void OnPlaceSelected(Place p0)
        {
        }

        /// <summary>
        /// Connection failures are only logged at info level; nothing is shown to the user.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult result)
        {
            var message = $"Solve direction connection failed error:";
            LoggingManager.Instance.InfoAsync(message, result.ErrorMessage);
        }
    }
}
