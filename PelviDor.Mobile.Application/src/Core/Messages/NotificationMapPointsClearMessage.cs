/*
 * One-way message whose ClearSearchText flag is not set by the constructor: it stays false unless
 * the publisher assigns it before sending.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationMapPointsClearMessage: NotificationOneWayMessage
    {

        #region Properties

        public bool ClearSearchText { get; set; }

        #endregion
        #region Constructor
        public NotificationMapPointsClearMessage(object sender) : base(sender)
        {
        }

        #endregion
    }
}
