using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Main;
using JalvaNex.Plugins.Notification;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross.Localization;
using PelviDor.Mobile.Application.ViewModels.Base;

namespace PelviDor.Mobile.Application.Core.Extensions
{
    /// <summary>
    /// <see cref="ViewModelExtensions"/> contain extension methods for View Models in order to have a single implementation of the common methods.
    /// </summary>
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Get a instance of <see cref="ConfirmationRouteStop"/> 
        /// </summary>
        /// <param name="viewModel">Current view model instance</param>
        /// <param name="plannedRouteStop">Instance of planned route stop object</param>
        /// <param name="showPointCommand">Instance of show point command for the service</param>
        /// <param name="serviceListFieldsConfigSettings">Service list fields config setting</param>
        /// <returns>Task with instance of object result: <see cref="ConfirmationRouteStop"/></returns>      
        public static async Task<ConfirmationRouteStop> GetConfirmationRouteStopAsync(
            this PelviDorViewModel viewModel,
            PlannedRouteStop plannedRouteStop,
            ICommand showPointCommand,
            List<ServiceListFieldsConfigSetting> serviceListFieldsConfigSettings)
        {
            // Services come back from the shared AllServices instance, which must finish loading
            // before the lookup, so a stop with no service numbers yields an empty list rather
            // than a failure.
            var services = (await AllServices.Instance).GetServices(plannedRouteStop.ServicesNumbers.ToList());

            var serviceDetailsItems = new List<IServicePresentation>();
            // Presentations are built one at a time and added in the same order as the services,
            // so the confirmation lists them in lookup order.
            foreach (var service in services)
            {
                // The return-types factory is awaited again for each service; every presentation
                // uses the ProgrammedStartTime ordering and passes false for the final flag.
                serviceDetailsItems.Add(await service.GetServicePresentation(
                    serviceListFieldsConfigSettings,
                    ServicesOrderEnum.ProgrammedStartTime,
                    await viewModel.ServiceReturnTypesFactory.LoadAndGetInstanceAsync(),
                    false));
            }

            // The show-point command is handed through unchanged, so the confirmation triggers
            // whatever command the caller supplied for the stop.
            return new ConfirmationRouteStop(
                plannedRouteStop,
                serviceDetailsItems,
                showPointCommand);
        }

        /// <summary>
        /// Check if GPS information is valid then it would publish error notification
        /// <br/>
        /// Plan route view model logic
        /// </summary>
        /// <param name="viewModel">Current view model instance</param>
        /// <param name="gpsInformation">Instance of GPS Information object</param>
        /// <param name="notificationService">Notification service</param>
        /// <param name="textSource">Text</param>
        /// <returns>Return True if HasDefaultValue is true; Otherwise False</returns>
        public static Task<bool> HasInvalidGpsInfoAsync(
            this PlanRouteViewModel viewModel,
            GpsInformation gpsInformation,
            INotificationService notificationService,
            IMvxLanguageBinder textSource) => ((PelviDorViewModel)viewModel).HasInvalidGpsInfoAsync(gpsInformation, notificationService, textSource);

        /// <summary>
        /// Check if GPS information is valid then it would publish error notification
        /// <br/>
        /// Plan route select services view model logic
        /// </summary>
        /// <param name="viewModel">Current view model instance</param>
        /// <param name="gpsInformation">Instance of GPS Information object</param>
        /// <param name="notificationService">Notification service</param>
        /// <param name="textSource">Text</param>
        /// <returns>Return True if HasDefaultValue is true; Otherwise False</returns>
        public static Task<bool> HasInvalidGpsInfoAsync(
            this PlanRouteSelectServicesViewModel viewModel,
            GpsInformation gpsInformation,
            INotificationService notificationService,
            IMvxLanguageBinder textSource) => ((PelviDorViewModel)viewModel).HasInvalidGpsInfoAsync(gpsInformation, notificationService, textSource);

        /// <summary>
        /// Check if GPS information is valid then it would publish error notification
        /// </summary>
        /// <param name="viewModel">Current view model instance</param>
        /// <param name="gpsInformation">Instance of GPS Information object</param>
        /// <param name="notificationService">Notification service</param>
        /// <param name="textSource">Text</param>
        /// <returns>Return True if HasDefaultValue is true; Otherwise False</returns>
        public static async Task<bool> HasInvalidGpsInfoAsync(
            this PelviDorViewModel viewModel,
            GpsInformation gpsInformation,
            INotificationService notificationService,
            IMvxLanguageBinder textSource)
        {
            // A null GPS object counts as invalid, just like one that still holds its default
            // value, so callers never need their own null check before planning a route.
            if (gpsInformation?.HasDefaultValue ?? true)
            {
                // The error is published before true is returned, so a caller that stops on true
                // has already shown the driver the missing-location message.
                await notificationService.PublishErrorNotificationAsync(
                    textSource.GetText("Message_Error_NoLocationForRoutePlan"));

                return true;
            }

            // Only here does nothing get published; a real location reaches the caller silently.
            return false;
        }
    }
}
