/*
 * Notification message carrying only its sender, published when location is missing, unavailable,
 * disabled or refused.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Gps.Core.Messages
{
	public class NotificationUnauthorizedMessage : NotificationOneWayMessage
	{
		public NotificationUnauthorizedMessage(object sender) : base(sender)
		{
		}
	}
}
