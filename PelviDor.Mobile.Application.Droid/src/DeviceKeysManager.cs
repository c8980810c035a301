/*
 * Applies a hardware-key configuration string by passing it to a new EmdkManagerListener and
 * calling Initialize on it, then returns an already-completed task. Exceptions are logged and not
 * rethrown.
 */
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Logging;

using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid
{
    /// <summary>
    /// Device key manager for Android.
    /// </summary>
    public class DeviceKeysManager : IDeviceKeysManager
    {
        #region IDeviceKeysManager

        /// <summary>
        /// Configuration of device hardware keys.
        /// </summary>
        /// <param name="keysConfiguration"></param>
        /// <returns></returns>
        public Task ConfigureKeysAsync(string keysConfiguration)
        {
            try
            {
                var emdkListener = new EmdkManagerListener(keysConfiguration);
                emdkListener.Initialize();
                return Task.FromResult(true);
            }
            catch (System.Exception ex)
            {
                // Returns the same completed result as the success path, so a failure shows up
                // only in the log.
                LoggingManager.Instance.ErrorAsync(ex, "Error on 'DeviceKeysManager.ConfigureKeysAsync'.");
                return Task.FromResult(true);
            }
        }

        #endregion
    }
}
