/*
 * One-way message carrying an integer item position fixed at construction; no range check is done,
 * so negative or large values reach receivers unchanged.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationForceItemVisibleMessage : NotificationOneWayMessage
    {
        #region Properties

        public int ItemPosition { get; private set; }

        #endregion

        #region Constructor

        public NotificationForceItemVisibleMessage(object sender, int itemPosition) : base(sender)
        {
            ItemPosition = itemPosition;
        }

        #endregion
    }
}
