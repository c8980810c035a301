/*
 * Notification message carrying only its sender and a satellite count, for when the number of
 * visible satellites changes.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Gps.Core.Messages
{
	public class NotificationSattelitesChangedMessage : NotificationOneWayMessage
	{
		public int NumberOfSattelites { get; private set; }

		public NotificationSattelitesChangedMessage(object sender, int numberOfSattelites) : base(sender)
		{
			NumberOfSattelites = numberOfSattelites;
		}
	}
}
