using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Plugins.GpsExtended.Geofencing
{
    /// <summary>
    /// Initialize first, because the other calls do nothing until it has run.
    /// </summary>
    public interface IGeofencingManager
    {
        /// <summary>
        /// Initializes the geofencing manager with a listener.
        /// </summary>
        Task InitializeAsync(IGeofencingListener listener);

        /// <summary>
        /// Stops monitoring all geofence regions.
        /// </summary>
        Task StopMonitoringAsync();

        /// <summary>
        /// Adds a target geofence to monitor.
        /// </summary>
        Task AddFenceAsync(GeofenceDefinition geofence);

        /// <summary>
        /// Adds a set of target geofences to monitor.
        /// </summary>
        Task AddFencesAsync(IEnumerable<GeofenceDefinition> geofences);

        /// <summary>
        /// Removes a specific target geofence from being monitored.
        /// </summary>
        Task RemoveFenceAsync(string fenceId);

        /// <summary>
        /// Removes all target geofences from being monitored.
        /// </summary>
        Task ClearFencesAsync();
    }
}
