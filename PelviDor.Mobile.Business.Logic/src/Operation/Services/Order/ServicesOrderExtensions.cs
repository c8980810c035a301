namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using PelviDor.Mobile.Business.Entities.Operation;
    
    /// <summary>
    /// Extensions for ServicesOrderEnum
    /// </summary>
    public static class ServicesOrderExtensions
    {

        /// <summary>
        /// Determines whether this instance is isOrderByAddress.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <returns><c>true</c> if the specified is isOrderByAddress; otherwise, <c>false</c>.</returns>
        public static bool IsOrderByAddress(this ServicesOrderEnum order)
        {
            // Helpers that let callers test the order type without comparing enum values directly.
            return order == ServicesOrderEnum.ByAddress;
        }

        /// <summary>
        /// Determines whether this instance is isOrderByCustomer.
        /// </summary>
        /// <param name="order">The order.</param>
        /// <returns><c>true</c> if the specified is isOrderByCustomer; otherwise, <c>false</c>.</returns>
        public static bool IsOrderByCustomer(this ServicesOrderEnum order)
        {
            return order == ServicesOrderEnum.ByCustomer;
        }
    }
}
