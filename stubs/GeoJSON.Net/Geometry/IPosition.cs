// Stand-in for GeoJSON.Net written for this project: a position in degrees.
namespace GeoJSON.Net.Geometry
{
    public interface IPosition
    {
        double Latitude { get; }

        double Longitude { get; }
    }
}
