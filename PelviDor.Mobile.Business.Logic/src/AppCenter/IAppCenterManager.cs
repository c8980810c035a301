/*
 * Contract for App Center setup, manual update checks and fetching the running version's release
 * details from the App Center API.
 */
using PelviDor.Mobile.Business.Entities.AppCenter;
using PelviDor.Mobile.Business.Entities.Configuration;
using JalvaNex.Libraries.Utilities.Results;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.AppCenter
{
    public interface IAppCenterManager
    {
        #region Public methods

        Task InitializeAsync(ServerChannelInfo serverChannel);
        Task CheckForUpdateAsync();
        Task<FunctionResult<ReleaseDetailedInfo>> GetReleaseDetailsAsync();
        #endregion Public methods
    }
}
