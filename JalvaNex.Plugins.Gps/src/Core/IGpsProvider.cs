/*
 * Defines the contract for a disposable GPS source: it reports satellite and signal state, starts
 * and stops asynchronously, and returns either the last reading or an immediate one.
 */
using System;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Gps.Core
{
    public interface IGpsProvider : IDisposable
    {
        int NumberOfSatellites { get; }
        int SignalQuality { get; }
        bool IsAvailable { get; }
        bool IsEnabled { get; }
        Task StartAsync(int minimumTime = 60000, int minimumDistance = 10);
        Task StopAsync();
        Task<GpsInfo> GetLastGpsInfoAsync();
        Task<GpsInfo> GetInstantGpsInfoAsync();
    }
}
