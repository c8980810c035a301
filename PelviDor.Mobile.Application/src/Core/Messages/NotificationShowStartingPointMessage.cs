/*
 * One-way message with no data; the constructor only hands the sender to the base notification
 * class.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowStartingPointMessage:NotificationOneWayMessage
    {

        #region Constructor
        public NotificationShowStartingPointMessage(object sender) : base(sender)
        {
        }
        #endregion
    }
}
