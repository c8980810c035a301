/*
 * Runs the login screen as a fragment inside SimpleHostView, driving it from the keyboard and from
 * the view model. The fragment listens to editor actions on both the user auto-complete field and
 * the password field. Next moves focus to the password field, and Done runs the view model's
 * advance option. On resume it checks the SDK version through the view model and, when that check
 * returns true, shows a red, indefinite snackbar. A location-settings message opens the system
 * location settings screen.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Java.Interop;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using JalvaNex.Libraries.Core.Infrastructure;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Libraries.Logging;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Droid.Controls.Views;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(SimpleHostViewModel))]
    [Register("pelvidor.mobile.application.droid.views.LoginView")]
    public class LoginView : PelviDorHostedFragmentView<LoginViewModel>, TextView.IOnEditorActionListener
    {
        /// <summary>
        /// Root view returned by OnCreateView. OnResume, the snackbar and the editor handler look
        /// up child views through it, so it is null until OnCreateView has run.
        /// </summary>
        private View _view;

        /// <summary>
        /// Export exposes this method to Java under this name. It only shows the given value as a
        /// long toast.
        /// </summary>
        [Export("UITestBackdoorScan")]
        public void UITestBackdoorScan(string value)
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            ShowToast(value, ToastLength.Long);
        }

        [Export("UITestBackdoorTakePhoto")]
        public void UITestBackdoorTakePhoto()
        {
            try
            {
                ShowToast("Foto", ToastLength.Long);
            }
            catch (Exception ex)
            {
                // A failure while showing the toast is logged rather than thrown.
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            _view = base.OnCreateView(inflater, container, savedInstanceState);

            var passwordEditText = _view.FindViewById<EditText>(Resource.Id.loginViewPassword);
            // This fragment handles the password field's editor actions; see OnEditorAction.
            passwordEditText.SetOnEditorActionListener(this);

            // When a user is already filled in, focus starts on the password field. A null User
            // also differs from string.Empty, so it takes this branch too.
            if (TypedViewModel.User != string.Empty)
            {
                passwordEditText.RequestFocus();
            }

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();

            var multiAutoCompleteTextViewLayout = _view.FindViewById<MultiAutoCompleteTextViewLayout>(Resource.Id.multiAutoCompleteTextviewLoginNiss);
            if (multiAutoCompleteTextViewLayout != null && multiAutoCompleteTextViewLayout.CurrentBindableMultiAutoCompleteTextView != null)
            {
                // The listener is attached again on each resume, to the text view the layout holds
                // at that moment. It is skipped when either object is missing.
                multiAutoCompleteTextViewLayout.CurrentBindableMultiAutoCompleteTextView.SetOnEditorActionListener(this);
            }

            // This method is async void, so OnResume returns at once and the snackbar appears only
            // after the check finishes.
            VerifySDKVersionAndShowSnackBar();
        }

        public override void OnStart()
        {
            base.OnStart();

            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            if (currentActivity != null)
            {
                ((SimpleHostView)currentActivity.Activity).SetTitle("PelviDor");
                ((SimpleHostView)currentActivity.Activity).SetHomeButtonConfiguration(false);
            }
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationShowLocationSettingsMessage>(OnShowLocationSettingsAsync, Constants.Presentation.ContextType.Default);
        }

        private Task OnShowLocationSettingsAsync(NotificationShowLocationSettingsMessage obj)
        {
            try
            {
                var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                // Opens the system location settings screen. If starting it throws, the error is
                // logged and the message still completes.
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }

            return Task.FromResult(true);
        }

        void password_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                TypedViewModel.ProcessOptionCommand.Execute("MENUITEMID_ADVANCE");
            }
        }

        /// <summary>
        /// Shows the snackbar only when VerifySDKVersion returns true. LengthIndefinite keeps it
        /// visible until it is dismissed or replaced.
        /// </summary>
        private async void VerifySDKVersionAndShowSnackBar()
        {
            if (await TypedViewModel.VerifySDKVersion())
            {
                var snackbar = Snackbar.Make(_view.FindViewById<Android.Support.Design.Widget.CoordinatorLayout>(Resource.Id.coordinatorLayout_main), Resource.String.LoginView_VersionSDK, Snackbar.LengthIndefinite);

                snackbar.View.SetBackgroundColor(Android.Graphics.Color.Red);
                var snackbarTxtCheck = snackbar.View
                    .FindViewById<TextView>(Resource.Id.snackbar_text);
                snackbarTxtCheck.SetTextColor(Color.Orange);
                // The resource string is replaced by MinSDKVersionErrorMessage, and up to six
                // lines are allowed so a long message is not cut short.
                snackbarTxtCheck.SetMaxLines(6);
                snackbar.SetText(TypedViewModel.MinSDKVersionErrorMessage);
                snackbar.Show();
            }
        }

        /// <summary>
        /// Every action id returns true, which tells Android the action is handled and skips its
        /// default behavior. Next moves focus to the password field when it is found, and Done runs
        /// ProcessOptionCommand with "MENUITEMID_ADVANCE".
        /// </summary>
        public bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            if (actionId == Android.Views.InputMethods.ImeAction.Next)
            {
                var password = _view.FindViewById<EditText>(Resource.Id.loginViewPassword);
                if (password != null)
                {
                    password.RequestFocus();
                }
            }
            else if (actionId == Android.Views.InputMethods.ImeAction.Done)
            {
                TypedViewModel.ProcessOptionCommand.Execute("MENUITEMID_ADVANCE");
            }
            return true;
        }
    }
}
