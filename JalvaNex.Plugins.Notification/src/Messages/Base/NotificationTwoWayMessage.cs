namespace JalvaNex.Plugins.Notification.Messages.Base
{
    /// <summary>
    /// Base of the two-way messages (questions): one subscriber of their exact type and context
    /// answers them with an <see cref="INotificationResult"/>, which the publisher awaits.
    /// </summary>
    public abstract class NotificationTwoWayMessage
    {
        public object Sender { get; private set; }

        protected NotificationTwoWayMessage(object sender)
        {
            Sender = sender;
        }
    }
}
