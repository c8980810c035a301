namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// A point given in decimal degrees.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
