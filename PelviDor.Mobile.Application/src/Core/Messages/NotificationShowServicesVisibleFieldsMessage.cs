/*
 * One-way message without fields of its own; the empty constructor means all it carries is the
 * sender kept by the base.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowServicesVisibleFieldsMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowServicesVisibleFieldsMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
