/*
 * Plans courier routes through an external route optimizer and keeps a planned route for the
 * logged user in local storage. PlanRouteAsync groups services into stops, builds a one-vehicle
 * optimize request, calls RoutingService and turns the first solution route into a PlannedRoute
 * holding JSON of its stops, geometry, both requests and excluded services; the other overload
 * replans the stored route in a fixed stop order. Routes come back unsaved, and SaveAsync stores
 * one while sending arrival-time mobile operations. A single semaphore serializes the methods that
 * read and rewrite the stored route, and a daily counter tracks optimizer calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeoJSON.Net.Geometry;
using GeoJSON.Net;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Plugins.Routing.Model.Optimize;
using PelviDor.Mobile.Plugins.Routing.Model.Solution;
using PelviDor.Mobile.Plugins.Routing.Service;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;
using MvvmCross.Localization;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Plugins.GpsStatus.Core;
using Newtonsoft.Json;
using IServicePresentation = PelviDor.Mobile.Busines.Entities.Operation.IServicePresentation;
using VehicleType = PelviDor.Mobile.Plugins.Routing.Model.Optimize.VehicleType;

namespace PelviDor.Mobile.Business.Logic.Operation.Routing
{
    /// <summary>
    /// Keeps no route in memory: every read reloads the stored route, so state carries over between
    /// calls only through LocalStore and the configuration service's usage counter.
    /// </summary>
    public class RoutePlannerService : IRoutePlannerService
    {
        /// <summary>
        /// Resolved lazily through the MvvmCross IoC container on first access of TextSource, which
        /// is used only for the localized stop-completed message.
        /// </summary>
        private ITextLanguageBinder _textSource;
        /// <summary>
        /// Allows one holder at a time; it is not reentrant, so code that already holds it uses the
        /// synchronous GetStops instead of GetStopsAsync, which would wait on itself.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        protected ITextLanguageBinder TextSource => _textSource ??= Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
        protected Plugins.Routing.Service.IRouting RoutingService { get; }
        protected ILoggedUser LoggedUser { get; }
        public IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }
        public IConfigurationServiceLoader ConfigurationService { get; }
        public IGeneralConfiguration GeneralConfiguration { get; }
        protected IResourceAccess<PlannedRoute> LocalStore { get; }

        public RoutePlannerService(
            IConfigurationServiceLoader configurationService,
            IGeneralConfiguration generalConfiguration,
            Store localStore,
            ILoggedUser loggedUser,
            IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
            Plugins.Routing.Service.IRouting routingService)
        {
            // Each dependency is required; a null argument throws ArgumentNullException naming it.
            ConfigurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
            ParametersManagerFactory = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
            // Only the PlannedRoutes resource of the store is kept; a null store throws before
            // that member is read, reported under the localStore name.
            LocalStore = localStore?.PlannedRoutes ?? throw new ArgumentNullException(nameof(localStore));
            RoutingService = routingService ?? throw new ArgumentNullException(nameof(routingService));
        }

        /// <summary>
        /// True when the stored route of the logged user has at least one client stop; no route, or
        /// another user's route, gives false.
        /// </summary>
        public async Task<bool> StopsExistAsync()
        {
            var stops = await GetStopsAsync();
            return stops.Any();
        }

        public async Task<bool> IsDailyLimitExpiredAsync()
        {
            var configurationService = await ConfigurationService.GetConfigurationServiceAsync();
            var (LastUseDate, UsageCount) = configurationService.GetRoutingApiUsage();
            
            var routeLimitUsage = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.ROUTINGDAILYLIMITUSES);

            // A last use before today means the counter belongs to an earlier day and will be
            // restarted by UpdateApiUsageAsync, so today's limit is untouched.
            if (LastUseDate.Date < DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date)
            {
                return false;
            }

            // Checks whether one more call would pass the limit: with a limit of 5, a count of 4
            // gives 5 > 5, false, and a count of 5 gives true.
            return UsageCount + 1 > routeLimitUsage;
        }
        
        public async Task SaveAsync(PlannedRoute plannedRoute)
        {
            try
            {
                // Acquired inside the try so the finally releases it on every exit path.
                await _semaphore.WaitAsync();

                // Process client arrival mos
                var stops = GetStops(plannedRoute);
                // GetStops returns nothing for a route whose User differs from the logged user, so
                // arrival operations go out only for the user's own route.
                foreach (var stop in stops)
                {
                    var services = (await PelviDor.Mobile.Business.Logic.Operation.AllServices.Instance).GetServices(stop.ServicesNumbers.ToList());   
                    foreach (var service in services)
                    {
                        // Each service of a stop receives the stop's optimal arrival time as its
                        // planned arrival; a stop with three service numbers produces three
                        // operations.
                        await MobileOperationsFactory.ProcessServiceWithArrivalTimeAsync(service, ArrivalTimeHourTypeEnum.PlannedRoute_OptimalArrival, stop.ArrivalTime);   
                    }
                }
                
                // Stamped at save time rather than planning time; GetExistingPlanRouteRequest uses
                // this date to find deliveries and pickings added afterwards.
                plannedRoute.CreationDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
                
                // The parameterless delete runs before the insert so the new route replaces what
                // was stored instead of sitting beside it.
                await LocalStore.DeleteAsync();
                await LocalStore.InsertAsync(plannedRoute);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IEnumerable<PlannedRouteStop>> GetStopsAsync()
        {
            try
            {
                // The load and the parse both run under the semaphore, so a concurrent save or
                // invalidation cannot interleave with the read.
                await _semaphore.WaitAsync();
                var plannedRoute = await GetPlannedRouteFromDBAsync();
                return GetStops(plannedRoute);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public IEnumerable<PlannedRouteStop> GetStops(PlannedRoute route)
        {
            // A null route also returns here, since null differs from a non-null username, so
            // callers get an empty sequence rather than an exception.
            if (route?.User != LoggedUser.User.Username)
            {
                return Enumerable.Empty<PlannedRouteStop>();
            }

            var apiStops = new List<PlannedRouteStop>();
            if (route != null && !route.SerializedStops.IsNullOrEmpty())
            {
                // Stops are stored as the optimizer's activity list; activities that are not of
                // client type are skipped below.
                var deserializedStops = JsonConvert.DeserializeObject<List<Activity>>(route.SerializedStops);
                foreach (var stop in deserializedStops)
                {
                    if (stop.Type == Activity.TypeEnum.Client)
                    {
                        // ArrTime is in Unix seconds with a zero offset. A client activity without
                        // an arrival time or coordinates makes Value throw
                        // InvalidOperationException.
                        var stopTime = DateTimeOffset.FromUnixTimeSeconds(stop.ArrTime.Value);
                        // ExtraInfo holds the stop's service numbers joined by semicolons, so
                        // "A1;A2" yields two numbers.
                        var stopServicesNumbers = stop.ExtraInfo.Split(';');
                        var stopLocation = new GpsInformation
                        {
                            Latitude = new GpsCoordinate
                            {
                                DecimalDegrees = stop.Address.Lat.Value
                            },
                            Longitude = new GpsCoordinate
                            {
                                DecimalDegrees = stop.Address.Lon.Value
                            }
                        };
                        apiStops.Add(new PlannedRouteStop(stop.Id, stopTime, stopServicesNumbers, stopLocation));
                    }
                }
            }

            return apiStops;
        }

        public async Task<IEnumerable<IPosition>> GetPointsAsync()
        {
            try
            {
                // Same locking pattern as GetStopsAsync, around loading and parsing the route
                // geometry.
                await _semaphore.WaitAsync();
                var plannedRoute = await GetPlannedRouteFromDBAsync();
                return GetPoints(plannedRoute);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public IEnumerable<IPosition> GetPoints(PlannedRoute route)
        {
            // Same user guard as GetStops: no route, or another user's route, gives an empty
            // sequence.
            if (route?.User != LoggedUser.User.Username)
            {
                return Enumerable.Empty<IPosition>();
            }

            var points = new List<IPosition>();
            if (route != null && !route.SerializedStops.IsNullOrEmpty())
            {
                var jsonSerializedPoints = route.SerializedPoints;
                // Matches the settings used when SerializedPoints is written in
                // PlanRouteInternalAsync; the embedded type names let Json.NET create concrete
                // geometries behind the IGeometryObject interface.
                var jsonDeserializeSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                };

                foreach (var point in JsonConvert.DeserializeObject<ReadOnlyCollection<IGeometryObject>>(
                    jsonSerializedPoints, jsonDeserializeSettings))
                {
                    // A LineString contributes all its coordinates in order and a Point
                    // contributes one; any other geometry type is ignored.
                    if (point.Type == GeoJSONObjectType.LineString)
                    {
                        var pointAsLinestring = point as LineString;
                        points.AddRange(pointAsLinestring.Coordinates);
                    }
                    else if (point.Type == GeoJSONObjectType.Point)
                    {
                        var pointAsPoint = point as global::GeoJSON.Net.Geometry.Point;
                        points.Add(pointAsPoint.Coordinates);
                    }
                }
            }

            return points;
        }

        public PlannedRouteStop GetExcludedServices(PlannedRoute route)
        {
            // Returns the pseudo-stop of unassigned services built by
            // GetExcludedServicesFromOptimizeResult, or null when there is no route or it belongs
            // to another user.
            if (route?.User != LoggedUser.User.Username)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<PlannedRouteStop>(route.SerializedExcludedServices);
        }

        public async Task InvalidateRouteStopsAsync(IEnumerable<string> serviceNumbers, bool sendMobileOperation)
        {
            // An empty list returns at once without taking the semaphore or touching the store; a
            // null list goes on to the load.
            if (serviceNumbers != null && !serviceNumbers.Any())
            {
                return;
            }

            try
            {
                // Load, edit and update happen under one hold of the semaphore, so no save or
                // other invalidation can write between reading and updating the route.
                await _semaphore.WaitAsync();
                var route = await GetPlannedRouteFromDBAsync();
                if (route != null && !route.SerializedStops.IsNullOrEmpty())
                {
                    var apiStops = JsonConvert.DeserializeObject<List<Activity>>(route.SerializedStops);

                    var clientStops = apiStops.Where(s => s.Type == Activity.TypeEnum.Client);
                    foreach (var stop in clientStops)
                    {
                        // Removes the given numbers from each client stop: invalidating A2 turns
                        // "A1;A2;A3" into "A1;A3", and invalidating all three leaves an empty
                        // string.
                        var toList = stop.ExtraInfo.Split(';').ToList();
                        toList.RemoveAll(s => serviceNumbers.Contains(s));
                        stop.ExtraInfo = string.Join(";", toList);
                    }

                    // Process client arrival mos for truncated planned route
                    if (sendMobileOperation)
                    {
                        // Any activity whose ExtraInfo is now null or empty is reported, whatever
                        // its type; the lazy query is evaluated here, after the removals above.
                        var activitiesWithOutDestination = apiStops.Where(a => a.ExtraInfo.IsNullOrEmpty()); 
                        foreach (var activity in activitiesWithOutDestination)
                        {
                            var arrivalTime = activity.ArrTime;
                            // A null arrival time compares as false, so activities without one
                            // send no operation.
                            if(arrivalTime > 0) 
                            {
                                // Formatted from a zero-offset DateTimeOffset, so hours and
                                // minutes are UTC; 45000 seconds gives 12:30.
                                var eta = $"{DateTimeOffset.FromUnixTimeSeconds(arrivalTime.Value):HH:mm}";
                        
                                var stopCompletedModel = new MobileOperationStopCompletedModel
                                {
                                    ETA = eta,
                                    Description = ((IMvxLanguageBinder)TextSource).GetText("Label_Message_StopCompleted")
                                };

                                // Each reported activity gets its own operation with a fresh Guid.
                                await MobileOperationsFactory.ProcessOperationAsync(
                                    OperationTypeEnum.PlannedRouteTruncated_CourierStopCompleted, stopCompletedModel, Guid.NewGuid());
                            }
                        }
                    }
                    
                    // Emptied activities are dropped only after reporting, so they still exist
                    // while the operations are built; the surviving list is written back over
                    // SerializedStops.
                    apiStops.RemoveAll(a => a.ExtraInfo.IsNullOrEmpty());

                    route.SerializedStops = JsonConvert.SerializeObject(apiStops);
                    await LocalStore.UpdateAsync(route);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public Task<(bool Success, bool Cancelled, PlannedRoute route)> PlanRouteAsync(
            PlanRouteRequest routeRequest,
            CancellationToken cancellationToken)
        {
            // Exceptions from grouping, request building or the API call are handled by
            // SafePlanRouteAsync, which turns them into a failed or cancelled result.
            return SafePlanRouteAsync(async () =>
            {
                // Obtain service list
                var routeServicesGroups = await GetRouteServicesAsync(routeRequest);

                // Generate API request, using service list
                var apiRequest = await GetRoutingApiRequestAsync(routeRequest, routeServicesGroups);

                // Call API to obtain new planned route
                return await PlanRouteInternalAsync(apiRequest, routeRequest, cancellationToken);
            });
        }

        /// <summary>
        /// Replans the stored route keeping the caller's stop order: the saved optimize and plan
        /// requests are reused, with only the relations replaced.
        /// </summary>
        public Task<(bool Success, bool Cancelled, PlannedRoute route)> PlanRouteAsync(
            IEnumerable<PlannedRouteStop> routeStops,
            CancellationToken cancellationToken)
        {
            return SafePlanRouteAsync(async () =>
            {
                // Reload stops with DB data.
                var plannedRoute = await GetPlannedRouteFromDBAsync();

                // Needs a stored route for the logged user; with none, plannedRoute is null, the
                // dereference throws and SafePlanRouteAsync reports an unexpected error.
                var apiRequest = JsonConvert.DeserializeObject<OptimizeRouteRequest>(plannedRoute.SerializedApiRequest);
                var routeRequest = JsonConvert.DeserializeObject<PlanRouteRequest>(plannedRoute.SerializedPlannedRouteRequest);

                // Force the API request to follow the given stops sequence
                apiRequest.Relations = new List<Relation>
                    {
                        new()
                        {
                            // The stop ids are Activity ids, which equal the Service ids of the
                            // saved request, so the relation names services the optimizer already
                            // knows, on the request's first vehicle.
                            Type = "in_direct_sequence",
                            VehicleId = apiRequest.Vehicles.First().VehicleId,
                            Ids = routeStops.Select(r => r.Id).ToList()
                        }
                    };

                return await PlanRouteInternalAsync(apiRequest, routeRequest, cancellationToken);
            });
        }

        /// <summary>
        /// The route returned is not stored here; SaveAsync stores it and sends its arrival
        /// operations.
        /// </summary>
        private async Task<(bool Success, bool Cancelled, PlannedRoute route)> PlanRouteInternalAsync(
            OptimizeRouteRequest optimizeRouteRequest,
            PlanRouteRequest planRouteRequest,
            CancellationToken cancellationToken)
        {
            // This is used to determine how long it should wait for response before cancelling request and informing user
            var maxSecondsToWaitForResponse = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.MAXSECONDSROUTINGRESPONSE);
            // Call API to obtain new planned route
            var (optimizeError, optimizeResult) = await RoutingService.OptimizeRouteAsync(optimizeRouteRequest, maxSecondsToWaitForResponse, cancellationToken);

            // Any error gives a failure result, not a cancellation, after an error operation and
            // log entry are written.
            if (optimizeError.HasError)
            {
                await CreateErrorMOsAndLogsAsync(optimizeError.ErrorDetails);

                // If has communication error, don't count route as planned
                if (!optimizeError.HasCommunicationError)
                {
                    // Only non-communication errors use up a call from the daily quota, so a
                    // request that never reached the service does not count toward
                    // IsDailyLimitExpiredAsync.
                    await UpdateApiUsageAsync();
                }
                
                return (false, false, null);
            }

            // Parse stops
            var parsedSolutionStops = GetStopsFromOptimizeResult(optimizeRouteRequest, optimizeResult);
            // Excluded services are the request's services that the solution lists as unassigned.
            var excludedServices = GetExcludedServicesFromOptimizeResult(optimizeRouteRequest, optimizeResult);

            // Only the first solution route is used, matching the single vehicle built in
            // GetRoutingApiRequestAsync; with no route, an empty geometry list is stored.
            var points = optimizeResult.Solution.Routes.Any()
                ? optimizeResult.Solution.Routes.First().Points
                : new ReadOnlyCollection<IGeometryObject>(new List<IGeometryObject>());

            // Seconds to minutes and metres to kilometres: 5400 and 12000 give 90 and 12.
            var minutes = optimizeResult.Solution.CompletionTime.Value / 60;
            var kms = optimizeResult.Solution.Distance.Value / 1000;

            // Besides the result, the optimize request and plan request are serialized so the
            // sequence replan and GetExistingPlanRouteRequest can rebuild them later.
            var plannedRoute = new PlannedRoute
            {
                Id = Guid.NewGuid(),
                SerializedPoints = JsonConvert.SerializeObject(points, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All }),
                SerializedStops = JsonConvert.SerializeObject(parsedSolutionStops),
                SerializedApiRequest = JsonConvert.SerializeObject(optimizeRouteRequest),
                SerializedPlannedRouteRequest = JsonConvert.SerializeObject(planRouteRequest),
                SerializedExcludedServices = JsonConvert.SerializeObject(excludedServices),
                SerializedExcludedServicesReasons = excludedServices.ServicesCount > 0
                    ? JsonConvert.SerializeObject(optimizeResult.Solution.Unassigned.Details)
                    : "",
                StopsCount = parsedSolutionStops.Where(s => s.Type == Activity.TypeEnum.Client).Count(),
                User = LoggedUser.User.Username,
                Kms = kms,
                Minutes = minutes,
                CreationDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now),
                StartingPlace = planRouteRequest.StartingPlace
            };
            
            // Create MO with route request and response
            var numberOfServices = 0;
            // Counts service numbers, not stops: an activity with "A1;A2" adds 2. ExtraInfo here
            // already holds the joined numbers because GetStopsFromOptimizeResult edited this same
            // activity list in place.
            var serviceNumbers = new List<string>();
            
            if (optimizeResult.Solution.Routes.Any())
            {
                foreach (var stop in optimizeResult.Solution.Routes.First().Activities)
                {
                    if(!string.IsNullOrEmpty(stop.ExtraInfo))
                    {
                        numberOfServices += stop.ExtraInfo.Split(';').Count();
                        serviceNumbers.AddRange(stop.ExtraInfo.Split(';').ToList());
                    }
                }
            }

            // The success operation carries the route figures plus start position, vehicle, speed
            // factor and start time; the error and cancel paths send only a status.
            var status = OptimizeStatusEnum.Ok.ToString().ToLower();
            var stops = plannedRoute.StopsCount;
            var minutesMo = plannedRoute.Minutes;
            var kmsMo = plannedRoute.Kms;
            var services = numberOfServices;
            var serviceNumbersMo = JsonConvert.SerializeObject(serviceNumbers);
            var latitude = planRouteRequest.GpsInfo.Latitude.ToString();
            var longitude = planRouteRequest.GpsInfo.Longitude.ToString();
            var vehicleType = planRouteRequest.VehicleType.ToString();
            var speedFactor = (await GetSpeedFactorAsync(planRouteRequest.VehicleType)).ToString();
            // On the request path GetRoutingApiRequestAsync may have moved StartTime to now, so
            // this reports the start actually sent.
            var earliestStart = planRouteRequest.StartTime.ToUnixTimeSeconds().ToString();

            await CreatePlannedRouteMoAsync(status, stops, minutesMo, kmsMo, 
                services, serviceNumbersMo, latitude, longitude, vehicleType,
                speedFactor, earliestStart);

            // Counted only after a successful plan and its operation.
            await UpdateApiUsageAsync();

            return (true, false, plannedRoute);
        }

        private PlannedRouteStop GetExcludedServicesFromOptimizeResult(OptimizeRouteRequest optimizeRouteRequest, OptimizeResult optimizeResult)
        {
            // Null-tolerant at each level: with no solution or no unassigned list, nothing matches
            // and the list is empty. Each matching service name is split back into its service
            // numbers.
            var excludedApiServices = optimizeRouteRequest.Services
                .Where(s => optimizeResult.Solution?.Unassigned?.Services?.Contains(s.Id) ?? false)
                .SelectMany(s => s.Name.Split(';')).ToList();

            // Wrapped as a pseudo-stop with a new id, DateTimeOffset.MinValue and 0,0 coordinates,
            // since it stands for no real location.
            return new PlannedRouteStop(Guid.NewGuid().ToString(), DateTimeOffset.MinValue, excludedApiServices, new GpsInformation
            {
                Latitude = new GpsCoordinate
                {
                    DecimalDegrees = 0d
                },
                Longitude = new GpsCoordinate
                {
                    DecimalDegrees = 0d
                }
            });
        }

        private List<Activity> GetStopsFromOptimizeResult(OptimizeRouteRequest optimizeRouteRequest, OptimizeResult optimizeResult)
        {
            // Starts empty so a solution without routes yields no stops.
            var stops = new List<Activity>();
            if (optimizeResult.Solution.Routes.Any())
            {
                // Taken by reference, so the edits below also change the optimize result that
                // PlanRouteInternalAsync reads afterwards.
                stops = optimizeResult.Solution.Routes.First().Activities;
            }

            foreach (var stop in stops)
            {
                // Activities are matched to services by Id; a match replaces ExtraInfo with the
                // service Name, the group's semicolon-joined service numbers. Unmatched activities
                // keep what the optimizer returned.
                var service = optimizeRouteRequest.Services.FirstOrDefault(s => s.Id == stop.Id);
                if (service != null)
                {
                    stop.ExtraInfo = service.Name;
                }
            }
            
            return stops;
        }

        private async Task<OptimizeRouteRequest> GetRoutingApiRequestAsync(
            PlanRouteRequest planRouteRequest,
            IEnumerable<ServicesGroup> servicesGroups)
        {
            var speedFactor = await GetSpeedFactorAsync(planRouteRequest.VehicleType);

            // Given time can't be in the past, set as now if this happens
            var now = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
            // The caller's request object is changed in place, so the moved start time is also
            // what gets serialized into the planned route.
            if (planRouteRequest.StartTime < now)
            {
                // Reuses the current time's ticks with the kind set to Utc.
                planRouteRequest.StartTime = new DateTime(now.Ticks, DateTimeKind.Utc);
            }

            // One fresh id ties the single vehicle to its single vehicle type.
            var useCaseTypeId = Guid.NewGuid().ToString();
            var startGpsInfo = planRouteRequest.GpsInfo;
            // CalcPoints asks for route geometry, which becomes SerializedPoints; the single
            // objective minimizes total duration.
            var apiRequest = new OptimizeRouteRequest
            {
                Configuration = new PelviDor.Mobile.Plugins.Routing.Model.Optimize.Configuration
                {
                    Routing = new PelviDor.Mobile.Plugins.Routing.Model.Optimize.Routing
                    {
                        CalcPoints = true
                    }
                },
                Objectives = new List<Objective>
                    {
                        new()
                        {
                            Type = Objective.TypeEnum.MinimizeCost,
                            Value = Objective.ValueEnum.TotalDuration
                        }
                    },
                Vehicles = new List<Vehicle>
                    {
                        new()
                        {
                            TypeId = useCaseTypeId,
                            VehicleId = Guid.NewGuid().ToString(),
                            StartAddress = new Address
                            {
                                LocationId = "CurrentLocationId",
                                Name = "CurrentLocation",
                                Lat = startGpsInfo.Latitude.DecimalDegrees,
                                Lon = startGpsInfo.Longitude.DecimalDegrees
                            },
                            EarliestStart = planRouteRequest.StartTime.ToUnixTimeSeconds(),
                            ReturnToDepot = false
                        }
                    },
                VehicleTypes = new List<VehicleType>
                    {
                        new()
                        {
                            TypeId = useCaseTypeId,
                            Profile = GetVehicleProfile(planRouteRequest.VehicleType),
                            SpeedFactor = speedFactor
                        }
                    }
            };

            // Both settings are in minutes and are converted to seconds on each service below.
            var deliverytime = await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.PlannedRouteDeliveryTimeInMinutes);
            var preparationtime =
                await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.PlannedRoutePreparationTimeInMinutes);

            apiRequest.Services = new List<Service>();
            foreach (var serviceGroup in servicesGroups)
            {
                // The group's representative is the child with the earliest time-limit start; its
                // coordinates and time window stand for the whole group. An empty group makes
                // First throw.
                var service = serviceGroup.ChildrenAsObservable
                    .OrderBy(o => o.Parent.GetTimeLimitStart())
                    .Select(s => s.Parent).First();

                var time = service.GetStartTimeForRoute(planRouteRequest.StartTime);
                var timeLimit = service.GetEndTimeForRoute(planRouteRequest.StartTime);

                var stopId = Guid.NewGuid().ToString();
                // Every child's number is kept; GetStopsFromOptimizeResult copies this name into
                // ExtraInfo, which the rest of the class splits apart again.
                var name = string.Join(";", serviceGroup.ChildrenAsObservable.Select(s => s.Parent.Number));
                // Duration scales with group size: 3 delivery minutes and 4 children give 3 * 60 *
                // 4 = 720 seconds; a preparation time of 1.5 minutes gives 90 seconds.
                apiRequest.Services.Add(new Service
                {
                    Id = stopId,
                    Name = name,
                    Address = new Address
                    {
                        LocationId = stopId,
                        Lat = service.Latitud.Value,
                        Lon = service.Longitud.Value
                    },
                    TimeWindows = new List<TimeWindow>
                        {
                            new()
                            {
                                Earliest = time.ToUnixTimeSeconds(),
                                Latest = timeLimit.ToUnixTimeSeconds()
                            }
                        },
                    Duration = Convert.ToInt64(deliverytime.Value) * 60 * serviceGroup.Children.SafeCount(),
                    PreparationTime = (long)(Convert.ToDouble(preparationtime.Value) * 60)
                });
            }
            return apiRequest;
        }

        private async Task UpdateApiUsageAsync()
        {
            var configurationService = await ConfigurationService.GetConfigurationServiceAsync();
            var currentUsage = configurationService.GetRoutingApiUsage();
            // A last use before today restarts the count at 1; otherwise it grows by one. The
            // current time is stored with the new count, which IsDailyLimitExpiredAsync reads.
            if (currentUsage.lastUseDate < DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date)
            {
                currentUsage.UsageCount = 1;
            }
            else
            {
                currentUsage.UsageCount += 1;
            }

            await configurationService.SetRoutingApiUsageAsync(DateTimeExtensions.GetCurrentDateTime(DateTime.Now), currentUsage.UsageCount);
        }

        /// <summary>
        /// Motorbike maps to the scooter profile; OnFoot and any unlisted value fall to walking.
        /// </summary>
        private VehicleType.ProfileEnum GetVehicleProfile(PlannedRouteVehicleTypeEnum routeVehicleType)
        {
            switch (routeVehicleType)
            {
                case PlannedRouteVehicleTypeEnum.Car:
                    return VehicleType.ProfileEnum.Car;
                case PlannedRouteVehicleTypeEnum.Motorbike:
                    return VehicleType.ProfileEnum.Scooter;
                case PlannedRouteVehicleTypeEnum.Bicycle:
                    return VehicleType.ProfileEnum.Bike;
                case PlannedRouteVehicleTypeEnum.Van:
                    return VehicleType.ProfileEnum.Van;
                case PlannedRouteVehicleTypeEnum.OnFoot:
                default:
                    return VehicleType.ProfileEnum.Walking;
            }
        }
        
        /// <summary>
        /// Read from general configuration per vehicle type; used both in the optimize request and
        /// in the success operation.
        /// </summary>
        private async Task<double> GetSpeedFactorAsync(PlannedRouteVehicleTypeEnum routeVehicleType)
        {
            return await GeneralConfiguration.GetVehicleTypeSpeedFactor(routeVehicleType);
        }

        /// <summary>
        /// Three records per failure: an application error operation, a planned-route operation
        /// with status error and zeroed figures, and an error log entry.
        /// </summary>
        private async Task CreateErrorMOsAndLogsAsync(string errorDetails, Exception ex = null)
        {
            PlanRouteException planRouteException;
            if (ex != null)
            {
                planRouteException = new PlanRouteException(errorDetails, ex);
            }
            else
            {
                planRouteException = new PlanRouteException(errorDetails);
            }

            await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(planRouteException);

            await CreatePlannedRouteMoAsync("error");

            await LoggingManager.Instance.ErrorAsync(planRouteException, "Error planning route.");
        }

        private Task CreatePlannedRouteMoAsync(string status, 
                                                 int stops=0, 
                                                 double minutes=0, 
                                              double kms=0,
                                               int numberofServices=0,
                                               string serviceNumbers="",
                                               string latitude="",
                                               string longitude="",
                                               string vehicleProfile="",
                                               string speedFactor="",
                                               string earliestStart="" )
        {
            // The auxiliary objects end up as JSON strings in the model; on the error and cancel
            // paths all of their fields stay empty strings.
            var startAddress = new PelviDor.Mobile.Business.Logic.Operation.Routing.AuxiliaryClasses.StartAddress();
            startAddress.Longitude = longitude;
            startAddress.Latitude = latitude;

            var vehicles = new PelviDor.Mobile.Business.Logic.Operation.Routing.AuxiliaryClasses.Vehicles();
            vehicles.StartAddress = startAddress;
            vehicles.EarliestStart = earliestStart;

            var vehicleTypes = new PelviDor.Mobile.Business.Logic.Operation.Routing.AuxiliaryClasses.VehicleTypes();
            vehicleTypes.Profile = vehicleProfile;
            vehicleTypes.SpeedFactor = speedFactor;

            // Numbers go through ToString in the current culture, so the decimal separator depends
            // on device settings.
            var model =
                new MobileOperationPlannedRouteModel
                {
                    RouteStatus = status,
                    RouteStops = stops.ToString(),
                    RouteMinutes = minutes.ToString(),
                    RouteKms = kms.ToString(),
                    NumberOfServices = numberofServices.ToString(),
                    Vehicles = JsonConvert.SerializeObject(vehicles),
                    VehicleTypes = JsonConvert.SerializeObject(vehicleTypes),
                    ServiceNumbers = serviceNumbers
                };

            return MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.PlannedRoute_FinalResult, model);
        }

        private async Task<PlannedRoute> GetPlannedRouteFromDBAsync()
        {
            // SaveAsync, GetStopsAsync, GetPointsAsync and InvalidateRouteStopsAsync take the
            // semaphore before calling this; GetCreationDateAsync, GetExistingPlanRouteRequest and
            // the sequence replan call it without.
            var plannedRoutes = await LocalStore.SelectAsync();

            // Don't return routes not created by logged user.
            var plannedRoute = plannedRoutes.FirstOrDefault(r => r.User == LoggedUser.User.Username);

            return plannedRoute;
        }

        /// <summary>
        /// Each returned group becomes one optimizer service, so the group count is the location
        /// count checked by RequestExceedsMaxLocations.
        /// </summary>
        private static async Task<IEnumerable<ServicesGroup>> GetRouteServicesAsync(PlanRouteRequest routeRequest)
        {
            var allServices = await PelviDor.Mobile.Business.Logic.Operation.AllServices.Instance;
            var routeServices = allServices.GetServicesForRoutePlanning(routeRequest);
            var orderService = new ServicesOrderByStreet();
            // Services are grouped with the Stop grouping of ServicesOrderByStreet; each one is
            // wrapped in a minimal presentation object because the grouping works on that
            // interface.
            return await orderService.GroupAndOrderServicesAsync(routeServices, s =>
                Task.FromResult<IServicePresentation>(new PlannerServicesPresentation
                {
                    OrderType = ServicesOrderEnum.Route, // Used to add sorting as service
                    SelectedServicesFields = new List<ServiceListFieldsConfigSetting>(), // Used to add sorting as service
                    Parent = s
                }), new AssignIncidentGroupInfo { Id = AssignIncidentGroupTypeEnum.Stop });
        }

        /// <summary>
        /// Yields one of three outcomes: the func's own result, (false, true, null) after a
        /// TaskCanceledException, or (false, false, null) after any other exception.
        /// </summary>
        private async Task<(bool Success, bool Cancelled, PlannedRoute route)> SafePlanRouteAsync(
            Func<Task<(bool Success, bool Cancelled, PlannedRoute route)>> func)
        {
            try
            {
                return await func();
            }
            catch (TaskCanceledException)
            {
                // The cancel operation carries the routing service's latest optimize status in
                // lower case; no error log is written.
                await CreatePlannedRouteMoAsync(RoutingService.LatestOptimizeStatus.ToString().ToLower());
                
                return (false, true, null);
            }
            catch (Exception ex)
            {
                // Only TaskCanceledException counts as cancellation; any other exception is logged
                // here and reaches the failure return below.
                await CreateErrorMOsAndLogsAsync("Unexpected error while planning the route", ex);
            }
            return (false, false, null);
        }

        public async Task<DateTime> GetCreationDateAsync()
        {
            var plannedRoute = await GetPlannedRouteFromDBAsync();
            // DateTime.MinValue means there is no stored route for the logged user.
            return plannedRoute != null ? plannedRoute.CreationDate : DateTime.MinValue;
        }

        public async Task<PlanRouteRequest> GetExistingPlanRouteRequest(bool addNewDeliveries, bool addNewPickings)
        {
            var serviceNumbers = new List<string>();
            var route = await GetPlannedRouteFromDBAsync();
            if (route != null)
            {
                // Rebuilds the stored request so the caller can replan with the same vehicle,
                // start place and options.
                var planRouteRequest = JsonConvert.DeserializeObject<PlanRouteRequest>(route.SerializedPlannedRouteRequest);

                // Optimize all services from the original planning
                planRouteRequest.ServiceTypes = null;

                if (route != null && !route.SerializedStops.IsNullOrEmpty())
                {
                    // Stops emptied by InvalidateRouteStopsAsync are already gone, so only pending
                    // service numbers are collected; an empty stop list leaves the stored
                    // ServiceNumbers in place.
                    var deserializedStops = JsonConvert.DeserializeObject<List<Activity>>(route.SerializedStops);
                    foreach (var stop in deserializedStops)
                    {
                        if (!string.IsNullOrEmpty(stop.ExtraInfo))
                        {
                            var stopServicesNumbers = stop.ExtraInfo.Split(';').ToList();
                            serviceNumbers.AddRange(stopServicesNumbers);
                        }
                    }

                    //Add new deliveries if they exist
                    if (addNewDeliveries)
                    {
                        var allServices =  await PelviDor.Mobile.Business.Logic.Operation.AllServices.Instance;
                        // New deliveries are those since the route's CreationDate, set at save
                        // time; numbers are appended without removing duplicates.
                        var newDeliveries = allServices.GetNewDeliveriesSinceDatetime(route.CreationDate);
                        if (newDeliveries != null)
                        {
                            serviceNumbers.AddRange(newDeliveries);
                        }
                    }

                    //Add new pickings if they exist
                    if (addNewPickings)
                    {
                        var allServices = await PelviDor.Mobile.Business.Logic.Operation.AllServices.Instance;
                        // Same rule for pickings, appended after any new deliveries.
                        var newPickings = allServices.GetNewPickingsSinceDatetime(route.CreationDate);
                            
                        if (newPickings != null)
                        {
                            serviceNumbers.AddRange(newPickings);
                        }
                    }

                    planRouteRequest.ServiceNumbers = new ReadOnlyCollection<string>(serviceNumbers);
                }

                return planRouteRequest;
            }

            return null;
        }
        
        // Deliveries in a service list (in the same stop) count for the max plan route locations
        // 10 deliveries for the same stop is considered one single location
        public async Task<bool> RequestExceedsMaxLocations(PlanRouteRequest routeRequest)
        {
            var routeMaxLocations = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.MAXROUTINGREQUESTLOCATIONS);
            var totalDirectionsToPlan = (await GetRouteServicesAsync(routeRequest)).Count();
            // The limit is inclusive: with a maximum of 25, exactly 25 stop groups already count
            // as exceeding.
            return totalDirectionsToPlan >= routeMaxLocations;
        }
        
        // Directions added to current plan route count for the Max Plan Route limit
        public async Task<bool> RequestExceedsMaxLocations(int totalDirectionsToPlan)
        {
            // Same inclusive check for a count the caller has already worked out.
            var routeMaxLocations = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.MAXROUTINGREQUESTLOCATIONS);
            return totalDirectionsToPlan >= routeMaxLocations;
        }

        public async Task DeleteAllPlanRoutesAsync()
        {
            // Runs without the semaphore, unlike SaveAsync and InvalidateRouteStopsAsync.
            await LocalStore.DeleteAsync();
        }

        /// <summary>
        /// Needed in order to implement IServicePresentation interface from ServicesOrderByStreet
        /// </summary>
        private class PlannerServicesPresentation : IServicePresentation
        {
            /// <summary>
            /// GetRouteServicesAsync sets only Parent, OrderType and SelectedServicesFields; every
            /// other member keeps its default.
            /// </summary>
            public string Category { get; set; }
            public string Id { get; set; }
            public string ImageId { get; set; }
            public string Info1 { get; set; }
            public string Info2 { get; set; }
            public string Info3 { get; set; }
            public int Volumes { get; set; }

            public bool IsSelected { get; set; }
            public bool IsUnread { get; set; }
            public bool IsLate { get; set; }
            public string Location { get; set; }
            public string CompletionTriesInfo { get; set; }
            public string TimeLimit { get; set; }
            public string AditionalInfo { get; set; }
            public string VolumesInfo { get; set; }
            public int Order { get; set; }
            public ServiceEntity Parent { get; set; }
            public ServiceTypeEnum Type { get; set; }
            public ServicesOrderEnum OrderType { get; set; }
            public List<ServiceListFieldsConfigSetting> SelectedServicesFields { get; set; }
            public bool CanBeDeleted { get; set; }
            public double? Latitud { get; set; }
            public double? Longitud { get; set; }
            public bool HasGpsLocation { get; set; }
            public string Barcode { get; set; }
            public bool AllowsMultipleServicesSelected { get; set; }
            public bool AllowMultipleServiceWithDocumentCapture { get; set; }
            public bool HasDocumentCapture { get; set; }
            public ObservableCollection<AditionalInfo> AditionalInfoList { get; set; }

            /// <summary>
            /// Both Initialize overloads have empty bodies, so calling them leaves the object
            /// unchanged.
            /// </summary>
            public void Initialize(string category, string completionTriesInfo, string id,
                string imageId, string info1, string info2, string info3, bool isLate, bool isSelected,
                string timeLimit, string volumeInfo, double? latitud, double? longitud)
            {

            }

            public void Initialize(string category, string completionTriesInfo, string id,
                string imageId, string info1, string info2, string info3, bool isUnread, string location,
                ServiceTypeEnum serviceType, int volumes, List<ServiceListFieldsConfigSetting> selectedServicesFields,
                ServicesOrderEnum orderType, double? latitud, double? longitud)
            {

            }
        }
    }
}
