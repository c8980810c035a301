/*
 * Contract for starting the business logic, with or without login, and for reading and setting the
 * app's initialisation mode.
 */
using PelviDor.Mobile.Business.Logic.Common;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic
{
    public interface IBusinessLogicBootstrapper
    {
        #region Public methods
        AppInitializeModeEnum AppInitializationMode { get; }

        void SetInitializationMode(AppInitializeModeEnum initializationMode);
        Task<bool> StartupBusinessLogicAndLoginAsync();
        Task StartupBusinessLogicAsync();
        #endregion Public methods
    }
}
