/*
 * Pairs a PlannedRouteVehicleTypeEnum value with a description string.
 */
using PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Business.Entities.Configuration
{
    public class PlannedRouteVehicleTypeInfo
    {
        public PlannedRouteVehicleTypeEnum Id { get; set; }
        public string Description { get; set; }
    }
}
