/*
 * Payload-free one-way message; nothing is stored here beyond what the base keeps from the sender.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowPhotoCaptureMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowPhotoCaptureMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
