/*
 * Empty one-way message type; the constructor passes the sender to the base and stores nothing
 * else.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowSatisfactionChoiceMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowSatisfactionChoiceMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
