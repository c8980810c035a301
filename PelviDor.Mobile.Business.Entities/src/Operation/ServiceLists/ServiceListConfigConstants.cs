/*
 * Holds the fixed command names used by the service list and the two targets of a push-navigation
 * command.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    public static class ServiceListConfigConstants
    {
        public const string ManualSortCommand = "ManualSortCommand";
        public const string NavigateFromPushCommand = "NavigateFromPushCommand";
        public const string SettingServiceCommand = "SettingServiceCommand";

        /// <summary>
        /// These two values drop the NavigateFromPushCommand prefix that their names carry.
        /// </summary>
        public const string NavigateFromPushCommandPendingServices = "PendingServices";
        public const string NavigateFromPushCommandServicesLate = "ServicesLate";
    }
}
