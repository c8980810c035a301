/*
 * Message telling receivers, through Pressed, the trigger state that the sender reported.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Barcode.Core.Messages
{
    public class NotificationBarcodeTriggerPressedMessage : NotificationOneWayMessage
    {
        public bool Pressed { get; private set; }

        public NotificationBarcodeTriggerPressedMessage(object sender, bool pressed) : base(sender)
        {
            Pressed = pressed;
        }
    }
}
