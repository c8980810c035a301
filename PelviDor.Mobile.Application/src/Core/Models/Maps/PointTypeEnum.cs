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
        UserSelected,

        /// <summary>
        /// Origin
        /// </summary>
        Origin,

        /// <summary>
        /// Origin Selected
        /// </summary>
        OriginSelected,

        /// <summary>
        /// Destination
        /// </summary>
        Destination,

        /// <summary>
        /// Destination Selected
        /// </summary>
        DestinationSelected,

        /// <summary>
        /// Parcel
        /// </summary>
        Parcel,

        /// <summary>
        /// Parcel Selected
        /// </summary>
        ParcelSelected,

        /// <summary>
        /// Open and idle
        /// </summary>
        OpenIdle,

        /// <summary>
        /// Open and idle, marked
        /// </summary>
        OpenIdleMark,

        /// <summary>
        /// Closed and idle
        /// </summary>
        ClosedIdle,

        /// <summary>
        /// Open and in operation
        /// </summary>
        OpenInOperation,

        /// <summary>
        /// Open and in operation, marked
        /// </summary>
        OpenInOperationMark,

        /// <summary>
        /// Closed and in operation
        /// </summary>
        ClosedInOperation
    }
}
