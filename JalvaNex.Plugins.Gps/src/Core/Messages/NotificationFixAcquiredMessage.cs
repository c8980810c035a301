/*
 * Notification message carrying only its sender, for when a position fix is acquired.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Gps.Core.Messages
{
	public class NotificationFixAcquiredMessage : NotificationOneWayMessage
	{
		public NotificationFixAcquiredMessage(object sender) : base(sender)
		{
		}
	}
}
