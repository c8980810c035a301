namespace JalvaNex.Plugins.Notification.Messages.Base
{
    /// <summary>
    /// A message that is handed to every subscriber of its type and context and expects no answer.
    /// </summary>
    public interface INotificationOneWayMessage
    {
        /// <summary>
        /// The object that published the message; may be null.
        /// </summary>
        object Sender { get; }
    }
}
