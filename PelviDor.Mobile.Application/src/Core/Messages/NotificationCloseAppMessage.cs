/*
 * One-way message with no payload; the empty constructor body means everything it carries comes
 * from the base.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationCloseAppMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationCloseAppMessage(object sender) : base(sender)
        { }
    
        #endregion
    }
}
