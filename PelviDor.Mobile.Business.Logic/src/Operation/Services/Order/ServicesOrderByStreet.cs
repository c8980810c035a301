namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using Entities.Configuration;
    using Entities.Operation;
    using Busines.Entities.Operation;

    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Class ServicesOrderByStreet, service order implementation by street.
    /// </summary>
    /// <seealso cref="ServicesOrderBase" />
    public class ServicesOrderByStreet : ServicesOrderBase
    {
        /// <summary>
        /// Groups the and orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <param name="servicesTransformFunc">The services transform function.</param>
        /// <param name="incidentGroupInfo">Incidents group details, used to set the order of the incident group in the list.</param>
        /// <returns>Task&lt;IEnumerable&lt;ServicesGroup&gt;&gt;.</returns>
        public async override Task<IEnumerable<ServicesGroup>> GroupAndOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo)
        {
            List<ServicesGroup> groupedServices = new List<ServicesGroup>();

            // Grouping by street
            var groupTasks = (await this.OrderServicesAsync(servicesToOrder)).GroupBy(s => s.CustomerAddressStreet?.Trim()).OrderBy(g => g.Key).Select(
                async s => {
                    var presentationList = new List<IServicePresentation>();
                    foreach (var service in s)
                    {
                        // Awaited sequentially to keep each group in street order.
                        presentationList.Add(await servicesTransformFunc(service));
                    }
                    return new ServicesGroup(s.Key, s.Key, presentationList){ IsTitleVisible = true };
                });
            // Group order comes from OrderBy on the key, because WhenAll keeps the order of its
            // input.
            groupedServices.AddRange(await Task.WhenAll(groupTasks));

            return groupedServices;
        }

        /// <summary>
        /// Orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <returns>Task&lt;IEnumerable&lt;ServiceEntity&gt;&gt;.</returns>
        public override Task<IEnumerable<ServiceEntity>> OrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder)
        {
            // Sorts on the untrimmed street, which can differ slightly from the trimmed group
            // order.
            return Task.FromResult(servicesToOrder.OrderBy(s => s.CustomerAddressStreet).AsEnumerable());
        }
    }
}
