/*
 * Shows the signature pages in a pager bound to the view model, plus a non-cancelable busy dialog.
 * The dialog appears while the view model's deposit-parcel busy message is non-empty. It is built
 * in OnCreateView and dismissed in OnDestroyView, and its Cancel button asks the view model to
 * cancel the deposit. On resume, a reverse-portrait orientation is put back to portrait and the
 * view model raises a change for its signature stream.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.ComponentModel;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using PelviDor.Mobile.Application.Core.ViewModels.Base;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), 2131230939, popBackStackOnInitialShow: true)]
    public class SignatureView : PelviDorHostedFragmentView<SignatureViewModel>
    {
        /// <summary>
        /// Null outside the view's lifetime; OnPropertyChanged checks for this before showing the
        /// dialog.
        /// </summary>
        private Dialog _depositParcelBusyIndicator;
        private SignatureViewPager _viewPager;

        protected Dialog DepositParcelBusyIndicator => _depositParcelBusyIndicator;

        public Dialog CreateProgressDialog()
        {
            // Inflated without a parent, because the dialog becomes the owner of the view.
            View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.progressbar_dialog, null);
            view.FindViewById<ProgressBar>(Resource.Id.progress_bar).SetBackgroundColor(Color.Transparent);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            // The title stays empty; the text goes into label_busy_indicator_title when the layout
            // has it.
            builder.SetTitle("");
            builder.SetView(view);
            // Back presses and outside touches do not close the dialog. The Cancel button closes
            // it and also calls CancelDepositParcel on the view model.
            builder.SetCancelable(false);
            builder.SetNegativeButton(TextSource.GetText("Label_Button_Cancel"), ButtonCancelDialogClick);
            TextView labelTitle = view.FindViewById<TextView>(Resource.Id.label_busy_indicator_title);
            if (labelTitle != null)
            {
                labelTitle.Text = TextSource.GetText("Label_item_RequestMailBox");
            }

            Dialog dialog = builder.Create();
            return dialog;
        }

        public override bool AlwaysReplaceFragment => true;

        public ITextLanguageBinder TextSource
        {
            get
            {
                // Resolved from the IoC container on every access rather than cached.
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.Signature.Context);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Undoes the reverse portrait that SignatureCaptureView can request, so this screen is
            // shown upright again.
            if (Activity.RequestedOrientation == ScreenOrientation.ReversePortrait)
            {
                Activity.RequestedOrientation = ScreenOrientation.Portrait;
            }

            // Raised on every resume so bound pages re-read the signature stream.
            TypedViewModel.RaiseSignatureStreamPropertyChanged();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // AdjustPan makes the window pan to keep focus visible over the soft keyboard instead
            // of resizing.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            _viewPager = view.FindViewById<SignatureViewPager>(Resource.Id.pager);
            // Pages are hosted by the child fragment manager, built from the signature_item
            // layout, and bound through this view's binding context.
            _viewPager.Adapter = new SignatureViewPagerAdapter(base.ChildFragmentManager, Resource.Layout.signature_item, BindingContext as IMvxAndroidBindingContext, null);
            // Each page's title is read from a property named PageTitle.
            _viewPager.TitlePropertyName = "PageTitle";

            // The dialog is built when the view is created and released when the view is destroyed.
            if (_depositParcelBusyIndicator == null)
            {
                _depositParcelBusyIndicator = CreateProgressDialog();
            }
            return view;
        }

        public override void OnDestroyView()
        {
            _depositParcelBusyIndicator?.Dismiss();
            // Nulling the field after dismissing lets the next OnCreateView build a fresh dialog.
            _depositParcelBusyIndicator = null;
            base.OnDestroyView();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Only the busy-message property is handled, and nothing changes while the Activity is
            // finishing.
            if (e.PropertyName == nameof(CourierBaseViewModel.DepositParcelBusyMessage) && !Activity.IsFinishing)
            {
                if (DepositParcelBusyIndicator != null && TypedViewModel.DepositParcelBusyMessage != string.Empty)
                {
                    DepositParcelBusyIndicator.Show();
                }
                else
                {
                    // Hide keeps the dialog for reuse; it is dismissed only in OnDestroyView.
                    DepositParcelBusyIndicator?.Hide();
                }
            }
        }

        private void ButtonCancelDialogClick(object sender, System.EventArgs e)
        {
            // The Cancel button only forwards to the view model, which decides how the deposit is
            // cancelled.
            TypedViewModel.CancelDepositParcel();
        }
    }
}
