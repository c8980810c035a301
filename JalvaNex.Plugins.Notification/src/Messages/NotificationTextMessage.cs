using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Notification.Messages
{
    /// <summary>
    /// One-way message carrying a text for the user.
    /// </summary>
    public class NotificationTextMessage : NotificationOneWayMessage
    {
        public string Message { get; private set; }

        public NotificationTextMessage(object sender, string message) : base(sender)
        {
            Message = message;
        }
    }
}
