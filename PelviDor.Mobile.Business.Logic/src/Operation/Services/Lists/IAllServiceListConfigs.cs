/*
 * Declares per-list settings lookup: all configs, plus manual sort, push-notification navigation
 * targets and field configuration, each for a given ServiceListDefinition.
 */
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public interface IAllServiceListConfigs : IAsyncLoadable
    {
        IEnumerable<ServiceListConfig> GetConfigsList();

        bool HasManualSort(ServiceListDefinition serviceListDefinition);

        /// <summary>
        /// Nothing here makes the two navigation answers exclusive; each is asked for separately.
        /// </summary>
        bool NavigateToPendingServicesOnPushNotification(ServiceListDefinition serviceListDefinition);

        bool NavigateToServicesLateOnPushNotification(ServiceListDefinition serviceListDefinition);

        ServiceListFieldsConfig GetServiceListFieldsConfig(ServiceListDefinition serviceListDefinition);
    }
}
