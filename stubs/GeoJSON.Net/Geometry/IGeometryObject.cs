// Stand-in for GeoJSON.Net written for this project: a GeoJSON geometry. Geometries are written
// and read as GeoJSON ({"type": ..., "coordinates": ...}) by GeometryConverter.
using GeoJSON.Net.Converters;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public interface IGeometryObject
    {
        GeoJSONObjectType Type { get; }
    }
}
