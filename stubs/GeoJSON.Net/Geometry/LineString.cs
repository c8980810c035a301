// Stand-in for GeoJSON.Net written for this project: the GeoJSON LineString geometry.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GeoJSON.Net.Geometry
{
    public class LineString : IGeometryObject
    {
        public LineString(IEnumerable<IPosition> coordinates)
        {
            if (coordinates == null)
            {
                throw new ArgumentNullException(nameof(coordinates));
            }

            // Fewer than two positions are accepted here, while GeoJSON.Net throws for them.
            Coordinates = new ReadOnlyCollection<IPosition>(coordinates.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.LineString;

        public ReadOnlyCollection<IPosition> Coordinates { get; }
    }
}
