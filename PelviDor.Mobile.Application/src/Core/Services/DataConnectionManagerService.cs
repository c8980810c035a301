/*
 * Implements IDataConnectionManager with SwitchRadio and Reset bodies that are empty, so calling
 * either has no effect.
 */
using PelviDor.Mobile.Libraries.Interfaces.Device;

namespace PelviDor.Mobile.Application.Core.Services
{
    public class DataConnectionManagerService : IDataConnectionManager
    {
        #region Public methods

        public void SwitchRadio(bool on)
        {
        }

        public void Reset()
        {
        }

        #endregion
    }
}
