/*
 * A portrait-only activity that hosts the simple host view model, sets up the toolbar once the
 * base view exists, and maps page and image names to resource ids by name. When the
 * notification-server channel changes in the default context, it finishes and schedules a restart
 * of the app; on a terminate message, it kills its own process after the base handling. Each
 * dialog builder it gets from the base is made non-cancelable. It also adds a blocking selection
 * dialog that a background thread can wait on for the user's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Net;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Java.IO;
using Java.Lang;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Plugins.Bluetooth.Messages;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using static Android.Views.ViewGroup;
using Android.App.Assist;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Droid.Messages;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Process = Android.OS.Process;
using Thread = System.Threading.Thread;
using DialogCancelListenerEx = PelviDor.Mobile.Application.Droid.Controls.Utilities.DialogCancelListener;


namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize)]
    public class SimpleHostView : ALVIVOHostActivityView<SimpleHostViewModel>
    {
        /// <summary>
        /// Null when the layout has no toolbar; SetTitle uses it without a check, so it needs a
        /// toolbar to be present.
        /// </summary>
        public Toolbar Toolbar { get; protected set; }

        protected override void GetAndSetBaseView()
        {
            base.GetAndSetBaseView();
            // Runs after the base has set the content view, because FindViewById can only find the
            // toolbar once the layout is in place.
            InitializeToolbar();
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationServerChannelChangedMessage>(OnNotificationServerChannelChangedMessage, "DEFAULT");
        }

        private Task OnNotificationServerChannelChangedMessage(NotificationServerChannelChangedMessage msg)
        {
            Finish();
            return RestartAppAsync(ApplicationContext);
        }

        protected override FieldInfo GetPageViewFieldInfo(string pageName)
        {
            // Looks up the public static field named after the page on the generated layout class,
            // and gives null when no layout has that name.
            return typeof(Resource.Layout).GetField(pageName);
        }

        protected override int GetResourceIdFromImageId(string imageId)
        {
            // Resolves a drawable by name in this package; Android returns 0 when no drawable has
            // that name.
            return Resources.GetIdentifier(imageId, "drawable", ApplicationContext.PackageName);
        }

        protected virtual void InitializeToolbar()
        {
            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                SupportActionBar.SetHomeButtonEnabled(false);
            }
        }

        public override void OnBackPressed()
        {
            // Never calls the base handler, so the default finish does not happen here, and
            // leaving is left to the view model's back command.
            TypedViewModel.BackCommand.Execute(null);
        }

        public void SetTitle(string title)
        {
            Toolbar.Title = title;
        }

        public void SetHomeButtonConfiguration(bool visible)
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(visible);
            SupportActionBar.SetHomeButtonEnabled(visible);
        }

        protected override async Task OnNotificationTerminateApplicationMessageAsync(NotificationTerminateApplicationMessage message)
        {
            await base.OnNotificationTerminateApplicationMessageAsync(message);
            Process.KillProcess(Process.MyPid());
        }

        private async Task RestartAppAsync(Context context)
        {
            try
            {
                if (context == null)
                {
                    await LoggingManager.Instance.InfoAsync("Was not able to restart application, Context null");
                    return;
                }

                var packageManager = context.PackageManager;
                if (packageManager == null)
                {
                    await LoggingManager.Instance.InfoAsync("Was not able to restart application, PackageManager null");
                    return;
                }

                var intent = packageManager.GetLaunchIntentForPackage(context.PackageName);
                if (intent == null)
                {
                    await LoggingManager.Instance.InfoAsync("Was not able to restart application, StartActivity null");
                    return;
                }

                // ClearTop makes the launch activity replace any activities above it when the new
                // start arrives.
                intent.AddFlags(ActivityFlags.ClearTop);
                // CancelCurrent drops any pending intent already registered with this request
                // code, so repeated restarts schedule just one launch.
                var pendingIntent = PendingIntent.GetActivity(context, 223344, intent, PendingIntentFlags.CancelCurrent);
                var mgr = (AlarmManager)context.GetSystemService(Context.AlarmService);
                // The alarm fires on wall-clock time 100 ms from now; by then the next line has
                // killed this process, so the launch starts in a new process.
                mgr.Set(AlarmType.Rtc, JavaSystem.CurrentTimeMillis() + 100, pendingIntent);
                Process.KillProcess(Process.MyPid());
            }
            catch (Java.Lang.Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, "Was not able to restart application");
            }
        }

        protected virtual int ShowBlockingSimpleSelectionDialogEx(string title, IList<string> options, int indexIfCancel = -1)
        {
            // The call blocks until the user picks or cancels, so it must not run on the UI
            // thread: the dialog is shown through RunOnUiThread, and waiting on that thread would
            // stop the dialog from ever appearing.
            if (!Thread.CurrentThread.IsBackground)
            {
                throw new UnauthorizedAccessException("Method ShowSimpleSelectionDialogSync has to run in a background thread.");
            }

            if (IsFinishing)
            {                                 
                throw new UnauthorizedAccessException("Method ShowSimpleSelectionDialogSync is being called in a view that is finishing (probably as allready been destroyed).");
            }

            var resetEvent = new AutoResetEvent(false);
            // Stays at indexIfCancel (default -1) unless an item click overwrites it; for example,
            // tapping the third item returns 2.
            var selectedIndex = indexIfCancel;
            AlertDialog.Builder bss = CreateSimpleSelectionDialog(title);
            // This is set after CreateSimpleSelectionDialog, whose override turns cancelling off,
            // so this dialog alone can be dismissed, and a dismissal returns indexIfCancel.
            bss.SetCancelable(true);

            if (bss != null)
            {
                bss.SetItems((from o in options select o).ToArray(), (sender, args) =>
                {
                    selectedIndex = args.Which;
                    resetEvent.Set();
                });

                // The cancel listener gets the same event, so a dismissal also releases the
                // waiting thread.
                bss.SetOnCancelListener(new DialogCancelListenerEx(resetEvent));
                RunOnUiThread(() => bss.Show());

                resetEvent.WaitOne();

                if (bss != null)
                {
                    bss.Dispose();
                    bss = null;
                }
            }

            return selectedIndex;
        }

        protected override AlertDialog.Builder CreateSimpleSelectionDialog(string title)
        {
            var dialogBuilder = base.CreateSimpleSelectionDialog(title);
            // Each of these overrides makes the base dialog non-cancelable, so pressing back or
            // touching outside the dialog does not close it.
            dialogBuilder.SetCancelable(false);
            return dialogBuilder;
        }

        protected override AlertDialog.Builder CreateGenericQuestionDialog(string title, string message)
        {
            var dialogBuilder = base.CreateGenericQuestionDialog(title, message);
            dialogBuilder.SetCancelable(false);
            return dialogBuilder; 
        }

        protected override AlertDialog.Builder CreateMessageBox(string message, NotificationSeverityEnum severity)
        {
            var dialogBuilder = base.CreateMessageBox(message, severity);
            dialogBuilder.SetCancelable(false);
            return dialogBuilder; 
        }
    }
}
