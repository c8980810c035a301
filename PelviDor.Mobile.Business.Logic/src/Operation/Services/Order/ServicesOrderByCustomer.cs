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
    /// Class ServicesOrderByCustomer, service order implementation by customer name.
    /// </summary>
    /// <seealso cref="ServicesOrderBase" />
    public class ServicesOrderByCustomer : ServicesOrderBase
    {
        /// <summary>
        /// Groups the and orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <param name="servicesTransformFunc">The services transform function.</param>
        /// <param name="incidentGroupInfo">Incidents group details.</param>
        /// <returns>Task&lt;IEnumerable&lt;ServicesGroup&gt;&gt;.</returns>
        public async override Task<IEnumerable<ServicesGroup>> GroupAndOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo)
        {
            List<ServicesGroup> groupedServices = new List<ServicesGroup>();

            // Grouping by customer
            var groupTasks = (await this.OrderServicesAsync(servicesToOrder)).GroupBy(s => s.CustomerName?.Trim()).OrderBy(g => g.Key).Select(
                async s => {
                    var presentationList = new List<IServicePresentation>();
                    foreach (var service in s)
                    {
                        presentationList.Add(await servicesTransformFunc(service));
                    }
                    return new ServicesGroup(s.Key, s.Key, presentationList){ IsTitleVisible = true };
                });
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
            return Task.FromResult(servicesToOrder.OrderBy(s => s.CustomerName).AsEnumerable());
        }
    }
}
