// Stand-in for Plugin.Geolocator written for this project: the members the parts call.
using System;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        /// <summary>
        /// Metres.
        /// </summary>
        double DesiredAccuracy { get; set; }

        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        bool IsListening { get; }

        event EventHandler<PositionEventArgs> PositionChanged;

        event EventHandler<PositionErrorEventArgs> PositionError;

        Task<Position> GetPositionAsync();

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance);

        Task<bool> StopListeningAsync();
    }
}
