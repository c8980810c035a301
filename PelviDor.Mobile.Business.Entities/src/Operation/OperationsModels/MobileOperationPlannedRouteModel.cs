/*
 * Planned-route summary on top of MobileOperationBaseModel. Every field is a string, including
 * counts such as RouteStops, RouteKms and NumberOfServices, so any number formatting is done by
 * whoever fills it.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationPlannedRouteModel : MobileOperationBaseModel
    {
        public string RouteStatus { get; set; }

        public string RouteStops { get; set; }

        public string RouteMinutes { get; set; }

        public string RouteKms { get; set; }

        public string NumberOfServices { get; set; }

        public string Vehicles { get; set; }

        public string VehicleTypes { get; set; }

        public string ServiceNumbers { get; set; }
    }
}
