
/*
 * Payload for a geolocated service operation: the service's own address, locality, province and
 * postal code next to a located place with id, country code, formatted address and coordinates,
 * plus provider, a serialized result string, state and parent service number.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceGeolocatedModel : MobileOperationBaseModel
	{
		public string ServiceNumber { get; set; }

		public int AutoLocation { get; set; }

        public string PlaceId { get; set; }

        public string CountryCode { get; set; }

        public string FormattedAddress { get; set; }

        /// <summary>
        /// Coordinates are strings, so no numeric parsing happens here.
        /// </summary>
        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string ServiceDate { get; set; }

        public string ServiceAddress { get; set; }

        public string ServiceLocality { get; set; }

        public string ServiceProvince { get; set; }

        public string ServicePostalCode { get; set; }

        public string Provider { get; set; }

        public string SerializedResult { get; set; }

        public string State { get; set; }

        public string ParentServiceNumber { get; set; }
    }
}
