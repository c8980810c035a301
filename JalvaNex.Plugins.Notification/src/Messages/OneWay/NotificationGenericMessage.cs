namespace JalvaNex.Plugins.Notification.Messages.OneWay
{
    /// <summary>
    /// Text for the user with the way it is shown and its severity; without them it is an
    /// information shown the default way.
    /// </summary>
    public class NotificationGenericMessage : NotificationTextMessage
    {
        public NotificationModeEnum Mode { get; private set; }

        public NotificationSeverityEnum Severity { get; private set; }

        public NotificationGenericMessage(object sender, string message, NotificationModeEnum mode = NotificationModeEnum.Default, NotificationSeverityEnum severity = NotificationSeverityEnum.Information) : base(sender, message)
        {
            Mode = mode;
            Severity = severity;
        }
    }
}
