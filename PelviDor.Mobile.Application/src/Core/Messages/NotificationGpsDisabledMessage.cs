/*
 * One-way message with no payload; the constructor only forwards the sender to the base type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationGpsDisabledMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationGpsDisabledMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
