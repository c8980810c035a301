/*
 * Holds one IAllServiceListConfigs in a static property set by BootStrap and exposes its per-list
 * settings as extension methods on ServiceListDefinition. BootStrap must run first; until then
 * every other extension throws a NullReferenceException because the property is still null.
 */
using System;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    /// <summary>
    /// Service list definitions data access
    /// </summary>
    public static class ServiceListDefinitionsExtensions
    {
        /// <summary>
        /// All Service list Config
        /// </summary>
        public static IAllServiceListConfigs AllServiceListConfigService { get; private set; }

        public static void BootStrap(this IAllServiceListConfigs allServiceListConfigs)
        {
            // A null argument is rejected, and a later call replaces the service for every caller,
            // since the property is static.
            AllServiceListConfigService = allServiceListConfigs ?? throw new ArgumentNullException(nameof(allServiceListConfigs));
        }

        /// <summary>
        /// Each extension only forwards to the registered service, so its behaviour comes entirely
        /// from that implementation.
        /// </summary>
        public static bool HasManualSort(this ServiceListDefinition serviceListDefinition)
        {
            return AllServiceListConfigService.HasManualSort(serviceListDefinition);
        }

        public static bool NavigateToPendingServicesOnPushNotification(this ServiceListDefinition serviceListDefinition)
        {
            return AllServiceListConfigService.NavigateToPendingServicesOnPushNotification(serviceListDefinition);
        }

        public static bool NavigateToServicesLateOnPushNotification(this ServiceListDefinition serviceListDefinition)
        {
            return AllServiceListConfigService.NavigateToServicesLateOnPushNotification(serviceListDefinition);
        }

        public static ServiceListFieldsConfig GetServiceListFieldsConfig(this ServiceListDefinition serviceListDefinition)
        {
            return AllServiceListConfigService.GetServiceListFieldsConfig(serviceListDefinition);
        }
    }
}
