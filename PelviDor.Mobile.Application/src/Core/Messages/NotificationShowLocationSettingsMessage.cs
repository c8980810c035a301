/*
 * One-way message with no payload; the constructor only forwards the sender to the base type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowLocationSettingsMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowLocationSettingsMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
