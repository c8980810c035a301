/*
 * Direction of a fence crossing, as reported to the geofencing listener.
 */
namespace PelviDor.Mobile.Plugins.GpsExtended.Geofencing
{
    public enum GeofenceTransitionTypeEnum
    {
        Enter, Exit
    }
}
