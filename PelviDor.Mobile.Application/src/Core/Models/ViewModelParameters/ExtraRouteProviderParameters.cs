/*
 * Mutable data holder with route code and description, a code, a time, serialized platforms, a
 * numeric stop type, merchandise type, delivery date, reason, and service and vehicle type ids.
 * Unset ids are zero and unset dates are DateTime.MinValue.
 */
using System;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ExtraRouteProviderParameters
    {
        public string RouteCode { get; set; }

        public string RouteDescription { get; set; }

        public string Code { get; set; }

        public DateTime Time { get; set; }

        public string PlatformsSerialized { get; set; }

        public int StopType { get; set; }

        public string MerchandiseType { get; set; }

        public DateTime DeliveryDate { get; set; }

        public string RouteReason { get; set; }

        public int ServiceTypeId { get; set; }

        public int VehicleTypeId { get; set; }
    }
}
