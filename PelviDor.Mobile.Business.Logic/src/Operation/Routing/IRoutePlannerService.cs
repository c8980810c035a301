/*
 * Declares the route-planning calls. The point and stop lookups come in a parameterless async form
 * and in a form that takes a PlannedRoute. PlanRouteAsync takes either a request or a list of
 * stops, together with a CancellationToken. The other members save planned routes, delete them
 * all, or check or read them.
 */
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Routing
{
    public interface IRoutePlannerService
    {
        Task<IEnumerable<IPosition>> GetPointsAsync();

        IEnumerable<IPosition> GetPoints(PlannedRoute route);

        Task<IEnumerable<PlannedRouteStop>> GetStopsAsync();

        IEnumerable<PlannedRouteStop> GetStops(PlannedRoute route);

        PlannedRouteStop GetExcludedServices(PlannedRoute route);

        Task<bool> IsDailyLimitExpiredAsync();

        Task InvalidateRouteStopsAsync(IEnumerable<string> serviceNumbers, bool sendMobileOperation);

        /// <summary>
        /// The result tuple carries Success and Cancelled as separate flags beside the route.
        /// </summary>
        Task<(bool Success, bool Cancelled, PlannedRoute route)> PlanRouteAsync(PlanRouteRequest routeRequest, CancellationToken cancellationToken);

        Task<(bool Success, bool Cancelled, PlannedRoute route)> PlanRouteAsync(IEnumerable<PlannedRouteStop> routeStops, CancellationToken cancellationToken);

        Task SaveAsync(PlannedRoute plannedRoute);

        Task<bool> StopsExistAsync();

        Task<System.DateTime> GetCreationDateAsync();

        Task<PlanRouteRequest> GetExistingPlanRouteRequest(bool addNewDeliveries, bool addNewPickings);

        /// <summary>
        /// One overload checks a whole request and the other checks a count of directions.
        /// </summary>
        Task<bool> RequestExceedsMaxLocations(PlanRouteRequest routeRequest);

        Task<bool> RequestExceedsMaxLocations(int totalDirectionsToPlan);

        Task DeleteAllPlanRoutesAsync();
    }
}
