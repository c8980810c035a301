/*
 * Declares asynchronous fetching of the profile's service list definitions, and whether a list
 * includes services not assigned to the user.
 */
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public interface IAllServiceListsDefinitions
    {
        Task<IEnumerable<ServiceListDefinition>> GetProfileDefinitionsAsync();

        bool ListContainsServicesNotAssignedToUser(ServiceListDefinition listDefinition);
    }
}
