/*
 * Notification message carrying only its sender, published when a position fix is lost.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Gps.Core.Messages
{
	public class NotificationFixLostMessage : NotificationOneWayMessage
	{
		public NotificationFixLostMessage(object sender) : base(sender)
		{
		}
	}
}
