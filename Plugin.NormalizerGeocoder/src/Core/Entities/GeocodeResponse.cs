using System.Collections.Generic;

namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// Answer of the geocoding service: its status text, its error message and the results.
    /// </summary>
    public class GeocodeResponse<T>
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public List<T> Results { get; set; } = new List<T>();
    }
}
