/*
 * Computes one vehicle's route on the device and reports it as a RouteSolution. OptimizeRouteAsync
 * checks the request with GetRequestError, then runs Solve on a worker thread under a token that
 * combines the caller's cancellation with an optional timeout. Solve walks from the start address,
 * adding travel, waiting and service time in seconds, with CanReach and GetDistanceInMetres
 * supplying the timing and distances. Unassign records each service left out. LatestOptimizeStatus
 * is the only shared state, and each call overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Plugins.Routing.Model.Optimize;
using PelviDor.Mobile.Plugins.Routing.Model.Solution;
using OptimizeService = PelviDor.Mobile.Plugins.Routing.Model.Optimize.Service;

namespace PelviDor.Mobile.Plugins.Routing.Service
{
    /// <summary>
    /// Plans on the device: the services fixed by an "in_direct_sequence" relation first, in their
    /// order, then always the nearest service that can still be reached within its time window.
    /// Distances are straight lines between the points, travelled at the vehicle profile's speed.
    /// </summary>
    public class RoutingService : IRouting
    {
        #region Consts
        private const string IN_DIRECT_SEQUENCE = "in_direct_sequence";
        private const double EARTH_RADIUS_METRES = 6371000d;
        #endregion Consts

        #region Fields
        /// <summary>
        /// Speeds per profile in km/h. Solve divides by 3.6 to get metres per second, so Car gives
        /// 40 / 3.6 ≈ 11.1 m/s. A profile missing from this table makes the lookup in Solve throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<VehicleType.ProfileEnum, double> _speedsInKmh = new Dictionary<VehicleType.ProfileEnum, double>
        {
            { VehicleType.ProfileEnum.Car, 40d },
            { VehicleType.ProfileEnum.Van, 35d },
            { VehicleType.ProfileEnum.Scooter, 30d },
            { VehicleType.ProfileEnum.Bike, 15d },
            { VehicleType.ProfileEnum.Walking, 5d }
        };
        #endregion Fields

        #region Properties
        /// <summary>
        /// It is set to Processing while a call runs, then to Error, Ok or Cancelled by the
        /// outcome. Every call on the same instance overwrites it.
        /// </summary>
        public OptimizeStatusEnum LatestOptimizeStatus { get; private set; } = OptimizeStatusEnum.Ok;
        #endregion Properties

        #region Methods
        public async Task<(OptimizeError Error, OptimizeResult Result)> OptimizeRouteAsync(OptimizeRouteRequest request, string maxSecondsToWaitForResponse, CancellationToken cancellationToken)
        {
            LatestOptimizeStatus = OptimizeStatusEnum.Processing;

            var requestError = GetRequestError(request);
            if (requestError != null)
            {
                LatestOptimizeStatus = OptimizeStatusEnum.Error;
                return (new OptimizeError(requestError), null);
            }

            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // A value that is not a whole number, or is zero or negative, sets no timeout. For
                // example, "30" cancels after 30 seconds, while "abc" or "0" waits only on the
                // caller's token.
                if (int.TryParse(maxSecondsToWaitForResponse, out var maxSeconds) && maxSeconds > 0)
                {
                    timeout.CancelAfter(TimeSpan.FromSeconds(maxSeconds));
                }

                try
                {
                    // Solve checks the token once per chosen service, so a cancellation takes
                    // effect between steps, not within one. A token that is already cancelled
                    // keeps the task from starting.
                    var solution = await Task.Run(() => Solve(request, timeout.Token), timeout.Token);
                    LatestOptimizeStatus = OptimizeStatusEnum.Ok;
                    return (OptimizeError.None, new OptimizeResult { Status = OptimizeStatusEnum.Ok, Solution = solution });
                }
                catch (OperationCanceledException ex)
                {
                    LatestOptimizeStatus = OptimizeStatusEnum.Cancelled;
                    throw new TaskCanceledException("The route optimization was cancelled or took too long.", ex);
                }
            }
        }

        /// <summary>
        /// Checks only the first vehicle, the one Solve plans for. Returns the first problem found
        /// as a message, or null when the request can be planned; a null Services list passes.
        /// </summary>
        private static string GetRequestError(OptimizeRouteRequest request)
        {
            var vehicle = request?.Vehicles?.FirstOrDefault();
            if (vehicle == null)
            {
                return "The request has no vehicle.";
            }
            if (vehicle.StartAddress?.Lat == null || vehicle.StartAddress.Lon == null)
            {
                return $"The vehicle '{vehicle.VehicleId}' has no start location.";
            }

            var serviceWithoutPlace = request.Services?.FirstOrDefault(s => s.Address?.Lat == null || s.Address.Lon == null);
            return serviceWithoutPlace == null ? null : $"The service '{serviceWithoutPlace.Id}' has no location.";
        }

        private static RouteSolution Solve(OptimizeRouteRequest request, CancellationToken cancellationToken)
        {
            var vehicle = request.Vehicles.First();
            var vehicleType = request.VehicleTypes?.FirstOrDefault(t => t.TypeId == vehicle.TypeId);
            // If the vehicle type is not found, or has no profile or no factor, it falls back to
            // Car at factor 1. A Van with SpeedFactor 0.5 gives 35 × 0.5 / 3.6 ≈ 4.9 m/s.
            var metresPerSecond = _speedsInKmh[vehicleType?.Profile ?? VehicleType.ProfileEnum.Car] * (vehicleType?.SpeedFactor ?? 1d) / 3.6d;

            var startTime = vehicle.EarliestStart ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var route = new Route { VehicleId = vehicle.VehicleId };
            route.Activities.Add(new Activity
            {
                Type = Activity.TypeEnum.Start,
                LocationId = vehicle.StartAddress.LocationId,
                Address = vehicle.StartAddress,
                EndTime = startTime
            });

            var solution = new RouteSolution();
            var pending = new List<OptimizeService>(request.Services ?? new List<OptimizeService>());
            var current = vehicle.StartAddress;
            var time = startTime;
            var distance = 0d;

            // The fixed sequence comes first, in its own order.
            var sequence = request.Relations?
                .Where(r => r.Type == IN_DIRECT_SEQUENCE && (r.VehicleId == null || r.VehicleId == vehicle.VehicleId))
                .SelectMany(r => r.Ids ?? new List<string>())
                .Select(id => pending.FirstOrDefault(s => s.Id == id))
                .Where(s => s != null)
                .Distinct()
                .ToList() ?? new List<OptimizeService>();

            // Relations with no VehicleId apply to this vehicle too. Ids with no pending service
            // are dropped, and a repeated id keeps its first place. Each pass places or unassigns
            // one service, so there are at most as many passes as services.
            while (pending.Any())
            {
                cancellationToken.ThrowIfCancellationRequested();

                // A sequenced service that is still pending is taken before any other, whether or
                // not it can be reached. Only after that is the nearest service among those
                // CanReach accepts chosen.
                var next = sequence.FirstOrDefault(pending.Contains)
                    ?? pending.Where(s => CanReach(current, s, time, metresPerSecond))
                              .OrderBy(s => GetDistanceInMetres(current, s.Address))
                              .FirstOrDefault();
                if (next == null)
                {
                    break;
                }

                pending.Remove(next);
                // Only a sequenced service can fail here, because the nearest pick already passed
                // CanReach. The failed service is unassigned, and the vehicle stays at the same
                // place and time for the next pick.
                if (!CanReach(current, next, time, metresPerSecond))
                {
                    Unassign(solution, next);
                    continue;
                }

                var legMetres = GetDistanceInMetres(current, next.Address);
                // Travel time is rounded to whole seconds: 1500 m at 11.1 m/s takes 135 s, so
                // leaving at 1000 means arriving at 1135.
                var arrival = time + (long)Math.Round(legMetres / metresPerSecond);
                var window = next.TimeWindows?.FirstOrDefault();
                // Only the first time window counts, and an early arrival waits. Arriving at 1135
                // with Earliest 1200 begins at 1200; with PreparationTime 60 and Duration 300 it
                // ends at 1560, which is when the next leg starts.
                var begin = Math.Max(arrival, window?.Earliest ?? arrival);
                var end = begin + (next.PreparationTime ?? 0) + (next.Duration ?? 0);

                route.Activities.Add(new Activity
                {
                    Type = Activity.TypeEnum.Client,
                    Id = next.Id,
                    LocationId = next.Address.LocationId,
                    Address = next.Address,
                    ArrTime = arrival,
                    EndTime = end
                });

                distance += legMetres;
                time = end;
                current = next.Address;
            }

            foreach (var service in pending)
            {
                Unassign(solution, service);
            }

            // The return leg adds to time and distance, so CompletionTime includes it. Without
            // ReturnToDepot the route ends at the last service.
            if (vehicle.ReturnToDepot == true)
            {
                var legMetres = GetDistanceInMetres(current, vehicle.StartAddress);
                time += (long)Math.Round(legMetres / metresPerSecond);
                distance += legMetres;
                route.Activities.Add(new Activity
                {
                    Type = Activity.TypeEnum.End,
                    LocationId = vehicle.StartAddress.LocationId,
                    Address = vehicle.StartAddress,
                    ArrTime = time
                });
            }

            // The line runs through every activity's address in order, start and end included. A
            // route that has only its start activity gets no points.
            if (request.Configuration?.Routing?.CalcPoints == true && route.Activities.Count > 1)
            {
                var line = new LineString(route.Activities.Select(a => (IPosition)new Position(a.Address.Lat.Value, a.Address.Lon.Value)));
                route.Points = new ReadOnlyCollection<IGeometryObject>(new List<IGeometryObject> { line });
            }

            solution.Routes.Add(route);
            solution.CompletionTime = time - startTime;
            solution.Distance = (long)Math.Round(distance);
            return solution;
        }

        /// <summary>
        /// False when the service's time window closes before the vehicle can get there.
        /// </summary>
        private static bool CanReach(Address from, OptimizeService service, long time, double metresPerSecond)
        {
            // Only the first window's Latest is checked, and it is compared with the unrounded
            // arrival, not with the end of the service. With no window or no Latest, every service
            // counts as reachable.
            var latest = service.TimeWindows?.FirstOrDefault()?.Latest;
            return latest == null || time + GetDistanceInMetres(from, service.Address) / metresPerSecond <= latest.Value;
        }

        private static void Unassign(RouteSolution solution, OptimizeService service)
        {
            solution.Unassigned.Services.Add(service.Id);
            solution.Unassigned.Details.Add(new UnassignedDetail
            {
                Id = service.Id,
                Reason = "The vehicle cannot reach the service within its time window."
            });
        }

        /// <summary>
        /// Great-circle distance between two points.
        /// </summary>
        private static double GetDistanceInMetres(Address from, Address to)
        {
            // Haversine formula on a sphere of EARTH_RADIUS_METRES: 0.01° of latitude gives
            // 6371000 × 0.01 × π / 180 ≈ 1112 m. GetRequestError ensures every point has
            // coordinates before Solve runs.
            var lat1 = ToRadians(from.Lat.Value);
            var lat2 = ToRadians(to.Lat.Value);
            var deltaLat = lat2 - lat1;
            var deltaLon = ToRadians(to.Lon.Value - from.Lon.Value);
            var a = Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(deltaLon / 2) * Math.Sin(deltaLon / 2);
            return 2 * EARTH_RADIUS_METRES * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees) => degrees * Math.PI / 180d;
        #endregion Methods
    }
}
