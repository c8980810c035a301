/*
 * Empty one-way message type whose only input, the sender, is forwarded to the base.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationServiceDetailsCancelMessage : NotificationOneWayMessage
    {
        public NotificationServiceDetailsCancelMessage(object sender): base(sender)
        {
        }
    }
}
