using System;

namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// The outcome of a route-planning request, holding totals as whole minutes and kilometres.
    /// </summary>
    public class PlanRouteResult
    {
        /// <summary>
        /// Type of result
        /// </summary>
        public PlanRouteResultEnum ResultType { get; set; }

        /// <summary>
        /// Details if the api call was not succesfull
        /// </summary>
        public string ErrorDetails { get; set; }

        /// <summary>
        /// The total number of route stops
        /// </summary>
        public Int32 RouteStops { get; set; }

        /// <summary>
        /// The total minutes of the route
        /// </summary>
        public int RouteMinutes { get; set; }

        /// <summary>
        /// The total kilometers of the route
        /// </summary>
        public int RouteKms { get; set; }
    }
}
