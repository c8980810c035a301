/*
 * Payload-free one-way message; nothing is stored here beyond what the base keeps from the sender
 * argument.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowAcceptanceTermsMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowAcceptanceTermsMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
