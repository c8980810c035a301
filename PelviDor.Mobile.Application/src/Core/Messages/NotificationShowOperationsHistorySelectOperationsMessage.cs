/*
 * One-way message with no payload; its constructor does nothing except pass the sender to the base
 * type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowOperationsHistorySelectOperationsMessage : NotificationOneWayMessage
    {
        public NotificationShowOperationsHistorySelectOperationsMessage(object sender) : base(sender)
        {

        }
    }
}
