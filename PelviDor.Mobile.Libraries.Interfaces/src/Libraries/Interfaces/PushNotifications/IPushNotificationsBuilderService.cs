/*
 * Keeps the notification counters and reacts to push notifications, both a tap on the notification
 * and its read-all action.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.PushNotifications
{
    using System.Threading.Tasks;

    public interface IPushNotificationsBuilderService
    {
        /// <summary>
        /// Seven string counters, whose names match the seven distinct NotificationsTypesEnum
        /// values, while UpdateCounterAsync takes the new value as an int.
        /// </summary>
        string NewPickingsCount { get; set; }
        string LatePickingsCount { get; set; }
        string NewDeliveriesCount { get; set; }
        string LateDeliveriesCount { get; set; }
        string NewTasksCount { get; set; }
        string LateTasksCount { get; set; }
        string MessagesCount { get; set; }

        Task UpdateCounterAsync(NotificationsTypesEnum counterType, int value);
        /// <summary>
        /// Forcing a synchronization takes the device, franchise, notification id and type, and the
        /// user, all as strings.
        /// </summary>
        Task ForceSynchronizationAsync(string deviceID, string franchiseID, string id, string type, string userID);
        void ClearCounters();
        Task UpdateTasksUnreadCounterAsync();
        Task UpdateServicesUnreadCounterAsync();
        Task OnPushNotificationClickAsync(string pushNotificationContent);
        Task OnPushNotificationActionReadAllClickAsync();
    }
}
