/*
 * One-way message with no data of its own; its type and sender are all it carries.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationDataReadyMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationDataReadyMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
