/*
 * One-way message carrying an ALVIVODetailItemList set from the constructor; the property has a
 * public setter, so the list can still be replaced after construction, and a null list is
 * accepted.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowDetailItemListOptions: NotificationOneWayMessage
    {
        #region Properties

        public ALVIVODetailItemList DetailItemList { get; set; }

        #endregion

        #region Constructor

        public NotificationShowDetailItemListOptions(object sender, ALVIVODetailItemList detailitemList) : base(sender)
        {
            DetailItemList = detailitemList;
        }

        #endregion
    }
}
