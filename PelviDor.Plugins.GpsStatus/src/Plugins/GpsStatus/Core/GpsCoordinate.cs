/*
 * Stores one coordinate in decimal degrees and derives degrees, minutes and seconds by truncating
 * and multiplying each fraction by 60. For example, 12.515625 gives 12, 30 and 56. Negative values
 * give negative parts.
 */
namespace PelviDor.Plugins.GpsStatus.Core
{
	public class GpsCoordinate
	{
		public double DecimalDegrees { get; set; }

		public int Degrees
		{
			get { return (int)DecimalDegrees; }
		}

		public double DecimalMinutes
		{
			get { return ((DecimalDegrees - (int)DecimalDegrees) * 60); }
		}

		public int Minutes
		{
			get { return (int)DecimalMinutes; }
		}

		public double DecimalSeconds
		{
			get { return ((DecimalMinutes - (int)DecimalMinutes) * 60); }
		}

		public int Seconds
		{
			get { return (int)DecimalSeconds; }
		}

		public override string ToString()
		{
			return DecimalDegrees.ToString();
		}
	}
}
