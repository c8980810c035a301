/*
 * One-way message with no payload of its own; the constructor just hands the sender to the base
 * class.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationServicesSortCompletedMessage: NotificationOneWayMessage
    {
        #region Constructor

        public NotificationServicesSortCompletedMessage(object sender) : base(sender)
        {
        }

        #endregion
    }
}
