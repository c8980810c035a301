namespace PelviDor.Mobile.Application.Core.Models.Maps
{
    /// <summary>
    /// <see cref="PointTypeEnum"/> defines the values of point type.
    /// </summary>
    public enum PointTypeEnum
    {
        /// <summary>
        /// Delivery
        /// </summary>
        Delivery,

        /// <summary>
        /// Picking
        /// </summary>
        Picking,

        Pickup = Picking,

        /// <summary>
        /// User
        /// </summary>
        User,

        /// <summary>
        /// Delivery Selected
        /// </summary>
        DeliverySelected,

        /// <summary>
        /// Picking Selected
        /// </summary>
        PickingSelected,

        /// <summary>
        /// User Selected
        /// </summary>
        UserSelected
    }
}
