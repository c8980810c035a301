/*
 * Receives Firebase push messages and, after making sure the MvvmCross app and its business logic
 * are running, routes each message one of two ways. Messages flagged IsG3Notification pass their
 * notif_content payload to the current HostView, when the profile allows inbox notifications. All
 * other messages carry device, franchise, notification, type and user ids that trigger a forced
 * synchronization. New Firebase tokens are stored in preferences, and a read-all broadcast is
 * forwarded to the push notification builder service.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Firebase.Messaging;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;
using Plugin.CurrentActivity;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Droid.Push
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT", "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class AlvivoFirebaseMessagingService : FirebaseMessagingService
    {
        #region Properties

        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
        protected IPushNotificationsBuilderService NotificationsBuilderService => Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();

        // The data key whose presence and boolean text select the G3 path; JSON_CONTENT names the
        // key that holds that path's payload.
        private const string JSON_IS_G3_NOTIFICATION = "IsG3Notification";

        #endregion

        #region Logger Constants

        private const string TAG = "AlvivoFirebaseMsgService";
        private const string JSON_CONTENT = "notif_content";

        #endregion

        #region Event Implementation

        public override void OnMessageReceived(RemoteMessage message)
        {
            // The async handler runs on a pool thread and is waited on, so this callback does not
            // return until the message has been handled.
            Task.Run(() => HandleMessageAsync(message)).Wait();
        }

        private async Task HandleMessageAsync(RemoteMessage message)
        {
            try
            {
                var notificationManager = (NotificationManager)ApplicationContext.GetSystemService(Context.NotificationService);
                // Every notification this app is showing is cleared before each incoming message
                // is processed.
                notificationManager.CancelAll();

                #region Validar si existe una instancia

                // If the container is missing or cannot yet resolve the configuration loader, the
                // app is not set up in this process. Setup is then initialized, and the business
                // logic is started and logged in through the Web API before any service below is
                // resolved.
                if (Mvx.IoCProvider == null || !Mvx.IoCProvider.CanResolve<IConfigurationServiceLoader>())
                {
                    var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
                    setup.EnsureInitialized();

                    var androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                    var businessLogicBootstrapper = Mvx.IoCProvider.Resolve<IBusinessLogicBootstrapper>();
                    businessLogicBootstrapper.SetInitializationMode(AppInitializeModeEnum.WebApi);

                    await businessLogicBootstrapper.StartupBusinessLogicAndLoginAsync();
                }

                #endregion

                // A missing key means false. A present key must hold text that Convert.ToBoolean
                // accepts, such as "true" or "False"; anything else throws FormatException into
                // the catch below.
                bool isG3Notification = (message.Data.ContainsKey(JSON_IS_G3_NOTIFICATION)) ? Convert.ToBoolean(message.Data[JSON_IS_G3_NOTIFICATION]) : false;

                if (isG3Notification)
                {
                    var profile = await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>().LoadAndGetInstanceAsync();
                    // The G3 payload is processed only when the PushNotificationsInboxNotification
                    // profile parameter is on.
                    if (await profile.GetParamValueAsync(ProfileParameterEnum.PushNotificationsInboxNotification))
                    {
                        // The top activity is cast directly to HostView, so another activity type
                        // throws InvalidCastException, which is logged. When there is no activity,
                        // the payload is skipped.
                        var currentActivity = (HostView)Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
                        if (currentActivity != null) await currentActivity?.ProcessG3NotificationAsync(message.Data[JSON_CONTENT]);
                    }
                }
                else 
                {
                    // All five keys must be present; a missing one makes the indexer throw, the
                    // error is only logged, and no synchronization happens.
                    var deviceID = message.Data["DeviceID"];
                    var franchiseID = message.Data["FranchiseID"];
                    var notificationID = message.Data["Id"];
                    var type = message.Data["Type"];
                    var userID = message.Data["UserID"];
                    await NotificationsBuilderService.ForceSynchronizationAsync(deviceID, franchiseID, notificationID, type, userID);
                }                
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception);
            }
        }

        public override void OnNewToken(string p0)
        {
            //Saving the new token on the preferences
            base.OnNewToken(p0);
            // Stored under BusinessConstants.FirebaseIdPreferencesKey, replacing any earlier
            // token.
            Xamarin.Essentials.Preferences.Set(BusinessConstants.FirebaseIdPreferencesKey, p0);
        }

        #endregion
    }

    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "com.ALVIVO.SWIPE" })]
    public class NotificationSwipeReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
        }
    }

    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { "com.ALVIVO.READALL" })]
    public class NotificationReadAllReceiver : BroadcastReceiver
    {
        protected IPushNotificationsBuilderService NotificationsBuilderService => Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();

        public override void OnReceive(Context context, Intent intent)
        {
            // Each read-all broadcast is passed to the builder service resolved from the container
            // at that moment.
            NotificationsBuilderService.OnPushNotificationActionReadAllClickAsync();
        }
    }
}
