/*
 * Keeps an in-memory cache of delivery and picking jobs, keyed by job number, that mirrors the
 * local store and is loaded once through the AsyncLazy Instance. Sync code adds, updates and
 * removes entities through the ISyncable methods, which change the cache, persist to DataAccess,
 * queue mobile operations, refresh geofences and publish collection-change notifications. Queries
 * filter the cache by type, state, assigned messenger and store, or by a list definition. Every
 * read or write of the Services dictionary goes through the semaphore wrappers at the end, which
 * admit one holder at a time and are not reentrant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections;
using Nito.AsyncEx;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Libraries.CustomExceptions;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    using System.Threading;
    using System.Text;
    using Entities.Operation.ServiceLists;
    using Entities.Sync;
    using Common;
    using Libraries.Interfaces.Common;
    using Libraries.Interfaces.Common.CollectionChanges;
    using Libraries.Interfaces.PushNotifications;
    using Libraries.Interfaces.UserManagement;
    using Libraries.Logging;
    using Libraries.Utilities;
    using JalvaNex.Libraries.Utilities.Extensions;
    using JalvaNex.Plugins.Device;
    using JalvaNex.Plugins.Device.Core;
    using JalvaNex.Plugins.Notification;
    using MvvmCross;
    using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Operation.Routing;
    using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
    using PelviDor.Mobile.Business.Logic.Sync;
    using PelviDor.Mobile.Resources.Local;

    /// <summary>
    /// Both interfaces are served by the one cache, so sync changes and UI queries share the same
    /// ServiceEntity instances.
    /// </summary>
    public class AllServices : ISyncable<ServiceEntity>, IAllServices
    {
        /// <summary>
        /// Guards Services; its count of one makes the Safe* wrappers mutually exclusive, so a
        /// delegate passed to one wrapper must not call another wrapper or it waits on itself.
        /// </summary>
        private SemaphoreSlim _allServicesSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        ///     Implementation of the Singleton pattern.
        ///     AllServices is lazy-loaded on the first access to the singleton.
        /// </summary>
        public static readonly AsyncLazy<AllServices> Instance = new AsyncLazy<AllServices>(async () =>
        {
            // Nito's AsyncLazy runs this factory once; concurrent awaiters of Instance share the
            // same task, so LoadAsync completes before any caller gets the object.
            var instance = new AllServices();
            await instance.LoadAsync();
            return instance;
        });

        /// <summary>
        /// Keyed by ServiceEntity.Number; LoadAsync replaces the whole dictionary and the add paths
        /// use Dictionary.Add, which throws on a number already present.
        /// </summary>
        public Dictionary<string, ServiceEntity> Services { get; set; }
        /// <summary>
        /// Taken only by ChangeOrderAsync; it does not guard Services, which is protected by the
        /// semaphore instead.
        /// </summary>
        public object ServicesLock = new object();

        /// <summary>
        /// Filled once in the constructor and used by both update paths to copy every listed
        /// property from an incoming entity onto the cached one.
        /// </summary>
        private IEnumerable<PropertyInfo> _propertiesList; 
        
        /// <summary>
        /// Resolved from the container on every access rather than stored in the constructor.
        /// </summary>
        protected IPushNotificationsBuilderService PushNotificationsBuilderService =>
            Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();

        protected INotificationService NotificationService { get; }
        protected IDevice Device { get; }
        protected Store DataAccess { get; }
        protected IGeofencingManager GeofencingManager { get; }
        protected ILoggedUser LoggedUser { get; }
        protected IRoutePlannerService RoutePlannerService { get; }
        protected IAsyncLoadableFactory<IAllServiceLocalChanges> ServicesLocalChangesFactory { get; }
        protected IServiceExpressionEvaluator ServiceListFilterEvaluator { get; }

        public AllServices()
        {
            // All dependencies are resolved from the MvvmCross container here, so they must be
            // registered before Instance is first awaited.
            DataAccess = Mvx.IoCProvider.Resolve<Store>();
            Device = Mvx.IoCProvider.Resolve<IDevice>();
            GeofencingManager = Mvx.IoCProvider.Resolve<IGeofencingManager>();
            LoggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>();
            NotificationService = Mvx.IoCProvider.Resolve<INotificationService>();
            RoutePlannerService = Mvx.IoCProvider.Resolve<IRoutePlannerService>();
            ServicesLocalChangesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllServiceLocalChanges>>();
            ServiceListFilterEvaluator = Mvx.IoCProvider.Resolve<IServiceExpressionEvaluator>();
            // The two geofence flags are left out so the reflective copy never overwrites what
            // OnGeofenceEnteredAsync and OnGeofenceStateChangedAsync write locally.
            _propertiesList = typeof(ServiceEntity).GetProperties(false, false).Where(p => p.CanWrite && p.Name != nameof(ServiceEntity.HasCreatedGeofenceMO) && p.Name != nameof(ServiceEntity.HasGeofence)).ToArray();
        }

        public async Task LoadAsync()
        {
            // This overload awaits the whole async delegate, so the semaphore stays held across
            // the store read and every MorphChangesAsync call; queries wait until loading ends.
            await SafeUseServicesListAsync(async () =>
            {
                // The cache is replaced with an empty dictionary first, so code running under the
                // lock during the load never sees the previous contents.
                Services = new Dictionary<string, ServiceEntity>();
                
                var services = await DataAccess.Services.SelectAsync();

                // ToDictionary throws if the store holds two rows with the same Number.
                Services = services.ToDictionary(k => k.Number, v => v);

                foreach (var s in Services.Values)
                {
                    // UpToDateVolumes is seeded from the stored Volumes before the local-changes
                    // factory gets each job.
                    s.UpToDateVolumes = s.Volumes;
                    await ServicesLocalChangesFactory.MorphChangesAsync(s);
                }
            });
        }

        public List<string> GetServicesToResolveDirectionsIds()
        {
            // Non-documented jobs are excluded here, unlike the counters below, which use the
            // default of including them.
            var services = GetCurrentUserServices(false);

            if (services != null)
            {
                // Returns the numbers of the user's open documented jobs that lack coordinates.
                return services.SafeWhere(a => !a.HasGpsLocation).SafeSelect(a => a.Number).ToList();
            }

            return new List<string>();
        }

        public bool HasServicesOverdueWoIncidence()
        {
            bool hasOverdueWoIncidence = false;

            // Scans every cached job, not only the current user's, and the break stops at the
            // first job that is overdue with no issue.
            SafeUseServicesList(() =>
            {
                foreach (ServiceEntity serv in Services.Values)
                {
                    if (!serv.HasIssue() && serv.IsOverdue())
                    {
                        hasOverdueWoIncidence = true;
                        break;
                    }
                }
            });

            return hasOverdueWoIncidence;
        }

        public int CountServicesToResolveDirections()
        {
            // Counts distinct customer addresses, not jobs: three jobs without GPS where two share
            // an address give 2.
            return GetCurrentUserServices().Where(a => !a.HasGpsLocation)
                .GroupBy(a => a.GetCustomerAddress())
                .SafeCount();
        }

        public int CountDocumentedServicesToResolveDirections()
        {
            // Same address grouping as above, but non-documented jobs are skipped before grouping.
            return GetCurrentUserServices().Where(a => !a.HasGpsLocation && !a.IsNonDocumented())
                .GroupBy(a => a.GetCustomerAddress())
                .SafeCount();
        }

        public int CountServices()
        {
            return GetCurrentUserServices().Count();
        }

        /// <summary>
        /// A job is current when its type is in the set and its UpToDateState is none of Completed,
        /// Unassigned or UnknownState; GetServices adds the messenger and store filters.
        /// </summary>
        public List<ServiceEntity> GetCurrentUserServices(bool includeNonDocumented = true)
        {
            ServiceTypeEnum serviceTypes = ServiceTypeEnum.Delivery | ServiceTypeEnum.Picking;

            if (includeNonDocumented)
            {
                // With the default true the flag set holds four types; false leaves Delivery |
                // Picking only.
                serviceTypes |= ServiceTypeEnum.NonDocumentedDelivery | ServiceTypeEnum.NonDocumentedPicking;
            }

            return
                GetServices(
                        serviceTypes)
                    .Where(service => service.UpToDateState != ServiceStateTypeEnum.Completed &&
                    service.UpToDateState != ServiceStateTypeEnum.Unassigned &&
                      service.UpToDateState != ServiceStateTypeEnum.UnknownState)
                    .ToList();
        }

        public int CountServicesDirections()
        {
            // Groups by street rather than by full address, so two jobs at different numbers on
            // one street count once.
            return GetCurrentUserServices()
                .GroupBy(s => s.GetCustomerAddressStreet())
                .SafeCount();
        }

        public void OnCollectionChanged(IEnumerable<ListItemChange> changes)
        {
            // The publish task is not awaited, so callers continue before subscribers on the
            // "allservices" channel run.
            NotificationService.PublishAsync(new NotificationCollectionChangedMessage(this, changes),
                "allservices");
        }

        public List<ServiceEntity> GetServices(List<string> servicesNumbers)
        {
            // ToList runs inside SafeUseServicesList, so the Join over Services is enumerated
            // under the semaphore.
            return SafeUseServicesList(() =>
                Services.Join(servicesNumbers, serv => serv.Key, number => number, (serv, number) => serv.Value)
                    .ToList());
        }

        /// <summary>
        /// All conditions are composed lazily on res and evaluated by the final ToList, still under
        /// the semaphore.
        /// </summary>
        public List<ServiceEntity> GetServices(ServiceTypeEnum serviceTypes)
        {
            return SafeUseServicesList(() =>
            {
                // A job qualifies when its type flag is in the requested set and it is currently
                // assigned to the logged user's ID.
                var res = Services.Values.Where(serv => serviceTypes.Has(serv.ServiceType) && serv.UpToDateMessengerID == LoggedUser.User.UserID);

                if (!res.SafeAny())
                {
                    return new List<ServiceEntity>();
                }

                if (serviceTypes.Has(ServiceTypeEnum.NonDocumentedDelivery))
                {
                    // Non-documented deliveries are kept only when they belong to the user's
                    // store; every other type passes this filter unchanged.
                    res = res.Where(p =>
                        p.ServiceType != ServiceTypeEnum.NonDocumentedDelivery ||
                        (p.ServiceType == ServiceTypeEnum.NonDocumentedDelivery && p.UpToDateFranchiseID == LoggedUser.User.StoreID));
                }

                if (serviceTypes.Has(ServiceTypeEnum.Delivery))
                {
                    // This store filter applies to all results, not only deliveries: for Delivery
                    // | Picking a picking from another store is dropped too.
                    res = res.Where(s => s.UpToDateFranchiseID == LoggedUser.User.StoreID);
                }

                return res.ToList();
            });
        }

        public IEnumerable<ServiceEntity> GetServices(ServiceListDefinition listDefinition)
        {
            // The values are copied under the lock and the filter runs on the copy after the
            // semaphore is released.
            var services = SafeUseServicesList(() => Services.Values.ToList());

            if (!services.SafeAny())
            {
                return Enumerable.Empty<ServiceEntity>();
            }

            // Blocks on the evaluator's task through Result, so this method is synchronous for
            // callers.
            return ServiceListFilterEvaluator.Filter(listDefinition.ListFilter, services).Result; 
        }

        public Task<ServiceEntity> GetServiceAsync(string serviceNumber)
        {
            // Uses the Func<T> overload, so GetServiceInternal runs under the semaphore and the
            // job is returned without blocking the thread.
            return SafeUseServicesListAsync(() => GetServiceInternal(serviceNumber));
        }

        public int GetUnreadServicesTypeCounter(ServiceTypeEnum serviceType, bool assignedOnly)
        {
            var services = GetServices(serviceType);

            if (services.Count > 0)
            {
                // The type test is an exact equality, so passing Delivery counts unread jobs whose
                // type is Delivery and not NonDocumentedDelivery.
                return services.Count(service => service.IsUnread && service.ServiceType == serviceType);
            }

            return 0;
        }

        public ServiceEntity GetService(string serviceNumber)
        {
            return SafeUseServicesList(() => GetServiceInternal(serviceNumber));
        }

        /// <summary>
        /// Assumes the caller already holds the semaphore; returns null rather than throwing for an
        /// unknown number.
        /// </summary>
        private ServiceEntity GetServiceInternal(string serviceNumber)
        {
            if (!Services.ContainsKey(serviceNumber))
            {
                return null;
            }

            return Services[serviceNumber];
        }

        public async Task<List<ServiceEntity>> GetOverdueServicesAsync(ServiceTypeEnum serviceType)
        {
            // The current time is read once so every job is compared with the same instant.
            DateTime currentTime = DateTime.Now.GetCurrentDateTime();
            List<ServiceEntity> tempList = new List<ServiceEntity>();

            await SafeUseServicesListAsync(() =>
            {
                // The flag test runs from the job's type toward the argument, the reverse of
                // GetServices, and no messenger or store filter is applied.
                tempList.AddRange(Services.Values.Where(s => s.ServiceType.Has(serviceType)));
            });

            if(!tempList.SafeAny())
            {
                return new List<ServiceEntity>();
            }

            var list = new List<ServiceEntity>();

            foreach(var tempService in tempList)
            {
                if(tempService.IsOverdue(currentTime))
                {
                    list.Add(tempService);
                }
            }

            return list;
        }

        public int GetUnfinishedServicesCount(ServiceTypeEnum serviceType)
        {
            var pendingServices = GetServices(serviceType);

            if (pendingServices.Count > 0)
            {
                // Keeps only open jobs, with the same three excluded states as
                // GetCurrentUserServices.
                pendingServices = pendingServices.Where(service => service.UpToDateState != ServiceStateTypeEnum.Completed &&
                         service.UpToDateState != ServiceStateTypeEnum.Unassigned &&
                         service.UpToDateState != ServiceStateTypeEnum.UnknownState).ToList();
            }

            // Count with an always-true predicate is the plain list count.
            return pendingServices.Count(s => true);
        }

        public async Task RemoveServicesAsync(ServiceStateTypeEnum state)
        {
            // Services is read and each job removed under the semaphore.
            var list = await SafeUseServicesListAsync(() => Services.Values.Where(serv => serv.UpToDateState == state).ToList());

            if (list.Count > 0)
            {
                // Each job is removed from the cache under its own semaphore acquisition and then
                // deleted from the store, one job at a time.
                foreach (var their in list)
                {
                    await SafeUseServicesListAsync(() => Services.Remove(their.Number));
                    await DataAccess.Services.DeleteAsync(their);
                }

                // One Remove notification covering all deleted jobs is published after the loop.
                List<ListItemChange> changes = GetListOfChanges(ListItemOperationEnum.Remove, list.ToArray());
                OnCollectionChanged(changes);
            }
        }

        public bool Contains(string serviceNumber)
        {
            return SafeUseServicesList(() => Services.ContainsKey(serviceNumber));
        }

        public async Task ReSyncCollectionAsync(IList<Guid> listOfServices)
        {
            // Resync happens when any given RecordUID is missing from the cache; an empty list
            // passes All and leaves the cache as is.
            if (!await SafeUseServicesListAsync(() => listOfServices.All(r => Services.Any(s => s.Value.RecordUID == r))))
            {
                // A failure is recorded as an application-error operation before the cache is
                // cleared and reloaded from the store.
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(
                    new InvalidOperationException("The Services Collection was not synced"), false);
                await SafeUseServicesListAsync(() =>
                {
                    Services.Clear();
                });
                // LoadAsync takes the semaphore itself, which is why the clear above runs in its
                // own wrapper call.
                await LoadAsync();
            }
        }

        /// <summary>
        /// Incident jobs are tagged as Incidence changes and every other type as Service changes,
        /// with the job number as the change ID.
        /// </summary>
        private List<ListItemChange> GetListOfChanges(ListItemOperationEnum operation, params ServiceEntity[] services)
        {
            List<ListItemChange> changes = new List<ListItemChange>();

            foreach (ServiceEntity s in services)
            {
                changes.Add(new ListItemChange
                {
                    ID = s.Number,
                    Operation = operation,
                    Type = (s.ServiceType == ServiceTypeEnum.Incident) ? ListItemChangeTypeEnum.Incidence : ListItemChangeTypeEnum.Service
                });
            }

            return changes;
        }

        /// <summary>
        /// Operations are collected across all numbers and queued in one batch; the unread counter
        /// is refreshed even when nothing changed.
        /// </summary>
        public async Task MarkAsReadAsync(IEnumerable<string> serviceNumbers)
        {
            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

            foreach (var number in serviceNumbers)
            {
                var updateResult = await ChangeUnreadStateAsync(number, false);
                if (updateResult != null)
                {
                    // The cast unwraps the nullable pair after the null check.
                    operations.Add((KeyValuePair<OperationTypeEnum, UploadOperation>)updateResult);
                }
            }
            await MobileOperationsList.Instance.AddListOfOperationsAsync(operations);
            await PushNotificationsBuilderService.UpdateServicesUnreadCounterAsync();
        }

        public async Task MarkAllServicesAsReadAsync()
        {
            // Only documented jobs are marked, through the same user and store filters as
            // GetServices.
            var allServices = GetServices(ServiceTypeEnum.Delivery | ServiceTypeEnum.Picking);

            if (allServices != null && allServices.Count() > 0)
            {
                var allServicesNumbers = allServices.Select(a => a.Number).ToList();
                var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

                foreach (var number in allServicesNumbers)
                {
                    // The third argument selects the notification-context read code for every job
                    // marked here.
                    var updateResult = await ChangeUnreadStateAsync(number, false, true);
                    if (updateResult != null)
                        operations.Add((KeyValuePair<OperationTypeEnum, UploadOperation>)updateResult);
                }

                await MobileOperationsList.Instance.AddListOfOperationsAsync(operations);
            }

            await PushNotificationsBuilderService.UpdateServicesUnreadCounterAsync();
        }

        /// <summary>
        /// Returns null when the job is missing, already in the requested state, or is being marked
        /// unread; only marking read yields an operation.
        /// </summary>
        private async Task<KeyValuePair<OperationTypeEnum, UploadOperation>?> ChangeUnreadStateAsync(string serviceNumber, bool isUnread,
            bool notificationContext = false)
        {
            var serv = await GetServiceAsync(serviceNumber);

            if (serv == null || serv.IsUnread == isUnread)
            {
                return null;
            }

            var previousUnReadState = serv.IsUnread;

            // The in-memory flag is changed before the store write and put back if UpdateAsync
            // throws, so cache and store agree before the exception rethrows.
            serv.IsUnread = isUnread;

            try
            {
                await DataAccess.Services.UpdateAsync(serv);
            }
            catch (Exception)
            {
                serv.IsUnread = previousUnReadState;
                throw;
            }

            // If it's unread, don't create MO
            if (isUnread)
            {
                return null;
            }

            // Mark as read
            bool isDeliveryType = serv.ServiceType == ServiceTypeEnum.Delivery || serv.ServiceType == ServiceTypeEnum.NonDocumentedDelivery;
            // IsDelivery covers both delivery and non-documented delivery; ReadType picks one of
            // two fixed codes from notificationContext.
            var markAsReadModel = new MobileOperationServiceReadModel
            {
                IsDelivery = isDeliveryType,
                ServiceNumber = serviceNumber,
                ReadType = notificationContext ? "TN" : "TI"
            };

            var operationType = isDeliveryType ? OperationTypeEnum.DeliveryServiceRead : OperationTypeEnum.PickingServiceRead;
            // The operation type follows the same delivery test: a non-documented delivery
            // produces DeliveryServiceRead.
            var op = await MobileOperationsFactory.GetUploadOperationAsync(operationType, markAsReadModel);

            // Set additional info
            op.Details = serv.Number;
            // Details holds the job number and Information the assigned messenger ID from the job.
            op.Information = serv.AssignedMessengerID;

            return new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, op);
        }

        public Task ChangeOrderAsync(ServicesOrderEnum order, IList<ServiceEntity> servicesToOrder = null)
        {
            // ServicesLock only serialises order changes; Services itself is read under the
            // semaphore, as the other methods that guard it with SafeUseServicesList.
            lock (ServicesLock)
            {
                if (order == ServicesOrderEnum.Reverse)
                {
                    // Jobs not passed in are appended to the caller's list, which is modified in
                    // place, in their saved order. A null list is passed through unchanged.
                    if (servicesToOrder != null)
                    {
                        foreach (var service in SafeUseServicesList(() => Services.Values.Except(servicesToOrder).OrderBy(s => s.Order).ToList()))
                        {
                            servicesToOrder.Add(service);
                        }
                    }
                }
                else
                {
                    // For every order other than Reverse the argument is ignored and all cached
                    // jobs are passed on.
                    servicesToOrder = SafeUseServicesList(() => Services.Values.ToList());
                }

                // The returned task is started inside the lock but not awaited there, so the lock
                // covers only building the list and starting the call.
                return ServicesOrderManager.ChangeOrderTypeAsync(order, servicesToOrder);
            }
        }

        /// <summary>
        ///     Registers the geofences to notify when a driver is near a service and should try to call its stakeholders.
        /// </summary>
        public async Task RegisterGeofencesAsync()
        {
            // The delegate is async, so SafeUseServicesList returns the Task as soon as the first
            // await yields and releases the semaphore then; the jobs are therefore copied before
            // that first await, under the lock, and the loop runs over the copy.
            var currentServices = await SafeUseServicesList(async () =>
            {
                // Jobs are kept only when AllowGeofence resolves true.
                var list = new List<ServiceEntity>();
                foreach (var s in Services.Values.ToList())
                {
                    if (await s.AllowGeofence())
                    {
                        list.Add(s);
                    }
                }

                return list;
            });
            
            var geofences = new List<GeofenceDefinition>();

            foreach (var service in currentServices)
            {
                // The radius is fetched per job outside the semaphore.
                int radius = await service.GetGeofenceRadiusAsync();

                // The fence Id is the job number, which OnGeofenceEnteredAsync later uses to look
                // the job up.
                geofences.Add(new GeofenceDefinition
                {
                    Id = service.Number,
                    Latitude = service.Latitud.Value,
                    Longitude = service.Longitud.Value,
                    Radius = radius
                });
            }

            // All fences are passed in one call.
            await GeofencingManager.AddFencesAsync(geofences);
        }

        /// <summary>
        ///     Creates a MO when a driver has arrived to a service and should try to call its stakeholders.
        /// </summary>
        public async Task OnGeofenceEnteredAsync(GeofenceTransition geofenceTransition)
        {
            // Notes appended during the checks below are attached to any exception caught by the
            // handler at the end.
            StringBuilder propertyInformation = new StringBuilder();
            if (geofenceTransition is null)
            {
                return;
            }

            try
            {
                if(geofenceTransition.Geofence is null)
                {
                    // Each null or empty check only appends a note; the steps that follow run
                    // regardless.
                    propertyInformation.Append("Geofence is null");
                }

                if (string.IsNullOrEmpty(geofenceTransition.Geofence.Id))
                {
                    propertyInformation.Append("Geofence.ID is empty");
                }
                
                string serviceNumber = geofenceTransition.Geofence.Id;

                if (string.IsNullOrEmpty(serviceNumber))
                {
                    propertyInformation.Append("serviceNumberis empty");
                }

                // Check if service is still valid
                ServiceEntity service = await GetServiceAsync(serviceNumber);

                if(service is null)
                {
                    propertyInformation.Append("service is null");
                }
                
                // HasCreatedGeofenceMO makes entry idempotent: once set, later entries for the
                // same job return without a second operation.
                if (service.HasCreatedGeofenceMO)
                {
                    return;
                }

                // Deliveries produce NearbyMobileDelivery and everything else NearbyMobilePicking;
                // the fence's own coordinates are sent as strings.
                OperationTypeEnum type = (service.IsDeliveryType()) ? OperationTypeEnum.NearbyMobileDelivery : OperationTypeEnum.NearbyMobilePicking;
                var model = new MobileOperationServiceNearLocationModel
                {
                    Latitude = geofenceTransition.Geofence.Latitude.ToString(),
                    Longitude = geofenceTransition.Geofence.Longitude.ToString()
                };
                
                await MobileOperationsFactory.ProcessOperationAsync(service, type, model);

                await LoggingManager.Instance.LogGeoInfoAsync($"Geofence MO created for {serviceNumber}.");

                // The flag is set only after the operation was processed and logged, then
                // persisted, so a failure before this point leaves it false.
                service.HasCreatedGeofenceMO = true;

                if (DataAccess is null)
                {
                    propertyInformation.Append("DataAccess is null");
                }

                if(DataAccess.Services is null)
                {
                    propertyInformation.Append("DataAccess.Services is null");
                }

                await DataAccess.Services.UpdateAsync(service);

                if (GeofencingManager is null)
                {
                    propertyInformation.Append("GeofencingManager is null");
                }

                // The fence is removed after the flag is saved; OnGeofenceRemovedAsync then clears
                // HasGeofence if the manager reports the removal.
                await GeofencingManager.RemoveFenceAsync(serviceNumber);
            }
            catch (Exception ex)
            {
                // The notes go under a fixed key in the exception's Data dictionary, and the
                // exception is logged rather than rethrown.
                ex.Data.Add("Aditional information", propertyInformation.ToString());
                await LoggingManager.Instance.LogGeoExceptionAsync($"Error generating MO for geofence.", ex);
            }
        }

        /// <summary>
        ///     Updates the geofence in case of change of address or location of the service.
        /// </summary>
        public async Task UpdateGeofenceAsync(ServiceEntity service)
        {
            if (service is null)
            {
                return;
            }

            // The radius is read before the decision even though only the add branch uses it.
            int radiusValue = await service.GetGeofenceRadiusAsync();

            // Adds or replaces the fence when the job allows one; otherwise removes it only when
            // HasGeofence says one was registered.
            if (await service.AllowGeofence())
            {
                await GeofencingManager.AddFenceAsync(new GeofenceDefinition
                {
                    Id = service.Number,
                    Latitude = service.Latitud.Value,
                    Longitude = service.Longitud.Value,
                    Radius = radiusValue
                });
            }
            else if (service.HasGeofence)
            {
                await GeofencingManager.RemoveFenceAsync(service.Number);
            }
        }

        public Task OnGeofenceAddedAsync(string serviceNumber)
        {
            return OnGeofenceStateChangedAsync(serviceNumber, true);
        }

        public Task OnGeofenceRemovedAsync(string serviceNumber)
        {
            return OnGeofenceStateChangedAsync(serviceNumber, false);
        }

        /// <summary>
        /// Called when the geofencing manager reports a change; the job is written to the store
        /// only when the flag actually differs.
        /// </summary>
        private async Task OnGeofenceStateChangedAsync(string serviceNumber, bool hasgeofence)
        {
            var service = await GetServiceAsync(serviceNumber);

            if (service != null && service.HasGeofence != hasgeofence)
            {
                service.HasGeofence = hasgeofence;

                await DataAccess.Services.UpdateAsync(service);
            }
        }
        public async Task UpdateLocationAsync(string serviceNumber, float latitude, float longitude)
        {
            // An unknown number is ignored without error.
            var service = await GetServiceAsync(serviceNumber);

            if (service != null)
            {
                await UpdateLocationAsync(service, latitude, longitude);
            }
        }

        public async Task UpdateLocationAsync(ServiceEntity service, float latitude, float longitude)
        {
            // Widening float to double keeps the float's exact binary value, so 0.1f is stored as
            // 0.10000000149011612, not 0.1.
            service.Latitud = Convert.ToDouble(latitude);
            service.Longitud = Convert.ToDouble(longitude);

            await DataAccess.Services.UpdateAsync(service);
        }

        public DateTimeOffset GetEarliestTimeForRoute(IEnumerable<string> serviceNumbers, DateTimeOffset routeStart)
        {
            // Picks the job whose time window starts first among those given; unknown numbers are
            // dropped by the join in GetServices.
            var lowerTime = GetServices(serviceNumbers.ToList()).OrderBy(s => s.GetTimeLimitStart()).FirstOrDefault();

            if (lowerTime.CanBeExecutedAtAnyTime())
            {
                // Keeps routeStart's clock time and relabels it with offset zero: 08:00 at +02:00
                // becomes 08:00 at +00:00.
                return new DateTimeOffset(routeStart.Ticks, TimeSpan.Zero);
            }

            // The DateTime constructor takes the offset from the value's Kind, so a local or
            // unspecified time gets the device's local offset.
            return new DateTimeOffset(lowerTime.GetTimeLimitStart());
        }

        public IEnumerable<ServiceEntity> GetServicesForRoutePlanning(PlanRouteRequest planRouteRequest)
        {
            // Without types, the request must name jobs; the explicit numbers bypass the type,
            // user and previous-day filters apart from needing GPS.
            if (planRouteRequest.ServiceTypes == null)
            {
                if (planRouteRequest.ServiceNumbers.IsNullOrEmpty())
                {
                    throw new ArgumentException($"The '{nameof(planRouteRequest.ServiceTypes)}' AND '{nameof(planRouteRequest.ServiceNumbers)}' are null or empty. At least one of these properties needs to be filled.");
                }

                return GetServices(planRouteRequest.ServiceNumbers.ToList())
                    .Where(s => s.HasGpsLocation)
                    .ToList();
            }

            List<ServiceEntity> allServices = new List<ServiceEntity>();

            // Here ServiceTypes is known to be non-null, so the type-based selection always runs.
            if (planRouteRequest.ServiceTypes != null)
            {
                allServices = GetServices(
                    (ServiceTypeEnum)planRouteRequest.ServiceTypes);
            }
            else
            {
                allServices = GetServices(planRouteRequest.ServiceNumbers.ToList());
            }

            allServices = allServices
                .Where(s => s.HasGpsLocation)
                .ToList();

            // Unless requested, jobs whose date is before today are removed using the same
            // current-time helper as elsewhere.
            if (!planRouteRequest.IncludeServicesFromPreviousDays)
            {
                allServices = allServices.Where(s => !s.IsOlderThanToday(DateTime.Now.GetCurrentDateTime()))
                    .ToList();
            }

            return allServices;
        }

        public bool HasNewDeliveriesSinceDatetime(DateTime dateTime)
        {
            // True when any cached delivery-type job counts as new for route planning since the
            // given time.
            return SafeUseServicesList(() => Services.Any(s => s.Value.IsDeliveryType() && IsServiceNewForRoutePlanning(s.Value, dateTime)));
        }

        public bool HasNewPickingsSinceDatetime(DateTime dateTime)
        {
            // The negated test treats every non-delivery type as a picking.
            return SafeUseServicesList(() => Services.Any(s => !s.Value.IsDeliveryType() && IsServiceNewForRoutePlanning(s.Value, dateTime)));
        }

        public List<string> GetNewPickingsSinceDatetime(DateTime datetime)
        {
            return SafeUseServicesList(() => Services.Where(s => !s.Value.IsDeliveryType() && IsServiceNewForRoutePlanning(s.Value, datetime))
                .Select(s => s.Value.Number)
                .ToList());
        }

        public List<string> GetNewDeliveriesSinceDatetime(DateTime datetime)
        {
            return SafeUseServicesList(() => Services.Where(s => s.Value.IsDeliveryType() && IsServiceNewForRoutePlanning(s.Value, datetime))
                .Select(s => s.Value.Number)
                .ToList());
        }

        private bool IsServiceNewForRoutePlanning(ServiceEntity service, DateTime dateTime)
        {
            // A job is new when it is documented, assigned to the current user and its planning
            // timestamp is strictly later than the given time.
            return !service.IsNonDocumented() && service.IsAssignedToCurrentUser() && service.LastChangeTimeForPlannedRoute > dateTime;
        }

        public bool HasServicesForRoutePlanning()
        {
            // Uses the documented types only, so non-documented jobs alone give false.
            var allServices = GetServices(ServiceTypeEnum.Delivery | ServiceTypeEnum.Picking);

            return allServices.Count() > 0;
        }

        public Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesFromAssignationAsync(List<ServiceEntity> list)
        {
            // Numbers are upper-cased before the cache lookup, so a number sent in lower case
            // matches an existing key; a null number stays null.
            list.ForEach(s => s.Number = s.Number?.ToUpper());
            // Passing false skips ServicesReceivedAsync for jobs arriving by assignation.
            return AddListOfEntitiesInternalAsync(list, false);
        }

        public async Task<bool> AddNewEntityAsync(ServiceEntity entity)
        {
            // An existing number is routed to the single-entity update path instead of being added
            // a second time.
            var servicesContainEntity = await SafeUseServicesListAsync(() => Services.ContainsKey(entity.Number));

            if (servicesContainEntity)
            {
                return await UpdateEntityInternalAsync(entity);
            }

            // A new job starts with its UpToDate fields copied from the assigned values, marked
            // unread, with Order -1 and a fresh planning timestamp.
            entity.UpToDateDeliveredVolumes = entity.DeliveredVolumes;
            entity.UpToDateFranchiseID = entity.AssignedFranchiseID;
            entity.UpToDateMessengerID = entity.AssignedMessengerID;
            entity.UpToDateState = entity.CurrentState;
            entity.IsUnread = true;
            entity.Order = -1;

            entity.LastChangeTimeForPlannedRoute = DateTime.Now.GetCurrentDateTime();

            await SafeUseServicesListAsync(() =>
            {
                // Added to the cache before the store insert, so queries can see the job slightly
                // before it is persisted.
                Services.Add(entity.Number, entity);
            });

            await DataAccess.Services.InsertAsync(entity);

            var changes = GetListOfChanges(ListItemOperationEnum.Add, entity);
            OnCollectionChanged(changes);

            // Vibrates when the job's franchise check says the user must be alerted.
            if (await entity.MustNotifyChangeFromFranchiseAsync())
            {
                Device.PlaySound(SoundTypeEnum.DeviceVibration);
            }

            return true;
        }

        public Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<ServiceEntity> list)
        {
            return AddListOfEntitiesInternalAsync(list);
        }

        public Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesFromAssignationAsync(List<ServiceEntity> list)
        {
            foreach (var service in list)
            {
                // The timestamp is set on the incoming objects so the property copy in the update
                // path carries it onto the cached jobs.
                service.LastChangeTimeForPlannedRoute = DateTime.Now.GetCurrentDateTime();
            }

            return UpdateListOfEntitiesInternalAsync(list, false);
        }

        public Task<bool> UpdateEntityAsync(ServiceEntity updatedService)
        {
            return UpdateEntityInternalAsync(updatedService);
        }

        public Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<ServiceEntity> list)
        {
            return UpdateListOfEntitiesInternalAsync(list);
        }

        private async Task<bool> UpdateEntityInternalAsync(ServiceEntity updatedService)
        {
            // Unknown numbers return false with no change; existence and the fetch run in separate
            // semaphore acquisitions.
            var servicesContainsEntity = await SafeUseServicesListAsync(() => Services.ContainsKey(updatedService.Number));

            if (!servicesContainsEntity)
            {
                return false;
            }

            var localService = await SafeUseServicesListAsync(() => Services[updatedService.Number]);
            // Snapshot taken before the reflective copy, because the non-documented restore below
            // needs the values the copy overwrites.
            var previousState = new { localService.UpToDateFranchiseID, localService.UpToDateMessengerID, localService.NumberOfVolumes, localService.ServiceType };

            // The franchise check compares the cached job with the incoming one before the copy
            // replaces it.
            if (await localService.MustNotifyChangeFromFranchiseAsync(updatedService))
            {
                Device.PlaySound(SoundTypeEnum.DeviceVibration);
            }

            // Set on the incoming object before the copy loop so the loop can carry it to the
            // cached instance.
            updatedService.IsUnread = updatedService.IsNewOrUpdated();

            foreach (PropertyInfo info in _propertiesList)
            {
                var value = info.GetValue(updatedService, null);
                info.SetValue(localService, value, null);
            }

            // Here the test runs on the cached job after the copy, so the type and
            // LastChangeSource tested are the incoming values.
            if (localService.IsNonDocumented() && localService.LastChangeSource == LastChangeSourceEnum.App)
            {
                localService.NumberOfVolumes = previousState.NumberOfVolumes;
                localService.ServiceType = previousState.ServiceType;
            }

            // Persists the cached job, with the fields restored just above and its geofence flags.
            await DataAccess.Services.UpdateAsync(localService);

            if (updatedService.IsUnread)
            {
                // Only unread updates notify the list; the change uses the incoming job's number
                // and type.
                var changes = GetListOfChanges(ListItemOperationEnum.Update, updatedService);
                OnCollectionChanged(changes);
            }

            // Re-evaluates the fence because the copy may have changed location or eligibility.
            await UpdateGeofenceAsync(localService);

            return true;
        }

        /// <summary>
        /// Returns the RowVersion of each updated job keyed by RecordUID, plus the RecordUIDs of
        /// entries that were unknown or not updatable.
        /// </summary>
        private async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesInternalAsync(List<ServiceEntity> list, bool createMOs = true)
        {
            var excludedItems = new List<Guid>();

            if (list.Count == 0)
            {
                // An empty list returns empty results without touching the store or notifying
                // anyone.
                return new AddOrUpdateEntitiesResponse(new Dictionary<Guid, byte[]>(), excludedItems);
            }

            // Keyed by number so a job listed twice is persisted and reported once, though each
            // occurrence is still copied onto it.
            var servicesToUpdate = new Dictionary<string, ServiceEntity>();

            var updateFromFranchiseExists = false;

            List<string> routesToInvalidate = new List<string>();

            foreach (var updatedService in list)
            {
                var servicesContainsEntity =
                    await SafeUseServicesListAsync(() => Services.ContainsKey(updatedService.Number));

                if (!servicesContainsEntity)
                {
                    excludedItems.Add(updatedService.RecordUID);
                    continue;
                }

                ServiceEntity localService =
                    await SafeUseServicesListAsync(() => Services[updatedService.Number]);
                var previousState = new
                {
                    localService.UpToDateFranchiseID,
                    localService.UpToDateMessengerID,
                    localService.NumberOfVolumes,
                    localService.ServiceType,
                    IsAssignedToCurrentUser = localService.IsAssignedToCurrentUser()
                };

                // Entries the cached job refuses are excluded and left untouched, including their
                // read state and route stops.
                var shouldUpdate = localService.IsUpdatable(updatedService);
                if (!shouldUpdate)
                {
                    excludedItems.Add(updatedService.RecordUID);
                    continue;
                }

                if (await localService.MustNotifyChangeFromFranchiseAsync(updatedService))
                {
                    updateFromFranchiseExists = true;
                }

                // Numbers collected here are passed in one call to InvalidateRouteStopsAsync after
                // the loop.
                if (localService.MustInvalidateRouteStop(updatedService))
                {
                    routesToInvalidate.Add(localService.Number);
                }

                updatedService.IsUnread = updatedService.IsNewOrUpdated();

                // The literal is compared on the incoming FinalState; only a transition to it, not
                // a repeat, clears the job's local changes.
                if (updatedService.FinalState == "73" && updatedService.FinalState != localService.FinalState)
                {
                    var changesCollection = await ServicesLocalChangesFactory.LoadAndGetInstanceAsync(); 
                    changesCollection.RemoveService(updatedService.Number);
                }

                foreach (PropertyInfo info in _propertiesList)
                {
                    var value = info.GetValue(updatedService, null);
                    info.SetValue(localService, value, null);
                }

                // A job newly assigned to this user gets a fresh planning timestamp, so the
                // HasNew... queries report it.
                if (!previousState.IsAssignedToCurrentUser && updatedService.IsAssignedToCurrentUser())
                {
                    localService.LastChangeTimeForPlannedRoute = DateTime.Now.GetCurrentDateTime();
                }

                // Unlike the single-entity path, this test uses the type held before the copy.
                if (previousState.ServiceType == ServiceTypeEnum.NonDocumentedPicking || previousState.ServiceType == ServiceTypeEnum.NonDocumentedDelivery)
                {
                    // We will always receive information about non documented services from services channel that can be an old information.
                    // Therefore we must only apply non documented services updates if the initial change from non documented was done by the app. If the change was done by the server
                    // we will keep the initial declaration data.
                    if (localService.LastChangeSource == LastChangeSourceEnum.App)
                    {
                        localService.NumberOfVolumes = previousState.NumberOfVolumes;
                        localService.ServiceType = previousState.ServiceType;
                    }
                }
                if (!servicesToUpdate.ContainsKey(localService.Number))
                {
                    servicesToUpdate.Add(localService.Number, localService);
                }

                if(updatedService.LastChangeSource == LastChangeSourceEnum.Server)
                {
                    // Server-sourced updates also overwrite UpToDateState with the incoming
                    // CurrentState; app-sourced ones keep the copied value.
                    localService.UpToDateState = updatedService.CurrentState;
                }
            }

            if (createMOs)
            {
                // Runs before the store update, on the already-merged cached jobs.
                await ServiceLogicBaseClass.ServicesReceivedAsync(servicesToUpdate.Values.ToList());
            }

            if (servicesToUpdate.Count > 0)
            {
                // Persists every merged job in one batch call before route invalidation and
                // notifications.
                await DataAccess.Services.UpdateAsync(servicesToUpdate.Values.ToList());

                await RoutePlannerService.InvalidateRouteStopsAsync(routesToInvalidate, false);

                if (servicesToUpdate.Any(s => s.Value.IsUnread))
                {
                    // When any merged job is unread, all merged jobs are reported in the change,
                    // read ones included.
                    var changes = GetListOfChanges(ListItemOperationEnum.Update, servicesToUpdate.Values.ToArray());
                    OnCollectionChanged(changes);
                }

                if (updateFromFranchiseExists)
                {
                    // At most one vibration per batch, however many jobs triggered the franchise
                    // check.
                    Device.PlaySound(SoundTypeEnum.DeviceVibration);
                }

                foreach(var serviceDic in servicesToUpdate)
                {
                    await UpdateGeofenceAsync(serviceDic.Value);
                }
            }

            return new AddOrUpdateEntitiesResponse(servicesToUpdate.Values.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        /// <summary>
        /// Splits the incoming jobs into known numbers, sent to the update path, and new ones,
        /// which are initialised, cached, inserted and reported here.
        /// </summary>
        private async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesInternalAsync(List<ServiceEntity> list, bool createMOs = true)
        {
            var servicesToAdd = new List<ServiceEntity>();
            var servicesToUpdate = new List<ServiceEntity>();

            foreach (var service in list)
            {
                var servicesContainEntity = await SafeUseServicesListAsync(() => Services.ContainsKey(service.Number));

                if (servicesContainEntity)
                {
                    servicesToUpdate.Add(service);
                }
                else
                {
                    service.UpToDateDeliveredVolumes = service.DeliveredVolumes;
                    service.UpToDateFranchiseID = service.AssignedFranchiseID;
                    service.UpToDateMessengerID = service.AssignedMessengerID;
                    service.UpToDateState = service.CurrentState;
                    service.IsUnread = service.IsNewOrUpdated();

                    service.LastChangeTimeForPlannedRoute = DateTime.Now.GetCurrentDateTime();

                    // Jobs created by the app are stored as non-documented: Delivery becomes
                    // NonDocumentedDelivery and any other type becomes NonDocumentedPicking.
                    if (service.LastChangeSource == LastChangeSourceEnum.App)
                    {
                        service.ServiceType = (service.ServiceType == ServiceTypeEnum.Delivery) ? ServiceTypeEnum.NonDocumentedDelivery : ServiceTypeEnum.NonDocumentedPicking;
                    }

                    servicesToAdd.Add(service);
                }
            }

            Dictionary<Guid, byte[]> processedItems = new Dictionary<Guid, byte[]>();

            List<Guid> excludedItems = new List<Guid>();

            if (servicesToUpdate.Count > 0)
            {
                // The same createMOs flag is passed on, so assignation batches skip operations for
                // both new and existing jobs.
                var updatedResponse = await UpdateListOfEntitiesInternalAsync(servicesToUpdate, createMOs);
                List<Guid> excludedItemsOnUpdate = updatedResponse.ExcludedEntities;

                // The updated entities are merged here, and the ids the update excluded are passed
                // on as excluded.
                foreach (var kvp in updatedResponse.ChangedEntities)
                {
                    // Dictionary.Add throws if a RecordUID is already present, so the same record
                    // must not be both updated and added in one call.
                    processedItems.Add(kvp.Key, kvp.Value);
                }

                excludedItems.AddRange(excludedItemsOnUpdate);
            }
            
            if (createMOs)
            {
                await  ServiceLogicBaseClass.ServicesReceivedAsync(servicesToAdd);
            }

            if (servicesToAdd.Count > 0)
            {
                await SafeUseServicesListAsync(() =>
                {
                    foreach (var service in servicesToAdd)
                    {
                        // Two new entries with the same Number make Dictionary.Add throw inside
                        // the locked block, before anything is inserted into the store.
                        Services.Add(service.Number, service);
                    }
                });

                await DataAccess.Services.InsertAsync(servicesToAdd);

                foreach (var service in servicesToAdd)
                {
                    // Each new job gets its fence checked and its RowVersion reported.
                    await UpdateGeofenceAsync(service);
                    processedItems.Add(service.RecordUID, service.RowVersion);
                }

                var changes = GetListOfChanges(ListItemOperationEnum.Add, servicesToAdd.ToArray());
                OnCollectionChanged(changes);

                // The loop stops at the first job that requires an alert, so a batch vibrates once
                // at most.
                foreach (var service in servicesToAdd)
                {
                    if (await service.MustNotifyChangeFromFranchiseAsync())
                    {
                        Device.PlaySound(SoundTypeEnum.DeviceVibration);
                        break;
                    }
                }
            }

            return new AddOrUpdateEntitiesResponse(processedItems, excludedItems);
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            var excludedItems = new List<Guid>();

            // Because && binds tighter than ||, every type is eligible except non-documented
            // deliveries whose last change did not come from the app.
            var itemsToDelete = await SafeUseServicesListAsync(() => Services.Values.Where(item => item.ServiceType != ServiceTypeEnum.NonDocumentedDelivery || item.ServiceType == ServiceTypeEnum.NonDocumentedDelivery && item.LastChangeSource == LastChangeSourceEnum.App).Join(list, item => item.RecordUID, recordUid => recordUid,
                (item, recordUid) => item).ToList());

            // Example: for requested A, B, C where A is a server-sourced non-documented delivery
            // and C is unknown, B is deleted and A and C are returned as excluded.
            excludedItems = list.Except(itemsToDelete.Select(s => s.RecordUID)).ToList();
            await SafeUseServicesListAsync(() => itemsToDelete.ForEach(service =>
            {
                Services.Remove(service.Number);
            }));

            // Local changes are dropped and the deletion hook runs before the store delete, with
            // the cache already cleared of these jobs.
            await ServicesLocalChangesFactory.RemoveServicesAsync(itemsToDelete.Select(s => s.Number).ToList());
            
            await ServiceLogicBaseClass.ServicesDeletedAsync(itemsToDelete);

            try
            {
                await DataAccess.Services.DeleteAsync(itemsToDelete);
            }
            catch (Exception e)
            {
                // A store failure is logged and then rethrown, so no Remove notification is sent
                // for this call.
                await LoggingManager.Instance.ErrorAsync(e);
                throw;
            }

            List<ListItemChange> changes = GetListOfChanges(ListItemOperationEnum.Remove, itemsToDelete.ToArray());
            OnCollectionChanged(changes);

            return new DeleteEntitiesResponse(itemsToDelete.Select(s => s.RecordUID), excludedItems);
        }

        /// <summary>
        ///     Delete
        /// </summary>
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            ServiceEntity service = await SafeUseServicesListAsync(() => Services.Values.FirstOrDefault(s => s.RecordUID == recordUID));

            if (service == null)
            {
                return false;
            }
            // A non-documented delivery in a reopened state is kept and false is returned, as for
            // an unknown record.
            if (service.ServiceType == ServiceTypeEnum.NonDocumentedDelivery && service.IsInReopenedState())
            {
                return false;
            }

            // Order: local changes, cache, the job's own deletion hook, store, then fence and
            // notification.
            await ServicesLocalChangesFactory.RemoveServiceAsync(service.Number);

            await SafeUseServicesListAsync(() => Services.Remove(service.Number));

            await service.ServiceDeletedAsync();
            await DataAccess.Services.DeleteAsync(service);

            await GeofencingManager.RemoveFenceAsync(service.Number);

            List<ListItemChange> changes = GetListOfChanges(ListItemOperationEnum.Remove, service);
            OnCollectionChanged(changes);

            return true;
        }

        public async Task RemoveAllEntitiesAsync()
        {
            // The change list is built before the clear so it still holds every job number.
            List<ListItemChange> changes = GetListOfChanges(ListItemOperationEnum.Remove, await SafeUseServicesListAsync(() => Services.Values.ToArray()));

            await ServicesLocalChangesFactory.RemoveAllServicesAsync();

            await SafeUseServicesListAsync(() => 
                Services.Clear());

            // The parameterless DeleteAsync is used here to empty the stored jobs in one call.
            await DataAccess.Services.DeleteAsync();

            // All fences are cleared and the notification is published last.
            await GeofencingManager.ClearFencesAsync();

            OnCollectionChanged(changes);
        }

        #region Concurrency

        /// <summary>
        /// Awaits the delegate's task inside the try, so the semaphore is held until the async work
        /// completes.
        /// </summary>
        private async Task SafeUseServicesListAsync(Func<Task> func)
        {
            try
            {
                await _allServicesSemaphore.WaitAsync();

                await func.Invoke();
            }
            finally
            {
                _allServicesSemaphore.Release();
            }
        }
        /// <summary>
        /// Waits without blocking a thread, then runs the delegate synchronously under the lock and
        /// returns its value.
        /// </summary>
        private async Task<T> SafeUseServicesListAsync<T>(Func<T> func)
        {
            try
            {
                await _allServicesSemaphore.WaitAsync();

                return func.Invoke();
            }
            finally
            {
                _allServicesSemaphore.Release();
            }
        }

        /// <summary>
        /// Asynchronous wait with a synchronous action, used for in-place mutations of Services.
        /// </summary>
        private async Task SafeUseServicesListAsync(Action action)
        {
            try
            {
                await _allServicesSemaphore.WaitAsync();

                action.Invoke();
            }
            finally
            {
                _allServicesSemaphore.Release();
            }
        }

        /// <summary>
        /// Blocks the calling thread until the semaphore is free, then returns the delegate's
        /// value; a Task-returning delegate releases the lock at its first yield.
        /// </summary>
        private T SafeUseServicesList<T>(Func<T> func)
        {
            try
            {
                _allServicesSemaphore.Wait();

                return func.Invoke();
            }
            finally
            {
                _allServicesSemaphore.Release();
            }
        }

        /// <summary>
        /// Blocking variant for actions with no result; finally releases the semaphore even when
        /// the action throws.
        /// </summary>
        private void SafeUseServicesList(Action action)
        {
            try
            {
                _allServicesSemaphore.Wait();

                action.Invoke();
            }
            finally
            {
                _allServicesSemaphore.Release();
            }
        }

        #endregion
    }
}
