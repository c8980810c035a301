using JalvaNex.Libraries.Utilities.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Models.Routes
{
    /// <summary>
    /// <see cref="RoutesVisibleFieldsEnum"/>	Enumerate for each value
    /// that can be show in the item container of route .
    /// </summary>
    public enum RoutesVisibleFieldsEnum
    {
        /// <summary>
        /// Vehicle type and service name to show.
        /// </summary>
        [StringValue("Label_item_VehicleTypeAndService")]
        VehicleTypeAndService = 1,
        /// <summary>
        /// Latest real hour to show.
        /// </summary>
        [StringValue("Label_item_LatestRealHour")]
        RealLatestHour = 2,
        /// <summary>
        /// Nothing to show.
        /// </summary>
        None = 4
    }
}
