/*
 * One-way message with no data; only the sender forwarded to the base is recorded.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowConfigurationFrequentMenusMessage : NotificationOneWayMessage
    {
        public NotificationShowConfigurationFrequentMenusMessage(object sender) : base(sender)
        {
        }
    }
}
