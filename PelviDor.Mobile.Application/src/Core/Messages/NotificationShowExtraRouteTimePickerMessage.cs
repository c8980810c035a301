/*
 * One-way message whose CurrentPlatform is not set by the constructor; it keeps its default value
 * until the publisher assigns it after construction.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using PelviDor.Mobile.Application.Core.Models.Routes;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowExtraRouteTimePickerMessage : NotificationOneWayMessage
    {
        #region Properties

        public NewPlatform CurrentPlatform { get; set; }

        #endregion

        #region Constructor

        public NotificationShowExtraRouteTimePickerMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
