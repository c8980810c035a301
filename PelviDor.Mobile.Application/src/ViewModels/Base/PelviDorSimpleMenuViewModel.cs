/*
 * A base view model for menu screens. On initialization it starts the business logic with login
 * and checks GPS only if that succeeds. It then starts the business logic again behind a busy
 * message, unless a subclass turns that step off. It also sends analytics events: screen entry
 * when the view is shown, option presses when auto-logging is on, and back presses every time,
 * each before the base handler runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.ViewModels;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.ViewModels.Base
{
    public class PelviDorSimpleMenuViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Subclasses return false to skip only the second startup call; the startup with login
        /// still runs.
        /// </summary>
        protected virtual bool EnsureBusinessLogicIsStartedOnInitialize => true;

        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.AlwaysUseAnewThatCurrentOrDefault;

        public PelviDorSimpleMenuViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        { }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The GPS check runs only when startup and login report success; otherwise the code
            // goes straight to the busy-block startup.
            if (await BusinessLogicBootstrapper.StartupBusinessLogicAndLoginAsync())
            {
                await this.EnsureGpsIsEnabledAsync(GpsManager);
            }

            // After gps check is OK also, we have to ensure BL is started (typically before allow using some functionality)
            await DoWorkAsync(async () =>
            {
                if (EnsureBusinessLogicIsStartedOnInitialize)
                {
                    await BusinessLogicBootstrapper.StartupBusinessLogicAsync();
                }
            }, TextSource.GetText("Message_Busy_Loading"), false);
        }        

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Send an analytics toolbar pressed event
            if (AutoLogToolbarItem)
            {
                // The event is awaited before the base class handles the option, so it is sent
                // first.
                await AnalyticsManager.ToolbarItemAsync(this, selectedOptionId, await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }
        
        protected override void AddAdvanceOption(IList<IOption> options)
        {
            // Add advance option by default
            options.Add(new Option(Constants.OPTIONBASE_ADVANCE, TextSource.GetText(Constants.OPTIONBASE_ADVANCE.ResourceKey), ProcessOptionCommand, false));
        }

        protected override async Task OnViewShownAsync()
        {
            // Screen entry is logged before the base shown handling runs.
            await AnalyticsManager.ScreenEnteredAsync(this, await GetHintForAnalyticsAsync());

            // Last step
            await base.OnViewShownAsync();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and base.OnBack runs only after the
        /// analytics call completes.
        /// </summary>
        protected override async void OnBack()
        {
            // Send an analytics toolbar pressed event
            await AnalyticsManager.ToolbarItemAsync(this, "Back", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());

            base.OnBack();
        }
    }
}
