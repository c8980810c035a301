using System.Linq;
using System.Reflection;

namespace PelviDor.Mobile.Plugins.Courier
{
    /// <summary>
    /// Settings for the courier API, checked as a whole by IsValid before every call the service
    /// makes.
    /// </summary>
    public class CourierConfiguration
    {
        /// <summary>
        /// Captured once per instance so IsValid does not repeat the reflection lookup on every
        /// call.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<PropertyInfo> _propertiesList;

        /// <summary>
        /// (Required) The URI that will be used to execute all other requests
        /// </summary>
        public string BaseURI { get; set; }
        /// <summary>
        /// (Required) Formated string indicating where will be the authentification made. Should be in the folowing form:
        /// </summary>
        /// <example>Authentification should be in the following form : BaseURI + /Token</example>
        public string AuthorizationURI { get; set; }
        /// <summary>
        /// (Required) Formated string indicating from where will be the delivery parcels deposited. Should be in the folowing form: BaseURI + /deliveries
        /// </summary>
        /// <example>Delivery parcel URI should be in the following form : BaseURI + /deliveries </example>
        public string DeliveryParcelURI { get; set; }
        /// <summary>
        /// (Required) Formated string indicating from where will be the events returned for an specific delivery parcel. Should be in the folowing form: BaseURI + /deliveries/tracking_code/events
        /// </summary>
        /// <example>Events URI should be in the following form : BaseURI + /deliveries/tracking_code/events </example>
        public string DeliveryParcelEventsURI { get; set; }
        /// <summary>
        /// (Required) Formated string indicating from where will be the delivery parcels cancelled. Should be in the folowing form: BaseURI + /deliveries/tracking_code
        /// </summary>
        /// <example>Delivery parcel cancellation URI should be in the following form : BaseURI + /deliveries/tracking_code </example>
        public string DeliveryParcelCancelURI { get; set; }
        /// <summary>
        /// (Required) Formated string indicating from where will be the delivery parcels returned. Should be in the folowing form: BaseURI + /deliveries/tracking_code/retry
        /// </summary>
        /// <example>Delivery parcel return URI should be in the following form : BaseURI + /deliveries/tracking_code/retry </example>
        public string DeliveryParcelRetryURI { get; set; }
        /// <summary>
        /// (Required) Client Id
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// (Required) Client Secret
        /// </summary>
        public string ClientSecretId { get; set; }
        /// <summary>
        /// (Required) External Id
        /// </summary>
        public string ExternalId { get; set; }
        /// <summary>
        /// (Required) Phone number from where the call will be issued
        /// </summary>
        public string PhoneSupport { get; set; }
        /// <summary>
        /// (Required) Collaborator user name for internal registration
        /// </summary>
        public string Username { get; set; }

        public CourierConfiguration()
        {
            // GetType() returns the runtime type, so public properties added by a subclass are
            // checked too and must also be strings.
            _propertiesList = GetType().GetProperties();
        }

        /// <summary>
        /// Checks that all public string properties of this class are not null or empty
        /// </summary>
        /// <returns><c>true</c> if no property is null or empty, otherwise returns <c>false</c></returns>
        public bool IsValid()
        {
            // Every public property is required; one null or empty value fails the whole
            // configuration.
            foreach (var property in _propertiesList)
            {
                // The cast throws InvalidCastException if a non-string public property is ever
                // added to this class or a subclass.
                if (string.IsNullOrEmpty((string) // We know all the properties are string based
                                              property.GetValue(this)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
