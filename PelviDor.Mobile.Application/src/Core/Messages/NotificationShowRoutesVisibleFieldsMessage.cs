/*
 * One-way message carrying no fields; its type and the sender handed to the base class are the
 * only information available.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowRoutesVisibleFieldsMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowRoutesVisibleFieldsMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
