/*
 * Carries no data beyond the sender passed to the base one-way message.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationCitiboxOpenBoxMessage : NotificationOneWayMessage
    {
        public NotificationCitiboxOpenBoxMessage(object sender) : base(sender)
        {
        }
    }
}
