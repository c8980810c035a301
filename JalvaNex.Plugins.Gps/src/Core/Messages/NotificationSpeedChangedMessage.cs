/*
 * Notification message carrying its sender and a speed value, for when the reported speed changes.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Gps.Core.Messages
{
	public class NotificationSpeedChangedMessage : NotificationOneWayMessage
	{
		public double Speed { get; private set; }

		public NotificationSpeedChangedMessage(object sender, double speed) : base(sender)
		{
			Speed = speed;
		}
	}
}
