/*
 * Notification message carrying a position's latitude, longitude and time, published for each
 * received position and after position errors.
 */
using System;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Gps.Core.Messages
{
	public class NotificationPositionReceivedMessage : NotificationOneWayMessage
	{
		public double Latitude { get; private set; }

		public double Longitude { get; private set; }

		/// <summary>
		/// Filled from the position's own timestamp on updates, but from the last stored fix date
		/// after an error.
		/// </summary>
		public DateTimeOffset CurrentTime { get; private set; }

		public NotificationPositionReceivedMessage(
			object sender, double latitude, double longitude, DateTimeOffset currentTime)
			: base(sender)
		{
			Latitude = latitude;
			Longitude = longitude;
			CurrentTime = currentTime;
		}
	}
}
