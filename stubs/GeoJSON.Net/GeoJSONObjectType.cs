// Stand-in for GeoJSON.Net written for this project: the GeoJSON "type" names that are used.
namespace GeoJSON.Net
{
    public enum GeoJSONObjectType
    {
        Point,
        LineString
    }
}
