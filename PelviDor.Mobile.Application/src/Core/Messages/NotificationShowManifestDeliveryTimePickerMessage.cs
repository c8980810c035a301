/*
 * One-way message whose CurrentManifestDelivery is left at its default by the constructor and can
 * only be filled in through the public setter after construction; the business entities import
 * exists for that type.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using PelviDor.Mobile.Business.Entities.Operation.Manifest;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowManifestDeliveryTimePickerMessage : NotificationOneWayMessage
    {
        #region Properties

        public ManifestDelivery CurrentManifestDelivery { get; set; }

        #endregion

        #region Constructor

        public NotificationShowManifestDeliveryTimePickerMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
