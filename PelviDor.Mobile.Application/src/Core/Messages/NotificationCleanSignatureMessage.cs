/*
 * One-way message with no fields of its own; the constructor only passes the sender to the base
 * class.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationCleanSignatureMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationCleanSignatureMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
