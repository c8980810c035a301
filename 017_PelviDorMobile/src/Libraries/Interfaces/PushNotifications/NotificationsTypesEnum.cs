namespace PelviDor.Mobile.Libraries.Interfaces.PushNotifications
{
    /// <summary>
    /// One value for each counter property of IPushNotificationsBuilderService.
    /// </summary>
    public enum NotificationsTypesEnum
    {
        NewPickings,
        LatePickings,
        NewDeliveries,
        LateDeliveries,
        NewTasks,
        LateTasks,
        Messages
    }
}
