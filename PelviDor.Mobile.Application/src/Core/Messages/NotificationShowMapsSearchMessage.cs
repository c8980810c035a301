/*
 * Empty one-way message; only the sender is forwarded to the base.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowMapsSearchMessage : NotificationOneWayMessage
    {
        public NotificationShowMapsSearchMessage(object sender) : base(sender)
        {
        }
    }
}
