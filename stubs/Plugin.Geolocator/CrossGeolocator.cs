// Stand-in for Plugin.Geolocator written for this project: the shared instance, and the host
// example's way to set the position.
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static readonly GeolocatorImplementation _implementation = new GeolocatorImplementation();

        public static IGeolocator Current => _implementation;

        /// <summary>
        /// Sets the device's position (speed in metres per second); listeners get PositionChanged.
        /// </summary>
        public static void SetPosition(double latitude, double longitude, double speed = 0)
        {
            _implementation.SetPosition(latitude, longitude, speed);
        }
    }
}
