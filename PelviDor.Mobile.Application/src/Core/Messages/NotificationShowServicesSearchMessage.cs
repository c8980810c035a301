/*
 * Payload-free one-way message whose constructor does nothing beyond forwarding the sender to the
 * base type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowServicesSearchMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowServicesSearchMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
