// Stand-in for Plugin.Geolocator written for this project: a new fix while listening.
using System;

namespace Plugin.Geolocator.Abstractions
{
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }
}
