using System;

namespace JalvaNex.Plugins.Notification.Core
{
    /// <summary>
    /// Identifies one subscription of the notification service: the message type and channel it
    /// listens to. Handing it to <see cref="INotificationService.Unsubscribe"/> ends it.
    /// </summary>
    public sealed class SubscriptionToken
    {
        public Guid Id { get; } = Guid.NewGuid();

        public Type MessageType { get; }

        public string Channel { get; }

        internal SubscriptionToken(Type messageType, string channel)
        {
            MessageType = messageType;
            Channel = channel;
        }
    }
}
