/*
 * Signal quality levels, rising from None up to Excellent.
 */
namespace PelviDor.Plugins.GpsStatus.Core
{
	public enum GpsSignalQualityEnum
	{
		None,
		Poor,
		Moderate,
		Good,
		Excellent
	}
}
