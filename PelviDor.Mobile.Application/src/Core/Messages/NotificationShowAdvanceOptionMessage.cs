/*
 * One-way message without fields; its type alone, together with the sender given to the base, is
 * what it carries.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowAdvanceOptionMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowAdvanceOptionMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
