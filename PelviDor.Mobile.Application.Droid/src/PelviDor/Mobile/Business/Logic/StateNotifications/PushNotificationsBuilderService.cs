/*
 * Keeps seven per-category counters as numeric strings: new and late pickings, deliveries and
 * tasks, plus messages. It turns them into one Android notification. The counters are filled
 * either directly by UpdateCounterAsync or by querying the shared service and message lists. Each
 * of these paths then checks the ShowViewWithNotifications parameter, and when it is true
 * SendNotification builds a per-category list and an "N new, M late" headline.
 * ProcessPushNotification then ensures the channel exists and posts under one fixed id, so every
 * post replaces the last. OnPushNotificationActionReadAllClickAsync marks all services, tasks and
 * internal messages read, resets the counters, cancels the notification and publishes change
 * messages.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;

using PelviDor.Mobile.Application.Droid.Views;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace PelviDor.Mobile.Business.Logic.StateNotifications
{
    /// <summary>
    /// It manages notifications.
    /// </summary>
    public class PushNotificationsBuilderService : IPushNotificationsBuilderService
    {
        #region attributes

        private const string TAG = "AlvivoFirebaseMsgService";
        private const string CHANNEL_ID = "location_g3notification";
        private const string CONTENT_KEY = "content";
        private const string JSON_CONTENT = "notif_content";
        private const string JSON_IS_G3_NOTIFICATION = "IsG3Notification";
        private const string NOTIFICATION_TITLE = "PelviDor";
        private const int NOTIFICATION_ID = 1000;

        private const string PUSH_NOTIFICATION_TAG = "AlvivoPushFirebaseMsgService";
        /// <summary>
        /// The notification builder and CreatePushNotificationChannel both use this id. On Oreo and
        /// later they must match, or the posted notification is not shown.
        /// </summary>
        private const string PUSH_NOTIFICATION_CHANNEL_ID = "location_pushnotification";
        private const string PUSH_NOTIFICATION_CONTENT_KEY = "pushcontent";
        private const string PUSH_NOTIFICATION_NOTIFICATION_TITLE = "PelviDor";
        /// <summary>
        /// A fixed id means each Notify replaces the previous notification, and Cancel with the
        /// same id removes it.
        /// </summary>
        private const int PUSH_NOTIFICATION_NOTIFICATION_ID = 2000;

        /// <summary>
        /// Value put under the "action" extra of the swipe-delete broadcast.
        /// </summary>
        private const string ACTION_READ_ALL = "readall";
        private const string DELETE_PUSH_NOTIFICATION__KEY = "pushdelete";

        /// <summary>
        /// Action strings of the two broadcast intents. Only a receiver registered for these exact
        /// strings gets the swipe and Read all events.
        /// </summary>
        private const string BROADCAST_RECEIVER_SWIPE = "com.ALVIVO.SWIPE";
        private const string BROADCAST_RECEIVER_READ_ALL = "com.ALVIVO.READALL";

        #endregion

        #region properties

        /// <summary>
        /// Each dependency is resolved from the MvvmCross container on first access and then
        /// cached, so construction does not require them to be registered yet.
        /// </summary>
        private INotificationService _notificationService;
        protected INotificationService NotificationService =>
            _notificationService ??= Mvx.IoCProvider.Resolve<INotificationService>();

        private ITextLanguageBinder _textSource;
        protected ITextLanguageBinder TextSource =>
            _textSource ??= Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        private ILoggedUser _loggedUser;
        protected ILoggedUser LoggedUser =>
            _loggedUser ??= Mvx.IoCProvider.Resolve<ILoggedUser>();

        private IDevice _device;
        protected IDevice Device =>
            _device ??= Mvx.IoCProvider.Resolve<IDevice>();

        private IAsyncLoadableFactory<IParametersManager> _parametersManagerFactory;
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory =>
            _parametersManagerFactory ??= Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>();

        /// <summary>
        /// Context for the application.
        /// </summary>
        protected Context CurrentContext
        {
            // Resolved again on every access. It gives the application context, not an activity,
            // which is why intents here are started from a non-activity context.
            get
            {
                var androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                return androidGlobals.ApplicationContext;
            }
        }

        /// <summary>
        /// Counters are stored as strings and parsed with Convert.ToInt32 wherever they are used. A
        /// null counter parses as 0, while a non-numeric string makes SendNotification throw
        /// FormatException.
        /// </summary>
        public string NewPickingsCount { get; set; }
        public string LatePickingsCount { get; set; }
        public string NewDeliveriesCount { get; set; }
        public string LateDeliveriesCount { get; set; }
        public string NewTasksCount { get; set; }
        public string LateTasksCount { get; set; }
        public string MessagesCount { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Process the notification.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="franchiseID"></param>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="userID"></param>
        public async Task ForceSynchronizationAsync(string deviceID, string franchiseID, string id, string type, string userID)
        {
            var pushNotification = new PushNotification
            {
                DeviceID = deviceID,
                FranchiseID = franchiseID,
                Id = id,
                Type = type,
                UserID = userID
            };

            var synchronization = await Synchronization.Instance;
            await synchronization.HandlePushNotificationAsync(pushNotification);
        }

        /// <summary>
        /// Stores value in one counter and picks a sync type: Service for pickings and deliveries,
        /// Task for tasks and messages. For example, (LATE_TASK, 3) sets LateTasksCount to "3" and
        /// the type to Task. A counter type outside the switch changes no counter and keeps
        /// Service.
        /// </summary>
        public async Task UpdateCounterAsync(NotificationsTypesEnum counterType, int value)
        {
            PushNotificationTypeEnum forceSync = PushNotificationTypeEnum.Service;
            switch (counterType)
            {
                case NotificationsTypesEnum.NEW_PICKING: NewPickingsCount = value.ToString(); forceSync = PushNotificationTypeEnum.Service; break;
                case NotificationsTypesEnum.LATE_PICKING: LatePickingsCount = value.ToString(); forceSync = PushNotificationTypeEnum.Service; break;
                case NotificationsTypesEnum.NEW_DELIVERY: NewDeliveriesCount = value.ToString(); forceSync = PushNotificationTypeEnum.Service; break;
                case NotificationsTypesEnum.LATE_DELIVERY: LateDeliveriesCount = value.ToString(); forceSync = PushNotificationTypeEnum.Service; break;
                case NotificationsTypesEnum.NEW_TASK: NewTasksCount = value.ToString(); forceSync = PushNotificationTypeEnum.Task; break;
                case NotificationsTypesEnum.LATE_TASK: LateTasksCount = value.ToString(); forceSync = PushNotificationTypeEnum.Task; break;
                case NotificationsTypesEnum.NEW_MESSAGE: MessagesCount = value.ToString(); forceSync = PushNotificationTypeEnum.Task; break;
            }

            // LoggedUser.User must already be set. A fresh Guid makes each record's Id unique.
            var pushNotification = new PushNotification
            {
                DeviceID = Device.DeviceId,
                FranchiseID = LoggedUser.User.StoreID,
                Id = Guid.NewGuid().ToString(),
                Type = forceSync.ToString(),
                UserID = LoggedUser.User.UserID
            };

            // The counter is updated even when the parameter is false; only the visible
            // notification is skipped.
            var parameterShowViewActive = await GetNotificationsViewActiveParameter();

            if (parameterShowViewActive)
            {
                SendNotification(pushNotification, false);
            }
        }

        /// <summary>
        /// Parses every counter, adds one localized line per positive counter to notificationResume
        /// and copies that value into notifContent, then builds a headline from the totals.
        /// Example: new pickings "2", late tasks "1" and messages "3" give three lines and the
        /// headline "5 &lt;new&gt;, 1 &lt;late&gt;". Nothing is posted when no counter is positive.
        /// </summary>
        private void SendNotification(PushNotification pushNotification, bool forceSync)
        {
            var notifContent = new PushNotificationCounters();

            var notificationResume = new System.Text.StringBuilder();
            if (Convert.ToInt32(NewPickingsCount) > 0)
            {
                notifContent.NewPickingsCount = Convert.ToInt32(NewPickingsCount);
                notificationResume.AppendLine($"{NewPickingsCount} {TextSource.GetText("Label_item_Notification_NewPicking")}");
                // Writes the parsed number back, so the stored string is in plain integer form.
                NewPickingsCount = notifContent.NewPickingsCount.ToString();
            }
            if (Convert.ToInt32(LatePickingsCount) > 0)
            {
                notifContent.LatePickingsCount = Convert.ToInt32(LatePickingsCount);
                notificationResume.AppendLine($"{LatePickingsCount} {TextSource.GetText("Label_item_Notification_LatePicking")}");
                LatePickingsCount = notifContent.LatePickingsCount.ToString();
            }
            if (Convert.ToInt32(NewDeliveriesCount) > 0)
            {
                notifContent.NewDeliveriesCount = Convert.ToInt32(NewDeliveriesCount);
                notificationResume.AppendLine($"{NewDeliveriesCount} {TextSource.GetText("Label_item_Notification_NewDeliveries")}");
                NewDeliveriesCount = notifContent.NewDeliveriesCount.ToString();
            }
            if (Convert.ToInt32(LateDeliveriesCount) > 0)
            {
                notifContent.LateDeliveriesCount = Convert.ToInt32(LateDeliveriesCount);
                notificationResume.AppendLine($"{LateDeliveriesCount} {TextSource.GetText("Label_item_Notification_LateDeliveries")}");
                LateDeliveriesCount = notifContent.LateDeliveriesCount.ToString();
            }
            if (Convert.ToInt32(NewTasksCount) > 0)
            {
                notifContent.NewTasksCount = Convert.ToInt32(NewTasksCount);
                notificationResume.AppendLine($"{NewTasksCount} {TextSource.GetText("Label_item_Notification_NewTasks")}");
                NewTasksCount = notifContent.NewTasksCount.ToString();
            }
            if (Convert.ToInt32(LateTasksCount) > 0)
            {
                notifContent.LateTasksCount = Convert.ToInt32(LateTasksCount);
                notificationResume.AppendLine($"{LateTasksCount} {TextSource.GetText("Label_item_Notification_LateTasks")}");
            }
            if (Convert.ToInt32(MessagesCount) > 0)
            {
                notifContent.MessagesCount = Convert.ToInt32(MessagesCount);
                notificationResume.AppendLine($"{MessagesCount} {TextSource.GetText("Label_item_Notification_NewMessages")}");
                MessagesCount = notifContent.MessagesCount.ToString();
            }

            // A group's total is computed only if one of its counters is positive. An all-zero
            // group adds neither a number nor text, and a late total above 0 later selects the
            // warning icon.
            int totalCountNews = 0;
            int totalCountLate = 0;
            var notification = new System.Text.StringBuilder();
            if (Convert.ToInt32(NewPickingsCount) > 0 ||
                Convert.ToInt32(NewDeliveriesCount) > 0 ||
                Convert.ToInt32(NewTasksCount) > 0 ||
                Convert.ToInt32(MessagesCount) > 0)
            {
                totalCountNews = Convert.ToInt32(NewPickingsCount) + Convert.ToInt32(NewDeliveriesCount) + Convert.ToInt32(NewTasksCount) + Convert.ToInt32(MessagesCount);
                notification.Append($"{totalCountNews} {TextSource.GetText("Label_item_new")}");
            }
            if (Convert.ToInt32(LatePickingsCount) > 0 ||
                Convert.ToInt32(LateDeliveriesCount) > 0 ||
                Convert.ToInt32(LateTasksCount) > 0)
            {
                // The separator appears only after a new-items part, giving "N new, M late", "N
                // new" or "M late".
                if (totalCountNews > 0)
                {
                    notification.Append($", ");
                }
                totalCountLate = Convert.ToInt32(LatePickingsCount) + Convert.ToInt32(LateDeliveriesCount) + Convert.ToInt32(LateTasksCount);
                notification.Append($"{totalCountLate} {TextSource.GetText("Label_item_late")}");
            }

            if (Convert.ToInt32(NewPickingsCount) > 0 ||
                Convert.ToInt32(LatePickingsCount) > 0 ||
                Convert.ToInt32(NewDeliveriesCount) > 0 ||
                Convert.ToInt32(LateDeliveriesCount) > 0 ||
                Convert.ToInt32(NewTasksCount) > 0 ||
                Convert.ToInt32(LateTasksCount) > 0 ||
                Convert.ToInt32(MessagesCount) > 0)
            {
                // content is the per-category list and resumeText the short headline: the
                // collapsed notification shows the totals and the expanded view shows each
                // category.
                ProcessPushNotification(notificationResume.ToString(), notification.ToString(), totalCountLate > 0, notifContent);
            }
        }

        /// <summary>
        /// Sets every counter except LateDeliveriesCount to "0".
        /// </summary>
        public void ClearCounters()
        {
            LatePickingsCount = "0";
            LateTasksCount = "0";
            MessagesCount = "0";
            NewDeliveriesCount = "0";
            NewPickingsCount = "0";
            NewTasksCount = "0";
        }

        /// <summary>
        /// Refreshes unread tasks, unread internal messages and overdue tasks from the shared
        /// MessagesList. The notification then shows all seven counters, so the service counters
        /// keep whatever values earlier updates left.
        /// </summary>
        public async Task UpdateTasksUnreadCounterAsync()
        {
            var messagesList = await MessagesList.Instance;
            NewTasksCount = (await messagesList.GetUnreadTasksCountAsync(MessageTypeEnum.Task)).ToString();
            MessagesCount = (await messagesList.GetUnreadCountAsync(MessageTypeEnum.InternalNotif)).ToString();

            var pushNotification = new PushNotification
            {
                DeviceID = Device.DeviceId,
                FranchiseID = LoggedUser.User.StoreID,
                Id = Guid.NewGuid().ToString(),
                Type = PushNotificationTypeEnum.Task.ToString(),
                UserID = LoggedUser.User.UserID
            };

            LateTasksCount = (await messagesList.GetCountOverdueTasksAsync()).ToString();

            var parameterShowViewActive = await GetNotificationsViewActiveParameter();

            if (parameterShowViewActive)
            {
                SendNotification(pushNotification, false);
            }
        }

        /// <summary>
        /// Recomputes only new deliveries and new customer pickups from AllServices. Late picking
        /// and late delivery counters keep their last values in the notification.
        /// </summary>
        public async Task UpdateServicesUnreadCounterAsync()
        {
            var allServicesList = await AllServices.Instance;
            NewDeliveriesCount = allServicesList.GetUnreadServicesTypeCounter(ServiceTypeEnum.Delivery, true).ToString();
            NewPickingsCount = allServicesList.GetUnreadServicesTypeCounter(ServiceTypeEnum.CustomerPickup, true).ToString();

            var pushNotification = new PushNotification
            {
                DeviceID = Device.DeviceId,
                FranchiseID = LoggedUser.User.StoreID,
                Id = Guid.NewGuid().ToString(),
                Type = PushNotificationTypeEnum.Service.ToString(),
                UserID = LoggedUser.User.UserID
            };

            var parameterShowViewActive = await GetNotificationsViewActiveParameter();

            if (parameterShowViewActive)
            {
                SendNotification(pushNotification, false);
            }
        }

        /// <summary>
        /// Creates the channel before every post. On Oreo and later, creating a channel whose id
        /// already exists does not reset the user's settings for it.
        /// </summary>
        public async Task ProcessPushNotification(string content, string resumeText, bool isLateInfo, PushNotificationCounters pushNotificationCounters)
        {
            CreatePushNotificationChannel();
            SendPushNotification(content, resumeText, isLateInfo, pushNotificationCounters);
        }

        /// <summary>
        /// Launch a push notification.
        /// </summary>
        /// <param name="content"></param>
        public void SendPushNotification(string content, string resumeText, bool isLateInfo, PushNotificationCounters pushNotificationCounters)
        {
            string notificationContent = Newtonsoft.Json.JsonConvert.SerializeObject(pushNotificationCounters);

            // Open application on notification click
            var intent = new Intent(CurrentContext, typeof(HostView));
            // SingleTop reuses HostView when it is already on top instead of stacking a new copy.
            // The counters JSON travels under the pushcontent extra.
            intent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ExcludeFromRecents);
            // pass some data to the HostView activity
            intent.PutExtra(PUSH_NOTIFICATION_CONTENT_KEY, notificationContent);
            // With request code 0 and UpdateCurrent, each post overwrites the extras of the same
            // pending intent, so a tap always carries the latest counters.
            var pendingIntent = PendingIntent.GetActivity(CurrentContext, 0, intent, PendingIntentFlags.UpdateCurrent);

            // Delete notification actions
            var intentReadAllSwipe = new Intent(BROADCAST_RECEIVER_SWIPE);
            intentReadAllSwipe.PutExtra("action", ACTION_READ_ALL);
            // CancelCurrent discards an earlier matching pending intent and creates a new one for
            // this post.
            var pendingIntentReadAllSwipe = PendingIntent.GetBroadcast(CurrentContext, 0, intentReadAllSwipe, PendingIntentFlags.CancelCurrent);

            string category = "";
            int priority = 0;
            // The first positive counter in this fixed order decides. "msg" and "alarm" are the
            // message and alarm categories, and priority 1 is high while 0 is default. Example:
            // new pickings 1 and late tasks 4 give "msg" and 0, while the small icon still shows
            // the late warning because isLateInfo is true.
            if (pushNotificationCounters.NewPickingsCount > 0)
            {
                category = "msg";
                priority = 0;
            }
            else if (pushNotificationCounters.LatePickingsCount > 0)
            {
                category = "alarm";
                priority = 1;
            }
            else if (pushNotificationCounters.NewDeliveriesCount > 0)
            {
                category = "msg";
                priority = 0;
            }
            else if (pushNotificationCounters.LateDeliveriesCount > 0)
            {
                category = "alarm";
                priority = 1;
            }
            else if (pushNotificationCounters.NewTasksCount > 0)
            {
                category = "msg";
                priority = 0;
            }
            else if (pushNotificationCounters.LateTasksCount > 0)
            {
                category = "alarm";
                priority = 1;
            }
            else if (pushNotificationCounters.MessagesCount > 0)
            {
                category = "msg";
                priority = 0;
            }
            else
            {
                category = "msg";
                priority = 0;
            }

            var androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            using (Bitmap icon = BitmapFactory.DecodeResource(CurrentContext.Resources, Resource.Drawable.alert_icon))
            {

                Intent actionReadAllIntent = new Intent(BROADCAST_RECEIVER_READ_ALL);
                actionReadAllIntent.AddFlags(ActivityFlags.ExcludeFromRecents);
                // Its action string differs from the swipe intent's, so both broadcast pending
                // intents stay distinct although both use request code 0.
                PendingIntent pendingIntentReadAll = PendingIntent.GetBroadcast(CurrentContext, 0, actionReadAllIntent, PendingIntentFlags.CancelCurrent);
                var aReadAll = new NotificationCompat.Action(Resource.Drawable.ic_Checked, TextSource.GetText("Label_item_PushNotificationReadAll"), pendingIntentReadAll);

                // Auto-cancel is off, so tapping opens the app but the notification stays until
                // Read all, a swipe or a later Cancel removes it.
                var notificationBuilder = new NotificationCompat.Builder(CurrentContext, PUSH_NOTIFICATION_CHANNEL_ID)
                       .SetSmallIcon(isLateInfo ? Resource.Drawable.w_icon_adv : Resource.Drawable.new_message)
                       .SetLargeIcon(icon)
                       .SetBadgeIconType(Resource.Drawable.alert_icon)
                       .SetAutoCancel(false)
                       .SetCategory(category)  // Set the notofication category
                       .SetPriority(priority) // Set the notification priority
                       .SetContentIntent(pendingIntent)
                       .SetColor(Color.ParseColor("#00B0F0"))
                       .SetContentTitle(PUSH_NOTIFICATION_NOTIFICATION_TITLE)
                       .SetStyle(new NotificationCompat.BigTextStyle().SetBigContentTitle(PUSH_NOTIFICATION_NOTIFICATION_TITLE)
                                                                         .BigText(content))
                       .SetContentText(resumeText)
                       .SetDeleteIntent(pendingIntentReadAllSwipe)
                       .AddAction(aReadAll);

                var notificationManager = NotificationManagerCompat.From(CurrentContext);
                var notif = notificationBuilder.Build();
                // The lights flag affects devices below Oreo; on Oreo and later the channel's
                // light setting applies.
                notif.Flags |= NotificationFlags.ShowLights;
                notificationManager.Notify(PUSH_NOTIFICATION_NOTIFICATION_ID, notif);
            }
        }

        /// <summary>
        /// Returns early below Oreo. Otherwise it registers the channel with default importance and
        /// lights enabled.
        /// </summary>
        public void CreatePushNotificationChannel()
        {
            // NotificationChannels are not available before Oreo
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var name = PUSH_NOTIFICATION_NOTIFICATION_TITLE;
            var description = "Channel for push notification";
            var channel = new NotificationChannel(PUSH_NOTIFICATION_CHANNEL_ID, name, NotificationImportance.Default);
            channel.Description = description;
            channel.EnableLights(true);
            channel.ShouldShowLights();

            var notificationManager = (NotificationManager)CurrentContext.ApplicationContext.GetSystemService(Service.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Runs the full read-all and then cancels the notification by its fixed id.
        /// </summary>
        public async Task OnPushNotificationReadAllActionClickAsync()
        {
            await OnPushNotificationActionReadAllClickAsync();
            var notificationManager = NotificationManagerCompat.From(CurrentContext);
            notificationManager.Cancel(PUSH_NOTIFICATION_NOTIFICATION_ID);
        }

        public async Task OnPushNotificationClickAsync(string pushNotificationContent)
        {
        }

        /// <summary>
        /// Marks every service read, sets each unread task to Read before processing the Read
        /// action, and marks each unread internal message read. It then resets the counters,
        /// removes the notification and publishes change messages. The counters are cleared only
        /// after the stored items are updated, so a later recount starts from the new state.
        /// </summary>
        public async Task OnPushNotificationActionReadAllClickAsync()
        {
            var allServices = await AllServices.Instance;
            await allServices.MarkAllServicesAsReadAsync();

            var messagesList = await MessagesList.Instance;
            var unreadTasks = await messagesList.GetUnreadTasksAsync(MessageTypeEnum.Task);
            var taskLogic = MessageFactory.Instance.GetMessage(MessageTypeEnum.Task);
            foreach (var task in unreadTasks)
            {
                task.TaskState = TaskStateEnum.Read;
                await taskLogic.ProcessActionAsync(MessageActionsEnum.Read, task);
            }

            var unreadMessages = await messagesList.GetUnreadMessagesAsync(MessageTypeEnum.InternalNotif);
            InternalMessage messageLogic = MessageFactory.Instance.GetMessage(MessageTypeEnum.InternalNotif) as InternalMessage;
            foreach (var message in unreadMessages)
            {
                await messageLogic.MarkOrViewServiceAsync(MessageActionsEnum.MarkAsRead, message, messagesList, true);
            }

            ClearCounters();
            var notificationManager = NotificationManagerCompat.From(CurrentContext);
            notificationManager.Cancel(PUSH_NOTIFICATION_NOTIFICATION_ID);

            // Services and tasks change messages are published last, once the stored state,
            // counters and notification are already updated.
            await NotificationService.DelayedPublishAsync(new NotificationServicesChangedMessage(this), "DEFAULT", true);
            await NotificationService.DelayedPublishAsync(new NotificationTasksChangedMessage(this), "DEFAULT", true);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Reads ShowViewWithNotifications as a bool through the parameters manager; every counter
        /// update path checks it before posting.
        /// </summary>
        private async Task<bool> GetNotificationsViewActiveParameter()
        {
            return await ParametersManagerFactory.GetParamAsync<bool>(ParametersEnum.ShowViewWithNotifications, false);
        }

        #endregion
    }
}
