/*
 * One-way notification carrying whether the barcode trigger is pressed; the flag is set once in
 * the constructor and cannot be changed afterwards.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using System;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationBarcodeTriggerPressedMessage : NotificationOneWayMessage
    {
        #region Properties

        public Boolean Pressed { get; private set; }

        #endregion

        #region Constructor

        public NotificationBarcodeTriggerPressedMessage(object sender, Boolean pressed) : base(sender)
        {
            Pressed = pressed;
        }

        #endregion
    }
}
