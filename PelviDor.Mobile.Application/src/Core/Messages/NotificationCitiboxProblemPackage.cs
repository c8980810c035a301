/*
 * One-way message without payload; only its type and the sender distinguish it.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationCitiboxProblemPackage : NotificationOneWayMessage
    {
        public NotificationCitiboxProblemPackage(object sender) : base(sender)
        {
        }
    }
}
