using System;

namespace JalvaNex.Plugins.Notification.Core
{
    /// <summary>
    /// Identifies one subscription of the notification service: the message type and context it
    /// listens to. Handing it to <see cref="INotificationService.Unsubscribe"/> ends it.
    /// </summary>
    public sealed class SubscriptionToken
    {
        public Guid Id { get; } = Guid.NewGuid();

        public Type MessageType { get; }

        public string Context { get; }

        internal SubscriptionToken(Type messageType, string context)
        {
            MessageType = messageType;
            Context = context;
        }
    }
}
