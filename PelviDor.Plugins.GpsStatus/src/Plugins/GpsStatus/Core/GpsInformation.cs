/*
 * Position snapshot with coordinates, speed, satellite count, signal quality and timestamp,
 * starting from an all-zero state that HasDefaultValue recognises. It can be copied, compared by
 * coordinates and written as a fixed semicolon-separated line.
 */
using System;
using System.Globalization;

namespace PelviDor.Plugins.GpsStatus.Core
{
	public class GpsInformation
	{
		public GpsInformation()
		{
			SetDefaultValues();
		}

		public GpsCoordinate Latitude { get; set; }

		public GpsCoordinate Longitude { get; set; }

		public double Speed { get; set; }

		public int NumberOfSatellites { get; set; }

		public GpsSignalQualityEnum SignalQuality { get; set; }

		public DateTime PositionDate { get; set; }

		public bool HasDefaultValue
		{
			// SignalQuality is not checked, so a reading with only a quality set still counts as
			// default.
			get { return Latitude.DecimalDegrees == 0 && Longitude.DecimalDegrees == 0 && Speed == 0 && NumberOfSatellites == 0 && PositionDate == DateTime.MinValue; }
		}

		public GpsInformation Clone()
		{
			// The copy shares the same GpsCoordinate objects, so changing DecimalDegrees through
			// the clone also changes the original.
			return new GpsInformation
			{
				Latitude = Latitude,
				Longitude = Longitude,
				NumberOfSatellites = NumberOfSatellites,
				PositionDate = PositionDate,
				SignalQuality = SignalQuality,
				Speed = Speed
			};
		}

		public void SetDefaultValues()
		{
			Latitude = new GpsCoordinate { DecimalDegrees = 0 };
			Longitude = new GpsCoordinate { DecimalDegrees = 0 };
			Speed = 0;
			NumberOfSatellites = 0;
			SignalQuality = GpsSignalQualityEnum.None;
			PositionDate = DateTime.MinValue;
		}

		public string ToGpsInformationString()
		{
			// The en-US culture keeps "." as the decimal point. Latitude 4.5, longitude -3.25,
			// speed 12.6 and 7 satellites give
			// "04.50000000;-03.25000000;<yyyyMMddTHHmmss>;013;07". Speed is rounded, and its sign
			// is dropped by the second format section.
			return string.Format(new CultureInfo("en-US"), "{0:00.00000000;-00.00000000};{1:00.00000000;-00.00000000};{2:yyyyMMdd\\THHmmss};{3:000;000};{4:00;00}",
				Latitude.DecimalDegrees, Longitude.DecimalDegrees, PositionDate, Speed, NumberOfSatellites);
		}

		/// <summary>
		/// Two nulls are equal and one null is not. Otherwise the decimal degrees are compared
		/// exactly, so any tiny difference counts as a change.
		/// </summary>
		public static bool CompareCoordinates(GpsInformation gpsInfo1, GpsInformation gpsInfo2)
		{
			if (gpsInfo1 == null && gpsInfo2 == null)
			{
				return true;
			}

			if (gpsInfo1 == null && gpsInfo2 != null || gpsInfo1 != null && gpsInfo2 == null)
			{
				return false;
			}

			var latitudeResult = gpsInfo1.Latitude.DecimalDegrees == gpsInfo2.Latitude.DecimalDegrees;
			var longitudeResult = gpsInfo1.Longitude.DecimalDegrees == gpsInfo2.Longitude.DecimalDegrees;

			return latitudeResult && longitudeResult;
		}
	}
}
