/*
 * Checks and requests location permission synchronously, and the request can first check the
 * status.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    public interface ILocationPermissionService
    {
        bool CheckLocationPermissionStatus();
        void RequestLocationPermission(bool checkBeforeRequesting = false);
    }
}
