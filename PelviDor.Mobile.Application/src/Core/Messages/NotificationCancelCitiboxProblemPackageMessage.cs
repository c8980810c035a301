/*
 * Payload-free one-way message; its type is the only information it carries besides the sender
 * handed to the base.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationCancelCitiboxProblemPackageMessage : NotificationOneWayMessage
    {
        public NotificationCancelCitiboxProblemPackageMessage(object sender) : base(sender)
        {
        }
    }
}
