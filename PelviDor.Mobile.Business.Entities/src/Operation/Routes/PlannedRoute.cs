using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// A stored route plan. Its collections are kept as serialized strings and must be deserialized
    /// before use.
    /// </summary>
    public class PlannedRoute
    {
        public Guid Id { get; set; }
        public string User { get; set; }
        public string SerializedStops { get; set; }//Could be deserialized as a List<PlannedRouteStop>
        public string SerializedPoints { get; set; }//Could be deserialized as a List<PlannedRoutePoint>
        public string SerializedApiRequest { get; set; }//Could be deserialized as SearchRoute
        public string SerializedPlannedRouteRequest { get; set; }//Could be deserialized as PlannedRouteRequest
        /// <summary>
        /// Services left out of the plan, and the reasons why, both serialized.
        /// </summary>
        public string SerializedExcludedServices { get; set; }
        public string SerializedExcludedServicesReasons { get; set; }

        public double Minutes { get; set; }
        public double Kms { get; set; }
        public int StopsCount { get; set; }
        public DateTime CreationDate { get; set; }
        public string StartingPlace { get; set; }
    }
}
