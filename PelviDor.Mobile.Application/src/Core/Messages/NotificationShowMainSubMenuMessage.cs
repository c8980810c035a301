/*
 * Payload-free one-way message; its type and the sender passed to the base are all it carries.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowMainSubMenuMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowMainSubMenuMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
