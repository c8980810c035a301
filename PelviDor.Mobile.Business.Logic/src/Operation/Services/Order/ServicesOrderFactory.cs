namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using System;
    using System.Threading.Tasks;
    using Entities.Operation;
    using Libraries.CustomExceptions;
    using System.Collections.Generic;

    /// <summary>
    /// The factory to create service order object depends on the the service order type.
    /// </summary>
    public static class ServicesOrderFactory
    {
        /// <summary>
        /// The services order types
        /// </summary>
        private static Dictionary<ServicesOrderEnum, Type> _servicesOrderTypes = new Dictionary<ServicesOrderEnum, Type>
        {
            {ServicesOrderEnum.ByAddress, typeof(ServicesOrderByStreet)},
            {ServicesOrderEnum.ByCustomer, typeof(ServicesOrderByCustomer)},
            {ServicesOrderEnum.ByDate, typeof(ServicesOrderByDate)},
            {ServicesOrderEnum.Manual, typeof(ServicesOrderManual)},
            {ServicesOrderEnum.ByPlannedRoute, typeof(ServicesOrderByPlannedRoute)},
            // The stored states with no order chosen (-1 cleared for a new user, None when none is
            // stored, PACKAGENUMBER after a reorder made outside the services screen) list by
            // date, the order the main screen starts with.
            {ServicesOrderEnum.Unknown, typeof(ServicesOrderByDate)},
            {ServicesOrderEnum.None, typeof(ServicesOrderByDate)},
            {ServicesOrderEnum.PACKAGENUMBER, typeof(ServicesOrderByDate)},
        };

        /// <summary>
        /// Get the service order object implementation for the service order type.
        /// </summary>
        /// <param name="servicesOrderType">Type of the services order.</param>
        /// <returns>ServicesOrderBase object.</returns>
        /// <exception cref="InvalidOperationException">The services order type '{servicesOrderType}' does not exist.</exception>
        public static Task<ServicesOrderBase> GetServicesOrderAsync(ServicesOrderEnum servicesOrderType)
        {
            // Only the order types registered in _servicesOrderTypes are supported; any other
            // value throws instead of falling back to a default.
            if (!_servicesOrderTypes.ContainsKey(servicesOrderType))
            {
                throw new InvalidOperationException($"The services order type '{servicesOrderType}' does not exist.");
            }

            // Each call creates a new instance through its parameterless constructor, so
            // implementations must have one; nothing is cached.
            return Task.FromResult((ServicesOrderBase)Activator.CreateInstance(_servicesOrderTypes[servicesOrderType]));
        }
    }
}
