/*
 * One-way message without payload; the constructor body is empty and only the sender reaches the
 * base type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationRotateSignatureMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationRotateSignatureMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
