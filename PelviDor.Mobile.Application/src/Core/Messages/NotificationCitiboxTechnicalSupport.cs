/*
 * Empty one-way message type: the constructor forwards the sender to the base and adds nothing.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationCitiboxTechnicalSupport : NotificationOneWayMessage
    {
        public NotificationCitiboxTechnicalSupport(object sender) : base(sender)
        {
        }
    }
}
