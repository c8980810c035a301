/*
 * One-way message carrying a single barcode string set in the constructor; the private setter
 * keeps it fixed afterwards, and null or empty values pass through as given.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationDetailItemBarcodeReceivedMessage : NotificationOneWayMessage
    {
        #region Properties

        public string Barcode { get; private set; }

        #endregion

        #region Constructor

        public NotificationDetailItemBarcodeReceivedMessage(object sender, string barcode) : base(sender)
        {
            Barcode = barcode;
        }

        #endregion
    }
}
