// Stand-in for GeoJSON.Net written for this project: a position in degrees, written in GeoJSON
// as [longitude, latitude].
namespace GeoJSON.Net.Geometry
{
    public class Position : IPosition
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
