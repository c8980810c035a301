/*
 * Payload-free one-way message; its constructor forwards the sender and its type is the only other
 * information.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationPhotoStreamChangedMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationPhotoStreamChangedMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
