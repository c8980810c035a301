/*
 * One-way message with no fields of its own; the constructor body is empty and only forwards the
 * sender.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowManualOrderMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowManualOrderMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
