// Stand-in for Plugin.Geolocator written for this project: there is no GPS here, so the
// position is the one the host example sets with SetPosition; while listening, each one set is
// reported through PositionChanged.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public class GeolocatorImplementation : IGeolocator
    {
        private readonly object _lock = new object();

        private Position _position;

        private bool _isListening;

        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => true;

        public bool IsListening
        {
            get
            {
                lock (_lock)
                {
                    return _isListening;
                }
            }
        }

        public event EventHandler<PositionEventArgs> PositionChanged;

        public event EventHandler<PositionErrorEventArgs> PositionError;

        /// <summary>
        /// Sets the device's position (speed in metres per second), stamped with the current time.
        /// </summary>
        public void SetPosition(double latitude, double longitude, double speed = 0)
        {
            var position = new Position(latitude, longitude, speed, DateTimeOffset.Now);
            bool isListening;
            lock (_lock)
            {
                _position = position;
                isListening = _isListening;
            }

            if (isListening)
            {
                PositionChanged?.Invoke(this, new PositionEventArgs(position));
            }
        }

        /// <summary>
        /// Fails until the host has set a position, as a GPS with no fix does.
        /// </summary>
        public Task<Position> GetPositionAsync()
        {
            lock (_lock)
            {
                if (_position == null)
                {
                    throw new InvalidOperationException("No position has been set.");
                }

                return Task.FromResult(_position);
            }
        }

        /// <summary>
        /// A position already set is reported at once, as a GPS reports its current fix first.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance)
        {
            Position position;
            lock (_lock)
            {
                _isListening = true;
                position = _position;
            }

            if (position != null)
            {
                PositionChanged?.Invoke(this, new PositionEventArgs(position));
            }

            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            lock (_lock)
            {
                var wasListening = _isListening;
                _isListening = false;
                return Task.FromResult(wasListening);
            }
        }
    }
}
