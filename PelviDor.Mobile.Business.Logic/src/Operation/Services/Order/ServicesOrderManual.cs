/*
 * Orders services manually by their stored Order value and shows them as one untitled, expanded
 * group. It can also renumber a set of services according to the configured AssignedServicesOrder
 * setting and save the new numbers to the local store. The store and the configuration are
 * resolved from the MvvmCross container on first use and kept afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    public class ServicesOrderManual : ServicesOrderBase
    {
        Store _localStore;
        /// <summary>
        /// Resolved on first access and cached, so a resolution failure surfaces then and not at
        /// construction.
        /// </summary>
        protected Store LocalStore => _localStore ?? (_localStore = Mvx.IoCProvider.Resolve<Store>());

        IGeneralConfiguration _generalConfiguration;
        protected IGeneralConfiguration GeneralConfiguration => _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>());
        
        public override async Task<IEnumerable<ServicesGroup>> GroupAndOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo)
        {
            // Every service gets the same key, so the result is one group named after Planning, or
            // no group when the input is empty.
            var servicesGroupedBy = (await OrderServicesAsync(servicesToOrder)).GroupBy(k => ServicesOrderEnum.Planning.ToString());
            var servicesGroups = new List<ServicesGroup>();

            // Inside a group the transform calls run one after another, so presentation order
            // follows the sorted order.
            var tasks = servicesGroupedBy.Select(async g =>
            {
                var presentationList = new List<IServicePresentation>();

                foreach (var serviceEntity in g)
                {
                    var presentationService = await servicesTransformFunc(serviceEntity);
                    presentationList.Add(presentationService);
                }

                return new ServicesGroup(g.Key, g.Key, presentationList, 0, String.Empty)
                {
                    IsTitleVisible = false,
                    IsExpanded = true,
                    IsInitiallyExpanded = true
                };
            });

            servicesGroups.AddRange(await Task.WhenAll(tasks));
            return servicesGroups;
        }

        public override Task<IEnumerable<ServiceEntity>> OrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder)
        {
            // OrderBy is stable and deferred: services with equal Order keep their input order,
            // and sorting happens when the result is enumerated.
            return Task.FromResult<IEnumerable<ServiceEntity>>(servicesToOrder.OrderBy(s => s.Order));
        }

        public override async Task UpdateServicesOrderAsync(IEnumerable<ServiceEntity> servicesToOrder)
        {
            var assignedServicesOrderString = await GeneralConfiguration.GetConfigurationValueAsync(ConfigurationTypeEnum.AssignedServicesOrder);
            var initialOrderType = assignedServicesOrderString.Parse2Enum<AssignedServicesOrderEnum>(false);

            // servicesWithOrder holds the services whose Order is -1, and servicesWithoutOrder
            // holds all the others.
            var servicesWithOrder = servicesToOrder
                .Where(service => service.Order == -1)
                .ToList();

            var servicesWithOrderCount = servicesWithOrder.Count();

            // Except uses default equality and also drops repeated items from the remainder.
            var servicesWithoutOrder = servicesToOrder
                .Except(servicesWithOrder)
                .ToList();

            var servicesWithoutOrderCount = servicesWithoutOrder.Count();
            
            // Example with A, B, C at -1 and D, E at 5 and 7, in that input order. AscendingOrder
            // gives A1 B2 C3 D4 E5, and InverseOrder gives C1 B2 A3 D4 E5.
            // ServicesWithoutOrderFirst gives D1 E2 A3 B4 C5. The default, which also covers
            // unlisted values, gives D1 E2 C3 B4 A5.
            switch (initialOrderType)
            {
                case AssignedServicesOrderEnum.AscendingOrder:
                    SetAscendingOrder(servicesWithOrder);
                    SetAscendingOrder(servicesWithoutOrder, servicesWithOrderCount + 1);
                    break;

                case AssignedServicesOrderEnum.InverseOrder:
                    servicesWithOrder.Reverse();
                    SetAscendingOrder(servicesWithOrder);
                    SetAscendingOrder(servicesWithoutOrder, servicesWithOrderCount + 1);
                    break;

                case AssignedServicesOrderEnum.ServicesWithoutOrderFirst:
                    SetAscendingOrder(servicesWithoutOrder);
                    SetAscendingOrder(servicesWithOrder, servicesWithoutOrderCount + 1);
                    break;

                case AssignedServicesOrderEnum.ServicesWithOrderInverseOrderFirst:
                default:
                    SetAscendingOrder(servicesWithoutOrder);
                    servicesWithOrder.Reverse();
                    SetAscendingOrder(servicesWithOrder, servicesWithoutOrderCount + 1);
                    break;
            }
            
            // The store write is awaited, so this method returns only after the new numbers are
            // saved, and a failure there reaches the caller.
            await LocalStore.Services.UpdateAsync(servicesToOrder);
        }

        static void SetAscendingOrder(IEnumerable<ServiceEntity> servicesToOrder, int initialOrder = 1)
        {
            foreach (var service in servicesToOrder)
            {
                // Numbers rise by one from initialOrder, so a start of 4 for two services gives 4
                // and 5.
                service.Order = initialOrder++;
            }
        }
    }
}
