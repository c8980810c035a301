/*
 * Carries a single flag, IsNotificationContext, to whichever view model receives these parameters.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class AcceptanceTermsParameters
    {
        #region Properties

        public bool IsNotificationContext { get; set; }

        #endregion
    }
}
