/*
 * A one-way notification that carries only its sender to the base class; subscribers tell it apart
 * by its type alone.
 */
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts
{
    public class NotificationValorizationVolumesChangedMessage : NotificationOneWayMessage
    {
        public NotificationValorizationVolumesChangedMessage(object sender)
            : base(sender)
        { }
    }
}
