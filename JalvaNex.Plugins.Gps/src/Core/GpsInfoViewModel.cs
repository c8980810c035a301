/*
 * Snapshot of a position fix returned by the provider. A Date of MinValue means no fix has been
 * stored yet, and GpsStatus reports geolocator availability.
 */
using System;

namespace JalvaNex.Plugins.Gps.Core
{
	public enum GpsStatusEnum
	{
		Online,
		Disabled,
		Unavailable
	}

	public class GpsInfo
	{
		public double Latitude { get; set; } = 0;

		public double Longitude { get; set; } = 0;

		public double Speed { get; set; } = 0;

		public DateTimeOffset Date { get; set; } = DateTimeOffset.MinValue;

		public TimeSpan ElapsedTime { get; set; } = TimeSpan.Zero;

		public GpsStatusEnum GpsStatus { get; set; }
	}
}
