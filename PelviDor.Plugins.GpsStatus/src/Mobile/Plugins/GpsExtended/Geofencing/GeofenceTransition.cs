namespace PelviDor.Mobile.Plugins.GpsExtended.Geofencing
{
    /// <summary>
    /// Holds the result of the geofence transition event.
    /// </summary>
    public class GeofenceTransition
    {
        /// <summary>
        /// Gets or sets the associated geofence definition.
        /// </summary>
        public GeofenceDefinition Geofence { get; set; }

        /// <summary>
        /// Gets or sets the triggered transition type.
        /// </summary>
        public GeofenceTransitionTypeEnum TransitionType { get; set; }
    }
}
