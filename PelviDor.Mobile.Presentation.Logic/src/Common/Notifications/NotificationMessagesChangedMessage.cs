/*
 * One-way notice that notification messages changed; the sender may be left out and then is null.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationMessagesChangedMessage : NotificationOneWayMessage
    {
        public NotificationMessagesChangedMessage(object sender = null) : base(sender)
        { }
    }
}
