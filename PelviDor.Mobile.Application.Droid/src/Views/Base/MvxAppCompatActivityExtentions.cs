/*
 * Shows an app update prompt built from localized texts and blocks the calling thread until the
 * user decides, returning the choice in a NotificationUpdateResultMessage. The dialog is created
 * and shown through RunOnUiThread, and its button handlers signal an AutoResetEvent that the
 * caller waits on. The method must therefore run off the UI thread. Called on the UI thread, the
 * wait would block the very thread that has to handle the button clicks.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Business.Logic.Notifications;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Localization;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using System.Threading;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public static class MvxAppCompatActivityExtentions
    {
        public static async Task<NotificationUpdateResultMessage> OnUpdateApp(
            this MvxAppCompatActivity mvxAppCompatActivity, 
            ITextLanguageBinder textSource,  
            NotificationUpdateMessage arg)
        {
            var resultMsg = new NotificationUpdateResultMessage();
            // Starts unsignalled; only the Update and No thanks handlers set it, which releases
            // the WaitOne below.
            var resetEvent = new AutoResetEvent(false);

            AlertDialog.Builder builder = new AlertDialog.Builder(mvxAppCompatActivity);
            var inflater = mvxAppCompatActivity.LayoutInflater;
            var dialogTitle = inflater.Inflate(Resource.Layout.DialogTitle, null);
            TextView tvTitle = dialogTitle.FindViewById<TextView>(Resource.Id.label_1);
            if (tvTitle != null)
            {
                tvTitle.Text = textSource.GetText("Label_Message_OptionalUpdateTitle");
            }

            builder.SetCustomTitle(dialogTitle);

            if (arg.IsOptional)
            {
                builder.SetMessage(string.Format(textSource.GetText("Label_Message_OptionalUpdate"), arg.ShortVersion));                
            } 
            else
            {
                builder.SetMessage(string.Format(textSource.GetText("Label_Message_Update"), arg.ShortVersion));
            }

            // A mandatory update is not cancelable and gets no negative button, so pressing Update
            // is the only way to release the wait.
            builder.SetCancelable(arg.IsOptional);

            // Buttons get null listeners here and real Click handlers after Show. A handler
            // attached directly to a shown button replaces the default dismiss-on-click, which is
            // what lets See notes keep the dialog open.
            builder.SetPositiveButton(textSource.GetText("Label_item_update"), (EventHandler<DialogClickEventArgs>)null);                

            if (arg.IsOptional)
            {
                builder.SetNegativeButton(textSource.GetText("Label_item_NoThankYou"), (EventHandler<DialogClickEventArgs>)null);                
            }

            builder.SetNeutralButton(textSource.GetText("Label_item_SeeNotes"), (EventHandler<DialogClickEventArgs>)null);

            mvxAppCompatActivity.RunOnUiThread(() =>
            {
                var dialog = builder.Create();
                dialog.Show();

                // AlertDialog returns its buttons only after Show, which is why the handlers are
                // wired inside this block rather than on the builder.
                var yesButton = dialog.GetButton((int)DialogButtonType.Positive);
                Button noButton = null;
                if(arg.IsOptional)
                {
                    noButton = dialog.GetButton((int)DialogButtonType.Negative);
                }
                Button neutralButton = dialog.GetButton((int)DialogButtonType.Neutral);

                yesButton.Click += (sender, args) =>
                {
                    resultMsg.ExecuteUpdate = true;
                    dialog.Dismiss();
                    resetEvent.Set();
                };

                if (arg.IsOptional) 
                { 
                    noButton.Click += (sender, args) =>
                    {
                        resultMsg.ExecuteUpdate = false;
                        dialog.Dismiss();
                        resetEvent.Set();
                    };
                }

                neutralButton.Click += (sender, args) =>
                {
                    // Opens the release notes URL without dismissing or signalling, so the caller
                    // keeps waiting for a real choice.
                    _ = Browser.OpenAsync(arg.VersionInfoURL);
                };
            });                        

            // resultMsg is read only after a handler on the UI thread has written ExecuteUpdate
            // and signalled the event.
            resetEvent.WaitOne();

            return resultMsg;
        }
    }
}
