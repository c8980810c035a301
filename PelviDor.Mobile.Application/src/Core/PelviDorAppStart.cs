/*
 * Starts the app on InitializationViewModel through MvvmCross, but skips that first navigation
 * while the injected business logic bootstrapper reports first-execution mode. The mode is read
 * each time the first view model is requested, not when the object is built.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Common;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Core
{
    public class PelviDorAppStart : MvxAppStart<InitializationViewModel>
    {
        #region Constructor

        public PelviDorAppStart(
            IMvxApplication application,
            IMvxNavigationService navigationService,
            IBusinessLogicBootstrapper businessLogicBootstrapper) : base(application, navigationService)
        {
            // A null bootstrapper fails here, so NavigateToFirstViewModel can read its mode
            // without a null check.
            this.BusinessLogicBootstrapper = businessLogicBootstrapper ?? throw new ArgumentNullException(nameof(businessLogicBootstrapper));
        }

        #endregion

        #region Properties

        public IBusinessLogicBootstrapper BusinessLogicBootstrapper { get; }

        #endregion

        #region Methods

        #region Overrides

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            // In FirstExecution mode this class shows no view model and the hint is dropped.
            if (BusinessLogicBootstrapper.AppInitializationMode == AppInitializeModeEnum.FirstExecution)
                return;

            await base.NavigateToFirstViewModel(hint);
        }

        #endregion

        #endregion
    }
}
