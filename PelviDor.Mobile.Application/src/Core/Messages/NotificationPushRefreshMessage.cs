/*
 * One-way message with no fields; the sender goes to the base and nothing else is stored.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationPushRefreshMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationPushRefreshMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
