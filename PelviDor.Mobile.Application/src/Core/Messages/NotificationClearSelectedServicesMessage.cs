/*
 * Parameterless one-way message that always passes null as the sender, so no publisher is ever
 * recorded.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationClearSelectedServicesMessage : NotificationOneWayMessage
    {
        public NotificationClearSelectedServicesMessage() : base(null)
        {

        }
    }
} 
