/*
 * Payload-free one-way message whose constructor does nothing beyond forwarding the sender to the
 * base notification type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationConfigurationModelChangedMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationConfigurationModelChangedMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
