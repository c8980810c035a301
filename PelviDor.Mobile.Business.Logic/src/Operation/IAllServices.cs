/*
 * Declares the in-memory collection of services, exposed as a settable dictionary keyed by string.
 * It offers queries by number, type, list definition and date, along with counters, ordering and
 * read marking. It also handles geofence callbacks and registration, location updates,
 * route-planning selection and sync updates from assignation. Some lookups have both a synchronous
 * and an Async form.
 */
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public interface IAllServices : IAsyncLoadable
    {
        /// <summary>
        /// Both get and set are public, so callers can swap the whole dictionary, not only edit its
        /// entries.
        /// </summary>
        Dictionary<string, ServiceEntity> Services { get; set; }

        Task<ServiceEntity> GetServiceAsync(string serviceNumber);

        int CountServices();

        int CountServicesDirections();

        int CountServicesToResolveDirections();

        int CountDocumentedServicesToResolveDirections();

        Task RemoveServicesAsync(ServiceStateTypeEnum state);

        /// <summary>
        /// The two overloads take either the entity or its number. The coordinates are float, so
        /// values held as double need an explicit cast.
        /// </summary>
        Task UpdateLocationAsync(ServiceEntity service, float latitude, float longitude);

        Task UpdateLocationAsync(string serviceNumber, float latitude, float longitude);

        Task OnGeofenceAddedAsync(string serviceNumber);

        Task OnGeofenceRemovedAsync(string serviceNumber);

        Task OnGeofenceEnteredAsync(GeofenceTransition geofenceTransition);

        Task RegisterGeofencesAsync();

        Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesFromAssignationAsync(List<ServiceEntity> list);

        Task UpdateGeofenceAsync(ServiceEntity service);

        ServiceEntity GetService(string serviceNumber);

        List<ServiceEntity> GetServices(List<string> servicesNumbers);

        Task<List<ServiceEntity>> GetOverdueServicesAsync(ServiceTypeEnum serviceType);

        List<ServiceEntity> GetServices(ServiceTypeEnum serviceType);

        List<ServiceEntity> GetCurrentUserServices(bool includeNonDocumented = true);

        bool Contains(string serviceNumber);

        /// <summary>
        /// Each date query comes in a list-returning Get form and a bool Has form, for deliveries
        /// and pickings separately.
        /// </summary>
        List<string> GetNewDeliveriesSinceDatetime(DateTime datetime);

        List<string> GetNewPickingsSinceDatetime(DateTime datetime);

        bool HasNewDeliveriesSinceDatetime(DateTime dateTime);

        bool HasNewPickingsSinceDatetime(DateTime dateTime);

        bool HasServicesOverdueWoIncidence();

        Task ReSyncCollectionAsync(IList<Guid> listOfServices);

        IEnumerable<ServiceEntity> GetServicesForRoutePlanning(PlanRouteRequest planRouteRequest);

        bool HasServicesForRoutePlanning();

        DateTimeOffset GetEarliestTimeForRoute(IEnumerable<string> serviceNumbers, DateTimeOffset routeStart);

        List<string> GetServicesToResolveDirectionsIds();

        int GetUnreadServicesTypeCounter(ServiceTypeEnum serviceType, bool assignedOnly);

        int GetUnfinishedServicesCount(ServiceTypeEnum serviceType);

        IEnumerable<ServiceEntity> GetServices(ServiceListDefinition listDefinition);

        /// <summary>
        /// When servicesToOrder is omitted in a call through this interface, null is passed.
        /// </summary>
        Task ChangeOrderAsync(ServicesOrderEnum order, IList<ServiceEntity> servicesToOrder = null);

        Task MarkAsReadAsync(IEnumerable<string> serviceNumbers);

        Task MarkAllServicesAsReadAsync();

        /// <summary>
        /// Unlike most members, this one is synchronous and returns void, so callers cannot await
        /// its completion.
        /// </summary>
        void OnCollectionChanged(IEnumerable<ListItemChange> changes);
    }
}
