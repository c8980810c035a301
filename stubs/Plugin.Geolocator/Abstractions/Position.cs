// Stand-in for Plugin.Geolocator written for this project: a fix.
using System;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude, double speed, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Speed = speed;
            Timestamp = timestamp;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// Metres per second.
        /// </summary>
        public double Speed { get; }

        public DateTimeOffset Timestamp { get; }
    }
}
