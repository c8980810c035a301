/*
 * Groups services by planned route stop, then puts every service that no stop claimed into a final
 * group. Stops come from the route planner in the order it returns them. Each stop's matching
 * services are resolved through the shared AllServices instance, sorted by time of day and turned
 * into presentations with the caller's function. A group is added only if it ends up with at least
 * one item. With no stops at all, every input service lands in the unplanned group.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using PelviDor.Mobile.Business.Entities.Configuration;
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.Routes;
    using PelviDor.Mobile.Business.Logic.Operation.Routing;
    using PelviDor.Mobile.Busines.Entities.Operation;
    using MvvmCross;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ServicesOrderByPlannedRoute : ServicesOrderBase
    {
        /// <summary>
        /// Static, so the first resolved planner is shared by all instances.
        /// </summary>
        private static IRoutePlannerService _routePlannerService;
        protected IRoutePlannerService RoutePlannerService => _routePlannerService ?? (_routePlannerService = Mvx.IoCProvider.Resolve<IRoutePlannerService>());

        public async override Task<IEnumerable<ServicesGroup>> GroupAndOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo)
        {
            List<ServicesGroup> groupedServices = new List<ServicesGroup>();
            IEnumerable<PlannedRouteStop> plannedRouteStopsList = await RoutePlannerService.GetStopsAsync();
            AllServices allServices = await AllServices.Instance;

            if (plannedRouteStopsList.Count() > 0)
            {
                foreach (PlannedRouteStop planneRouteStop in plannedRouteStopsList)
                {                 
                    // Keeps only the stop's service numbers that are also in servicesToOrder, in
                    // the stop's order; a number repeated in either list is repeated in the
                    // result.
                    List<string> firstResult = (from s in planneRouteStop.ServicesNumbers join so in servicesToOrder on s equals so.Number select s).ToList();

                    List<ServiceEntity> firstResultSorted = allServices.GetServices(firstResult);
                    IEnumerable<ServiceEntity> orderedGroupByStoppedServices = await OrderServicesAsync(firstResultSorted);


                    List<IServicePresentation> presentationList = new List<IServicePresentation>();

                    foreach (ServiceEntity service in orderedGroupByStoppedServices)
                    {
                        presentationList.Add(await servicesTransformFunc(service));
                    }

                    // The group id is the stop id; the title is the stop label plus the arrival
                    // time in 24-hour form, so an arrival at 14:05 gives the label followed by
                    // "14:05".
                    ServicesGroup groupService = new ServicesGroup(planneRouteStop.Id, string.Format("{0} {1:HH:mm}", TextSource.GetText("Label_Item_Stop"), planneRouteStop.ArrivalTime), presentationList)
                    {
                        IsTitleVisible = true,
                        IsPlannedRoutesContext = true,
                        IsPlannedRouteStop = true
                    };
                    if (presentationList.Count() > 0)
                        groupedServices.Add(groupService);
                }
            }

            List<string> groupedServicesNumbers = new List<string>();

            foreach (ServicesGroup sg in groupedServices)
            {
                // Gathers the numbers already shown in stop groups, read back through each
                // presentation's Parent, so the unplanned group leaves them out.
                groupedServicesNumbers.AddRange(sg.ChildrenAsObservable.Select(s => s.Parent.Number).ToList());
            }

            // A null input yields null here, and then no unplanned group is built.
            IEnumerable<ServiceEntity> unassignedServices = servicesToOrder?.Where(p => !groupedServicesNumbers.Any(p2 => p2 == p.Number));


            List<IServicePresentation> presentationListNotPlanned = new List<IServicePresentation>();
            if (unassignedServices != null)
            {
                foreach (ServiceEntity service in unassignedServices)
                {
                    presentationListNotPlanned.Add(await servicesTransformFunc(service));
                }

                // A fresh GUID is made on each call, so this group's id changes from call to call.
                ServicesGroup groupServiceNotPlanned = new ServicesGroup(Guid.NewGuid().ToString(), TextSource.GetText("Label_Item_UnplannedDeliveries"), presentationListNotPlanned)
                {
                    IsTitleVisible = true,
                    IsPlannedRoutesContext = true,
                    IsPlannedRouteStop = false
                };
                if (presentationListNotPlanned.Count() > 0)
                {
                    groupedServices.Add(groupServiceNotPlanned);
                }
            }

            return groupedServices;
        }

        public override Task<IEnumerable<ServiceEntity>> OrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder)
        {
            // Only the time of day is compared, so 09:00 tomorrow sorts before 10:00 today;
            // OrderBy is stable, so equal times keep their input order.
            IEnumerable<ServiceEntity> orderedServices = servicesToOrder.OrderBy(service => service.GetTimeLimit(false).TimeOfDay);

            return Task.FromResult(orderedServices);
        }
    }
}
