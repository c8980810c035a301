/*
 * A notification with no payload; its constructor passes null as the sender to the base message.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local
{
    public class NotificationDeletedDatabaseErrorMessage : NotificationOneWayMessage
    {
        public NotificationDeletedDatabaseErrorMessage() : base(null)
        {

        }
    }
}
