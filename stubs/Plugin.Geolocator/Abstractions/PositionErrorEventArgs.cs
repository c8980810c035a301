// Stand-in for Plugin.Geolocator written for this project: a failure while listening.
using System;

namespace Plugin.Geolocator.Abstractions
{
    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }
}
