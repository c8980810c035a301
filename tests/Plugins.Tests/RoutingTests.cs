/*
 * Runs route optimisation through the MvvmCross routing plugin with one car that starts at a fixed
 * point, and stops that each have a time window and a 300-second service time. Each test reloads
 * the plugin into a fresh container and checks the order of visits, stops left unassigned, totals
 * and route geometry, sequence relations, and the error and cancellation paths.
 * LatestOptimizeStatus keeps the outcome of the last call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeoJSON.Net.Geometry;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using PelviDor.Mobile.Plugins.Routing.Model.Optimize;
using PelviDor.Mobile.Plugins.Routing.Model.Solution;
using PelviDor.Mobile.Plugins.Routing.Service;
using Xunit;
using OptimizeService = PelviDor.Mobile.Plugins.Routing.Model.Optimize.Service;

namespace Plugins.Tests
{
    [Collection("Mvx")]
    public class RoutingTests
    {
        /// <summary>
        /// Times in the request are seconds since the Unix epoch, and every stop and the vehicle
        /// start from this moment.
        /// </summary>
        private const long START = 1765620000;

        /// <summary>
        /// The optional latest time closes a stop's window. Leaving it null keeps the window
        /// open-ended.
        /// </summary>
        private static OptimizeService Stop(string id, double lat, double lon, long? latest = null)
        {
            return new OptimizeService
            {
                Id = id,
                Name = "S-" + id,
                Address = new Address { LocationId = id, Lat = lat, Lon = lon },
                TimeWindows = new List<TimeWindow> { new TimeWindow { Earliest = START, Latest = latest } },
                Duration = 300
            };
        }

        /// <summary>
        /// CalcPoints asks for the route geometry in the solution. The vehicle starts at the point
        /// "CurrentLocationId", south-west of all the stops.
        /// </summary>
        private static OptimizeRouteRequest Request(params OptimizeService[] stops)
        {
            return new OptimizeRouteRequest
            {
                Configuration = new Configuration { Routing = new PelviDor.Mobile.Plugins.Routing.Model.Optimize.Routing { CalcPoints = true } },
                Vehicles = new List<Vehicle> { new Vehicle { VehicleId = "v", TypeId = "t", EarliestStart = START, StartAddress = new Address { LocationId = "CurrentLocationId", Lat = 41.3800, Lon = 2.1700 } } },
                VehicleTypes = new List<VehicleType> { new VehicleType { TypeId = "t", Profile = VehicleType.ProfileEnum.Car, SpeedFactor = 1 } },
                Services = stops.ToList()
            };
        }

        private static IRouting LoadRouting()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            new MvxPluginManager(null).EnsurePluginLoaded<PelviDor.Mobile.Plugins.Routing.Plugin>();
            return Mvx.IoCProvider.Resolve<IRouting>();
        }

        /// <summary>
        /// Reads the visit order from the first route, keeping only client activities so the start
        /// and end activities are left out.
        /// </summary>
        private static List<string> ClientIds(OptimizeResult result) =>
            result.Solution.Routes.First().Activities.Where(a => a.Type == Activity.TypeEnum.Client).Select(a => a.Id).ToList();

        [Fact]
        public async Task Stops_are_visited_nearest_first_and_unreachable_ones_are_left_out()
        {
            var routing = LoadRouting();
            // The "closed" window ends one second before it opens (latest is START - 1), so that
            // stop can never be served.
            var (error, result) = await routing.OptimizeRouteAsync(
                Request(Stop("far", 41.4200, 2.2100), Stop("near", 41.3810, 2.1710), Stop("mid", 41.3900, 2.1800), Stop("closed", 41.3805, 2.1705, latest: START - 1)),
                "30", CancellationToken.None);

            Assert.False(error.HasError);
            // The stops are ordered by their distance from the start point, nearest first.
            Assert.Equal(new[] { "near", "mid", "far" }, ClientIds(result));
            Assert.Equal(new[] { "closed" }, result.Solution.Unassigned.Services);
            Assert.True(result.Solution.Distance > 5000);
            // The completion time includes at least the three 300-second service times of the
            // stops that were served.
            Assert.True(result.Solution.CompletionTime >= 3 * 300);
            // One line string with four coordinates: the start plus the three visited stops.
            Assert.Equal(4, ((LineString)result.Solution.Routes.First().Points.Single()).Coordinates.Count);
            Assert.Equal(OptimizeStatusEnum.Ok, routing.LatestOptimizeStatus);
        }

        [Fact]
        public async Task A_direct_sequence_relation_fixes_the_order()
        {
            var request = Request(Stop("far", 41.4200, 2.2100), Stop("near", 41.3810, 2.1710));
            // An in_direct_sequence relation forces "far" to come right before "near", overriding
            // the nearest-first order.
            request.Relations = new List<Relation> { new Relation { Type = "in_direct_sequence", VehicleId = "v", Ids = new List<string> { "far", "near" } } };

            var (_, result) = await LoadRouting().OptimizeRouteAsync(request, "30", CancellationToken.None);

            Assert.Equal(new[] { "far", "near" }, ClientIds(result));
        }

        [Fact]
        public async Task Request_without_vehicle_is_an_error_and_a_cancelled_one_throws()
        {
            var routing = LoadRouting();
            // A request without a vehicle fails on its own content, not on communication, and
            // returns no result.
            var (error, result) = await routing.OptimizeRouteAsync(new OptimizeRouteRequest { Services = new List<OptimizeService>() }, "30", CancellationToken.None);
            Assert.True(error.HasError);
            Assert.False(error.HasCommunicationError);
            Assert.Null(result);

            // An already cancelled token makes the call throw TaskCanceledException, and the
            // status afterwards is Cancelled.
            await Assert.ThrowsAsync<TaskCanceledException>(() => routing.OptimizeRouteAsync(Request(Stop("a", 41.39, 2.18)), "30", new CancellationToken(true)));
            Assert.Equal(OptimizeStatusEnum.Cancelled, routing.LatestOptimizeStatus);
        }
    }
}
