using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    /// <summary>
    /// Helpers shared by the operation builders.
    /// </summary>
    public static class MobileOperationsAuxiliaryMethods
    {
        /// <summary>
        /// Get the service type code of an operation ("E" delivery, "R" pickup)
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public static string GetServiceType(ServiceTypeEnum serviceType)
        {
            // Every type other than these two is treated as a pickup, including any value added
            // later.
            if (serviceType == ServiceTypeEnum.Delivery || serviceType == ServiceTypeEnum.PlatformDelivery)
            {
                return "E";
            }

            return "R";
        }
    }
}
