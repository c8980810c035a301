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
        Messages,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NEW_PICKING = NewPickings,
        LATE_PICKING = LatePickings,
        NEW_DELIVERY = NewDeliveries,
        LATE_DELIVERY = LateDeliveries,
        NEW_TASK = NewTasks,
        LATE_TASK = LateTasks,
        NEW_MESSAGE = Messages,
    }
}
