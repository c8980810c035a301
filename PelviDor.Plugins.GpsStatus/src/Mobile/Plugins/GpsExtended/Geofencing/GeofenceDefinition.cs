namespace PelviDor.Mobile.Plugins.GpsExtended.Geofencing
{
    /// <summary>
    /// Defines a target geofence with a fixed center radius.
    /// </summary>
    public class GeofenceDefinition
    {
        /// <summary>
        /// Gets or sets the center latitude of the geofence.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the center longitude of the geofence.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Gets or sets the target radius of the geofence.
        /// </summary>
        public float Radius { get; set; }

        /// <summary>
        /// Gets or sets an identifier of the geofence.
        /// </summary>
        public string Id { get; set; }
    }
}
