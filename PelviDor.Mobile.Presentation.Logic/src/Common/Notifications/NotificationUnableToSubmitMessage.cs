/*
 * Text notification that passes its sender and message text straight to its base.
 */
using JalvaNex.Plugins.Notification.Messages;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationUnableToSubmitMessage : NotificationTextMessage
    {
        public NotificationUnableToSubmitMessage(object sender, string message) : base(sender, message)
        { }
    }
}
