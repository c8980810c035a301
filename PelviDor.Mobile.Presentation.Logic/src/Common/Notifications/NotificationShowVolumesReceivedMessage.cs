/*
 * One-way notification whose only content is its sender; receivers react to its type alone.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationShowVolumesReceivedMessage : NotificationOneWayMessage
    {
        public NotificationShowVolumesReceivedMessage(object sender) : base(sender)
        { }
    }
}
