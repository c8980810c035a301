namespace JalvaNex.Plugins.Notification.Messages
{
    /// <summary>
    /// The weight of a generic message. Info and Informative are other names of Information.
    /// </summary>
    public enum NotificationSeverityEnum
    {
        Information,
        Info = Information,
        Informative = Information,
        Success,
        Warning,
        Error,
        Critical
    }
}
