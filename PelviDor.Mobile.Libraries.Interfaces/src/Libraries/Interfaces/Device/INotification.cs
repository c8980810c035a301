/*
 * One-way notification messages for device events: a scanned barcode string, a new barcode read
 * type, a Wi-Fi network name and a Wi-Fi signal quality number. Each constructor hands the sender
 * to the base message and stores its single payload.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using System;

namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    public class NotificationBarcodeReadMessage : NotificationOneWayMessage
    {
        public string Barcode { get; private set; }

        public NotificationBarcodeReadMessage(object sender, string barcode) : base(sender)
        {
            Barcode = barcode;
        }
    }

    public class NotificationBarcodeTypeChangedMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Unlike the other payloads here, Type keeps a public setter, so a receiver can change it
        /// after the message is built.
        /// </summary>
        public BarcodeReadTypeEnum Type { get; set; }

        public NotificationBarcodeTypeChangedMessage(object sender, BarcodeReadTypeEnum barcodeReadType) : base(sender)
        { 
            Type = barcodeReadType;
        }
    }

    public class NotificationWifiNetworkChangedMessage : NotificationOneWayMessage
    {
        public string NetworkName { get; private set; }

        public NotificationWifiNetworkChangedMessage(object sender, string networkName) : base(sender)
        {
            NetworkName = networkName;
        }
    }

    public class NotificationWifiSignalChangedMessage : NotificationOneWayMessage
    {
        public int Quality { get; private set; }

        public NotificationWifiSignalChangedMessage(object sender, int quality) : base(sender)
        {
            Quality = quality;
        }
    }
}
