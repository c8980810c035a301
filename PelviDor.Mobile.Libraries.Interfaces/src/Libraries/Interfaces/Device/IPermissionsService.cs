/*
 * Checks and requests permissions asynchronously, each returning a bool, and the request can first
 * check the status.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    using System.Threading.Tasks;

    public interface IPermissionsService
    {
        Task<bool> CheckPermissionsStatusAsync();
        Task<bool> RequestPermissionsAsync(bool checkBeforeRequesting = false);
    }
}
