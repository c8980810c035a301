// Stand-in for GeoJSON.Net written for this project: the GeoJSON Point geometry.
using System;

namespace GeoJSON.Net.Geometry
{
    public class Point : IGeometryObject
    {
        public Point(IPosition coordinates)
        {
            Coordinates = coordinates ?? throw new ArgumentNullException(nameof(coordinates));
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.Point;

        public IPosition Coordinates { get; }
    }
}
