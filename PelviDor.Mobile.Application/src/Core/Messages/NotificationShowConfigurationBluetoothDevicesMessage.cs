/*
 * Empty one-way message; the constructor passes the sender to the base and stores nothing else.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowConfigurationBluetoothDevicesMessage : NotificationOneWayMessage
    {
        public NotificationShowConfigurationBluetoothDevicesMessage(object sender) : base(sender)
        {
        }
    }
}
