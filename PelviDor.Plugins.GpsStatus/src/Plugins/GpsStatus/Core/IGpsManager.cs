/*
 * Contract for a disposable GPS tracker that exposes current and previous readings, validity, an
 * obsolescence period, and start and stop.
 */
using System;
using System.Threading.Tasks;

namespace PelviDor.Plugins.GpsStatus.Core
{
	public interface IGpsManager : IDisposable
	{
		GpsInformation CurrentInfo { get; }

		bool GpsAvailable { get; }

		bool IsGpsStateValid { get; }

		int PositionObsoletePeriod { get; set; }

        GpsInformation PreviousInfo { get; }

		string GetCurrentGpsInfo();

		Task StartAsync();

		Task StopAsync();
	}
}
