/*
 * Runs the main host activity that presents child view models and turns notification taps into
 * in-app actions. Intents carrying g3 content, push content, a read-all action or a delete extra
 * arrive either in OnCreate, which acts on them directly, or in OnNewIntent, which only stores
 * them in public fields for OnResume to act on, since a single-top activity receives later intents
 * there. OnResume and OnPause register and unregister the swipe and read-all broadcast receivers
 * around each foreground period. ProcessG3NotificationAsync posts a system notification in the
 * background, whose tap comes back through these same paths, and shows the content directly in the
 * foreground. Exported methods let UI tests feed barcodes and photos to the hosted view model.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Messages;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Application.Core.Services.Notifications;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Photos;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Droid.Push;
using Java.Interop;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// Host activity with child view model presentation.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden,
        ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class HostView : PelviDorActivityView<HostViewModel>
    {
        private const string TAG = "AlvivoFirebaseMsgService";
        /// <summary>
        /// Notification channel id for g3 notifications, created on API 26 and later by
        /// CreateG3NotificationChannel and used by PublishG3Notification.
        /// </summary>
        private const string CHANNEL_ID = "location_g3notification";
        /// <summary>
        /// Intent extra holding g3 content. OnCreate and OnNewIntent read it, and
        /// PublishG3Notification writes it, so a notification tap carries the content back to this
        /// activity.
        /// </summary>
        private const string CONTENT_KEY = "content";
        private const string JSON_CONTENT = "notif_content";
        private const string JSON_IS_G3_NOTIFICATION = "IsG3Notification";
        private const string NOTIFICATION_TITLE = "PelviDor";
        /// <summary>
        /// Fixed id, so a newer g3 notification replaces the earlier one instead of stacking. It
        /// differs from the push id 2000, so cancelling one leaves the other.
        /// </summary>
        private const int NOTIFICATION_ID = 1000;

        private const string PUSH_NOTIFICATION_TAG = "AlvivoPushFirebaseMsgService";
        private const string PUSH_NOTIFICATION_CHANNEL_ID = "location_pushnotification";
        private const string PUSH_NOTIFICATION_CONTENT_KEY = "pushcontent";
        private const string PUSH_NOTIFICATION_NOTIFICATION_TITLE = "PelviDor";
        private const int PUSH_NOTIFICATION_NOTIFICATION_ID = 2000;
        /// <summary>
        /// An intent with this action triggers the read-all handling once, either in OnCreate or in
        /// the next OnResume.
        /// </summary>
        private const string ACTION_READ_ALL = "readall";
        /// <summary>
        /// The presence of this extra, whatever its value, makes OnNewIntent only clear the push
        /// counters.
        /// </summary>
        private const string DELETE_PUSH_NOTIFICATION__KEY = "pushdelete";
        /// <summary>
        /// Broadcast actions the two receivers are registered for in OnResume.
        /// </summary>
        private const string BROADCAST_RECEIVER_SWIPE = "com.ALVIVO.SWIPE";
        private const string BROADCAST_RECEIVER_READ_ALL = "com.ALVIVO.READALL";

        /// <summary>
        /// These three fields carry work from OnNewIntent to OnResume. An empty string or false
        /// means nothing is pending, and each is cleared once handled.
        /// </summary>
        public string G3NotificationContent = "";
        public string PushNotificationContent = "";
        public bool ReadAllInfo = false;

        public NotificationSwipeReceiver NotificationSwipeReceiver;
        public NotificationReadAllReceiver NotificationReadAllReceiver;

        private INotificationService _notificationManager;

        /// <summary>
        /// Resolved from the IoC container on first use and cached; the two properties below
        /// resolve again on every access.
        /// </summary>
        protected INotificationService NotificationManager => _notificationManager ??= Mvx.IoCProvider.Resolve<INotificationService>();
        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
        public IPushNotificationsBuilderService PushNotificationsBuilderService => Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();

        /// <summary>
        /// On create.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);

            // Created before the first await; OnResume registers these receivers,
            // so they must exist before the first resume.
            NotificationSwipeReceiver = new NotificationSwipeReceiver();
            NotificationReadAllReceiver = new NotificationReadAllReceiver();

            //Push notifications for g3 app
            string content = "";
            if (Intent.Extras != null && Intent.Extras.ContainsKey(CONTENT_KEY))
            {
                content = Intent.Extras.GetString(CONTENT_KEY, "");
            }

            // g3 content takes precedence: when it is present, push content in the same intent is
            // ignored.
            if (!string.IsNullOrEmpty(content))
            {
                await TypedViewModel.ShowG3NotificationAsync(content);
            }

            //Push notifications for PelviDor app
            else if (Intent.Extras != null && Intent.Extras.ContainsKey(PUSH_NOTIFICATION_CONTENT_KEY))
            {
                var pushNotificationContent = Intent.Extras.GetString(PUSH_NOTIFICATION_CONTENT_KEY, "");

                if (!string.IsNullOrEmpty(pushNotificationContent))
                {
                    //Process notification from delivery or icon with contracts
                    await OnPushNotificationClickAsync(pushNotificationContent);
                }
            }

            // Read-all is checked whichever notification branch ran above.
            ReadAllInfo = ACTION_READ_ALL == Intent.Action;
            if (ReadAllInfo)
            {
                // Not awaited, so the read-all work overlaps with the rest of OnCreate; the flag
                // is cleared so OnResume does not run it again.
                ReadAllInfo = false;
                OnPushNotificationReadAllActionClickAsync();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Replaces the stored intent, so the Intent reads below and any later Intent access
            // see the new intent rather than the one that launched the activity.
            Intent = intent;

            //Push notifications for g3 app
            string content = "";
            if (intent.Extras != null && intent.Extras.ContainsKey(CONTENT_KEY))
            {
                content = intent.Extras.GetString(CONTENT_KEY, "");
            }

            if (!string.IsNullOrEmpty(content))
            {
                // Only stored here; OnResume, which Android calls after OnNewIntent, shows it.
                G3NotificationContent = content;
            }
            else
            {
                // Set before the delete check, so an intent with both the read-all action and the
                // delete extra still runs read-all on resume.
                ReadAllInfo = ACTION_READ_ALL == Intent.Action;

                if (Intent.Extras != null && Intent.Extras.ContainsKey(DELETE_PUSH_NOTIFICATION__KEY))
                {
                    PushNotificationsBuilderService.ClearCounters();
                    // A delete intent does not go on to store push content.
                    return;
                }

                //Push notifications for PelviDor app
                if (Intent.Extras != null && Intent.Extras.ContainsKey(PUSH_NOTIFICATION_CONTENT_KEY))
                {
                    var pushNotificationContent = intent.Extras.GetString(PUSH_NOTIFICATION_CONTENT_KEY, "");
                    PushNotificationContent = pushNotificationContent;
                }
            }
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Registered on every resume and unregistered in OnPause, so the receivers are active
            // only while the activity is in the foreground.
            RegisterReceiver(NotificationSwipeReceiver, new IntentFilter(BROADCAST_RECEIVER_SWIPE));
            RegisterReceiver(NotificationReadAllReceiver, new IntentFilter(BROADCAST_RECEIVER_READ_ALL));

            string content = G3NotificationContent;
            if (!string.IsNullOrEmpty(G3NotificationContent))
            {
                // In notification or execution contexts the user is asked to confirm before the g3
                // content is shown over the current screen.
                if (TypedViewModel.IsNotificationViewModelContext() || TypedViewModel.IsExecutionContext())
                {
                    if (!await this.ShowGenericQuestionDialogAsync("", TextSource.GetText("Message_Question_ConfirmLooseCaptureChanges"),
                        TextSource.GetText("Label_Button_Yes"), TextSource.GetText("Label_Button_No")))
                    {
                        // On No the content stays in G3NotificationContent, so the question is
                        // asked again on the next resume. Read-all handling is also skipped for
                        // this resume.
                        return;
                    }
                }

                // Not awaited; the field is cleared right away so a later resume does not show the
                // content again.
                TypedViewModel.ShowG3NotificationFromPushNotificationAsync(content);
                G3NotificationContent = string.Empty;
            }
            else
            {
                string pushNotificationContent = PushNotificationContent;
                if (!string.IsNullOrEmpty(PushNotificationContent))
                {
                    await OnPushNotificationClickAsync(pushNotificationContent);
                }

                // The push notification (id 2000) is cancelled on every resume without g3 content,
                // whether or not push content was pending.
                var notificationManager = NotificationManagerCompat.From(Application.ApplicationContext);
                notificationManager.Cancel(PUSH_NOTIFICATION_NOTIFICATION_ID);

                PushNotificationContent = string.Empty;
            }

            // Also runs after the g3 branch. ReadAllInfo is reset first, so the work runs once
            // per read-all intent.
            if (ReadAllInfo)
            {
                ReadAllInfo = false;
                await OnPushNotificationReadAllActionClickAsync();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Exceptions are ignored, for example when a receiver is not registered because
            // OnResume did not run.
            try
            {
                UnregisterReceiver(NotificationSwipeReceiver);
                UnregisterReceiver(NotificationReadAllReceiver);
            }
            catch (Exception)
            {
            }
        }

        public async Task ProcessG3NotificationAsync(string content)
        {
            // GetMyMemoryState fills processInfo with this process's importance.
            ActivityManager.RunningAppProcessInfo processInfo  = new ActivityManager.RunningAppProcessInfo();;
            ActivityManager.GetMyMemoryState(processInfo);

            // Outside the foreground the content goes into a system notification whose tap
            // re-enters through OnCreate or OnNewIntent. In the foreground it is shown at once.
            if (processInfo.Importance != Importance.Foreground)
            {
                CreateG3NotificationChannel();

                PublishG3Notification(content);
            }
            else
            {
                await TypedViewModel.ShowG3NotificationAsync(content);
            }
        }

        private void PublishG3Notification(string content)
        {
            string message = "";

            // When deserialization yields null, the notification is posted with empty text.
            NotificationContent notif_content = JsonConvert.DeserializeObject<NotificationContent>(content);
            if (notif_content != null)
            {
                message = notif_content.capturenotifmessage;
            }

            Intent intent = new Intent(this, typeof(HostView));
            // SingleTop delivers the tap to a running instance through OnNewIntent instead of
            // starting a second one.
            intent.AddFlags(ActivityFlags.SingleTop);
            intent.PutExtra(CONTENT_KEY, content);

            // Request code 0 with UpdateCurrent reuses one pending intent and replaces its extras,
            // so a tap carries the content of the most recent notification.
            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.ApplicationContext, 0,
                                                          intent, PendingIntentFlags.UpdateCurrent);


            // The large-icon bitmap is disposed once the notification has been built and posted.
            using (Bitmap bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.notify_android))
            {
                NotificationCompat.Builder notificationBuilder =
                    new NotificationCompat.Builder(this, CHANNEL_ID)
                        .SetSmallIcon(Resource.Drawable.mail)
                        .SetLargeIcon(bitmap)
                        .SetAutoCancel(true)
                        .SetCategory("msg")
                        .SetPriority(NotificationCompat.PriorityDefault)
                        .SetContentIntent(pendingIntent)
                        .SetContentTitle(NOTIFICATION_TITLE)
                        .SetColor(Android.Graphics.Color.ParseColor("#00B0F0"))
                        .SetContentText(message);

                var notificationManager = NotificationManagerCompat.From(this);
                notificationManager.Notify(NOTIFICATION_ID, notificationBuilder.Build());
            }
        }

        private void CreateG3NotificationChannel()
        {
            // Notification channels exist only from API level 26; on earlier versions the
            // builder's channel id is ignored.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            string name = "PelviDor";
            string description = "Channel for g3 notification";
            var channel = new NotificationChannel(CHANNEL_ID, name, NotificationImportance.Default)
            {
                Description = description,
            };

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            // Called before every publish; creating a channel whose id already exists does not add
            // a second channel.
            notificationManager.CreateNotificationChannel(channel);
        }

        private async Task OnPushNotificationClickAsync(string pushNotificationContent)
        {
            await TypedViewModel.OnPushNotificationClickAsync(pushNotificationContent);
            // Both pending contents are cleared afterwards, so OnResume does not replay a
            // notification that was just handled.
            PushNotificationContent = string.Empty;
            G3NotificationContent = string.Empty;
        }

        public async Task OnPushNotificationReadAllActionClickAsync()
        {
            await TypedViewModel.OnPushNotificationActionReadAllClickAsync();
            // After the view model marks everything read, the push notification is cancelled,
            // services-changed and tasks-changed messages are published, and pending contents are
            // dropped.
            var notificationManager = NotificationManagerCompat.From(Application.ApplicationContext);
            notificationManager.Cancel(PUSH_NOTIFICATION_NOTIFICATION_ID);

            await NotificationManager.DelayedPublishAsync(new NotificationServicesChangedMessage(this));
            await NotificationManager.DelayedPublishAsync(new NotificationTasksChangedMessage(this));

            PushNotificationContent = string.Empty;
            G3NotificationContent = string.Empty;
        }

        /// <summary>
        /// Exported under this Java name so UI tests can call it to simulate a scan. The value is
        /// shown in a toast and then passed to BarcodeRead.
        /// </summary>
        [Export("UITestBackdoorScan")]
        public void UITestBackdoorScan(string value)
        {
            Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            this.ShowToast(value, ToastLength.Long);

            BarcodeRead(value);
        }

        [Export("UITestBackdoorTakePhoto")]
        public void UITestBackdoorTakePhoto()
        {
            try
            {
                this.ShowToast("Foto", ToastLength.Long);
                TakePhoto();
            }
            catch (Exception e)
            {
                // Errors are logged rather than rethrown, so a failed test photo does not
                // propagate to the caller; the logging call is not awaited.
                LoggingManager.Instance.ErrorAsync(e);
            }
        }

        /// <summary>
        /// Performs the take photo process.
        /// </summary>
        public void TakePhoto()
        {
            // Checks the hosted view model's type in order and calls the first match. Photo and
            // signature models receive the test image bytes, the others run their own capture, and
            // any other type is ignored.
            if (ViewModel.HostedViewModel is PhotoBaseViewModel)
            {
                ((PhotoBaseViewModel)ViewModel.HostedViewModel).UITestOnTakePhoto(CreateUITestImage());
                return;
            }

            if (ViewModel.HostedViewModel is SignatureViewModel)
            {
                ((SignatureViewModel)ViewModel.HostedViewModel).UItestCapturePhoto(CreateUITestImage());
                return;
            }

            if (ViewModel.HostedViewModel is ManifestDeliveriesViewModel)
            {
                ((ManifestDeliveriesViewModel)ViewModel.HostedViewModel).UITestTakePhoto();
                return;
            }

            if (ViewModel.HostedViewModel is PhotoFreeCaptureViewModel)
            {
                ((PhotoFreeCaptureViewModel)ViewModel.HostedViewModel).TakePhoto();
                return;
            }

            if (ViewModel.HostedViewModel is PhotoSequencialCaptureViewModel)
            {
                ((PhotoSequencialCaptureViewModel)ViewModel.HostedViewModel).TakePhoto();
                return;
            }

            if (ViewModel.HostedViewModel is AnomalyViewModel)
            {
                ((AnomalyViewModel)ViewModel.HostedViewModel).OnTakePhoto(); ;
                return;
            }

            return;
        }

        /// <summary>
        /// Performs the scanner barcode read process.
        /// </summary>
        public void BarcodeRead(string barcode)
        {
            if (ViewModel.HostedViewModel != null)
            {
                ScanResult result;
                // Every simulated scan is reported as a camera read with symbology OTHER, whatever
                // the barcode content.
                result = new ScanResult(barcode, ScannerSourceEnum.Camera, SymbologyEnum.OTHER);

                NotificationScannerReadResultMessage selfMsg = new NotificationScannerReadResultMessage(this, result);
                // The handler's task is not awaited; when no view model is hosted, nothing
                // happens.
                var task = ViewModel.HostedViewModel.OnBarcodeResultAsync(selfMsg);
            }
        }

        /// <summary>
        /// Creates the ui test image.
        /// </summary>
        /// <returns></returns>
        public byte[] CreateUITestImage()
        {
            byte[] imageContent;

            using (var bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.no_photos_found) as Bitmap)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // PNG is lossless, so Android ignores the quality argument 0 and keeps the
                    // full image.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                    imageContent = stream.ToArray();
                }
            }

            return imageContent;
        }

        #region Message subscription

        /// <summary>
        /// The generic, question and custom-answer message subscriptions are turned off for this
        /// activity, while the terminate-application message is subscribed.
        /// </summary>
        public override bool SubscribeGenericMessages { get { return false; } }
        public override bool SubscribeGenericQuestionMessages { get { return false; } }
        public override bool SubscribeQuestionWithCustomAnswerMessages { get { return false; } }
        public override bool SubscribeTerminateApplicationMessage { get { return true; } }

        #endregion
    }
}
