/*
 * Holds a service number with its latitude, longitude and place identifier, all stored as strings.
 */
using GeoJSON.Net.Geometry;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    public class ServiceGpsLocation
    {
        public string ServiceNumber { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PlaceId { get; set; }
    }
}
