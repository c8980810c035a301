// Stand-in for GeoJSON.Net written for this project: writes and reads the geometries as GeoJSON,
// positions as [longitude, latitude]. The geometry is chosen by its "type" member, so a "$type"
// written by TypeNameHandling is not needed.
using System;
using System.Linq;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GeoJSON.Net.Converters
{
    internal class GeometryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IGeometryObject).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var geometry = (IGeometryObject)value;
            writer.WriteStartObject();
            writer.WritePropertyName("type");
            writer.WriteValue(geometry.Type.ToString());
            writer.WritePropertyName("coordinates");
            // Only Point and LineString are written here, each position without altitude, while
            // GeoJSON.Net handles every geometry type.
            switch (geometry)
            {
                case Point point:
                    WritePosition(writer, point.Coordinates);
                    break;

                case LineString lineString:
                    writer.WriteStartArray();
                    foreach (var position in lineString.Coordinates)
                    {
                        WritePosition(writer, position);
                    }
                    writer.WriteEndArray();
                    break;

                default:
                    throw new JsonSerializationException($"Unsupported geometry {value.GetType()}");
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var geometry = JObject.Load(reader);
            var typeName = (string)geometry["type"];
            if (!Enum.TryParse(typeName, false, out GeoJSONObjectType type))
            {
                throw new JsonSerializationException($"Unsupported geometry type '{typeName}'");
            }

            var coordinates = geometry["coordinates"] as JArray
                ?? throw new JsonSerializationException($"{type} without coordinates");
            switch (type)
            {
                case GeoJSONObjectType.Point:
                    return new Point(ReadPosition(coordinates));

                // Any parsed type other than Point goes down the LineString path here, unlike
                // GeoJSON.Net, which builds the matching geometry.
                default:
                    return new LineString(coordinates.Select(ReadPosition).ToList());
            }
        }

        private static void WritePosition(JsonWriter writer, IPosition position)
        {
            writer.WriteStartArray();
            writer.WriteValue(position.Longitude);
            writer.WriteValue(position.Latitude);
            writer.WriteEndArray();
        }

        private static IPosition ReadPosition(JToken token)
        {
            var values = token as JArray;
            if (values == null || values.Count < 2)
            {
                throw new JsonSerializationException($"Not a GeoJSON position: {token}");
            }

            // A third, altitude value is dropped here.
            return new Position(values[1].Value<double>(), values[0].Value<double>());
        }
    }
}
