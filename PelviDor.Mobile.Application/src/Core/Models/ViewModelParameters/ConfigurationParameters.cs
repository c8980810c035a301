/*
 * Passes a mode, a user string and the CalledFromLogin flag, and none of them is validated or
 * defaulted.
 */
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ConfigurationParameters
    {
        #region Properties

        public InitializeModeEnum Mode { get; set; }

        public string User { get; set; }

        public bool CalledFromLogin { get; set; }

        #endregion
    }
}
