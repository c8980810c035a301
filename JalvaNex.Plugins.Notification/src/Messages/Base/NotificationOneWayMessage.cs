namespace JalvaNex.Plugins.Notification.Messages.Base
{
    /// <summary>
    /// Base of the one-way messages: they carry their sender and are delivered to every subscriber
    /// of their exact type in the context they are published in.
    /// </summary>
    public abstract class NotificationOneWayMessage : INotificationOneWayMessage
    {
        public object Sender { get; private set; }

        protected NotificationOneWayMessage(object sender)
        {
            Sender = sender;
        }
    }
}
