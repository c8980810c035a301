/*
 * One-way message holding a single ALVIVODetailItemTypeEnum value, taken from the constructor's
 * detailItemType argument and exposed read-only as Type; the services namespace import exists only
 * for that enum.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationDetailItemRefreshMessage : NotificationOneWayMessage
    {
        #region Properties

        public ALVIVODetailItemTypeEnum Type { get; private set; }

        #endregion

        #region Constructor

        public NotificationDetailItemRefreshMessage(object sender, ALVIVODetailItemTypeEnum detailItemType) : base(sender)
        {
            Type = detailItemType;
        }

        #endregion
    }
}
