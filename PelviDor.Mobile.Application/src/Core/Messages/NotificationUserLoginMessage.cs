/*
 * Parameterless one-way message that always hands null to the base as its sender.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationUserLoginMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationUserLoginMessage() : base(null)
        {
        }

        #endregion
    }
}
