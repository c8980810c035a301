/*
 * Carries navigation options for the main view model. Its defaults give a parameterless instance
 * forced manual mode, empty strings instead of null, and planned-route ordering turned off.
 */
using System;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.ViewModels.Main
{
    public class MainViewModelNavigationParameters
    {
        #region Constructors

        public MainViewModelNavigationParameters()
        {
            Mode = InitializeModeEnum.ForceManual;
            JsonServicesIds = String.Empty;
            LastSelectedServiceId = String.Empty;
            MessageToShow = String.Empty;
            ViewId = String.Empty;
            ServicesOrderByPlannedRoute = false;
        }

        #endregion

        public InitializeModeEnum Mode { get; set; }
        public string JsonServicesIds { get; set; }
        public string LastSelectedServiceId { get; set; }
        public string MessageToShow { get; set; }
        public string ViewId { get; set; }
        public bool ServicesOrderByPlannedRoute { get; set; }

    }
}
