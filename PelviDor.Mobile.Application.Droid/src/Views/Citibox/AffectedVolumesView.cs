/*
 * Shows the list of affected volumes inside the host activity and keeps a busy dialog in step with
 * the view model's deposit state. OnCreateView builds the dialog and gives the list its adapter.
 * OnPropertyChanged shows or hides the dialog as DepositParcelBusyMessage changes, and the
 * dialog's cancel button asks the view model to cancel the deposit.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using PelviDor.Mobile.Application.Droid.Views.Base;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;

namespace PelviDor.Mobile.Application.Droid.Views.Citibox
{
    /// <summary>
    /// Placed in the fragment_hosted_host frame of the HostViewModel activity; true adds it to the
    /// back stack, so back returns to the previous page.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(PelviDor.Mobile.Application.ViewModels.HostViewModel),
        Resource.Id.fragment_hosted_host,
        true)]
    [Register("pelvidor.mobile.application.droid.views.Citibox.AffectedVolumesView")]
    public class AffectedVolumesView : PelviDorHostedFragmentView<AffectedVolumesViewModel>
    {
        /// <summary>
        /// Lives from OnCreateView to OnDestroyView; between those it is only shown or hidden,
        /// never rebuilt.
        /// </summary>
        Dialog _depositParcelBusyIndicator;
        protected Dialog DepositParcelBusyIndicator => _depositParcelBusyIndicator;

        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public Dialog CreateProgressDialog()
        {
            View layout = LayoutInflater.From(Activity).Inflate(Resource.Layout.custom_progress_dialog, null);

            var progressView = layout.FindViewById<ProgressBar>(Resource.Id.progressView);
            progressView.SetBackgroundColor(Color.Transparent);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            builder.SetTitle("");
            builder.SetView(layout);
            // Not cancelable, so the back key and outside taps leave it open; the negative button
            // is the user's only way to close it.
            builder.SetCancelable(false);
            builder.SetNegativeButton(TextSource.GetText("Label_Button_Cancel"), ButtonCancelDialogClick);

            var labelDialog = layout.FindViewById<TextView>(Resource.Id.txtCustomProgress);
            // The label is optional in the layout, so its text is set only when it is found.
            if (labelDialog is object)
                labelDialog.Text = TextSource.GetText("Label_item_RequestMailBox");

            var dialog = builder.Create();
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // The dialog is built when the view is created and released when the view is destroyed,
            // so its texts are set at each creation.
            if (_depositParcelBusyIndicator == null)
                _depositParcelBusyIndicator = CreateProgressDialog();

            // The volumes' list takes the adapter that hands a tapped volume to the view model,
            // which deposits it.
            var recyclerView = view.FindViewById<SelectableRecyclerView>(Resource.Id.Recycler);
            if (recyclerView != null)
                recyclerView.Adapter = new AffectedVolumesRecyclerViewAdapter { AffectedVolumesViewModel = TypedViewModel };

            return view;
        }

        public override void OnDestroyView()
        {
            // Dismiss, unlike Hide, releases the dialog's window; nulling the field makes the next
            // OnCreateView build a fresh dialog.
            _depositParcelBusyIndicator?.Dismiss();
            _depositParcelBusyIndicator = null;
            base.OnDestroyView();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Only changes of DepositParcelBusyMessage affect the dialog.
            if (e.PropertyName == nameof(CourierBaseViewModel.DepositParcelBusyMessage))
            {
                // Nothing is shown or hidden while the activity is finishing.
                if (!Activity.IsFinishing)
                {
                    // Any message other than the empty string shows the dialog; the empty string
                    // hides it, and Hide keeps it ready for the next Show.
                    if (DepositParcelBusyIndicator != null && TypedViewModel.DepositParcelBusyMessage != string.Empty)
                        DepositParcelBusyIndicator.Show();
                    else
                        DepositParcelBusyIndicator?.Hide();
                }
            }
        }

        void ButtonCancelDialogClick(object sender, EventArgs e)
        {
            // Only asks the view model to cancel; the AlertDialog button closes the dialog on its
            // own.
            TypedViewModel.CancelDepositParcel();
        }
    }
}
