using System;

namespace JalvaNex.Plugins.Notification.Exceptions
{
    /// <summary>
    /// Thrown to the publisher of a two-way message when the subscriber that answers it fails; the
    /// subscriber's exception is the inner exception.
    /// </summary>
    public class NotificationErrorException : Exception
    {
        public NotificationErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
