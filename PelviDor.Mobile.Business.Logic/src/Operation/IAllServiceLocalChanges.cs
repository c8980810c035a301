/*
 * Declares the store of per-service local changes, keyed by service number: existence and volume
 * checks, lookup, and removal singly, by list or all. It also declares asynchronous updates of
 * franchise, messenger, issues, states and delivered volumes. The methods that change franchise,
 * messenger or issues receive IAllServices as an argument instead of holding it.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
	public interface IAllServiceLocalChanges : IAsyncLoadable
	{
        bool ChangeExists(string serviceNumber);

        bool VolumeExists(string serviceNumber, int volumeNumber);

        ServiceLocalChange GetChange(string serviceNumber);

		List<ServiceLocalChange> GetChanges();

		void RemoveService(string serviceNumber);

		void RemoveListOfServices(List<string> serviceNumbers);

		void RemoveAllServices();

        ServiceEntity MorphChanges(ServiceEntity service);

		Task ChangeServiceFranchiseAsync(string serviceNumber, string franchise, string messenger, IAllServices allServices);

		Task ChangeServiceMessengerAsync(string serviceNumber, string messenger, IAllServices allServices);

        /// <summary>
        /// The default of true for updateCompletionTries is bound at the call site from the
        /// declared type. Calls through this interface therefore get true, whatever default an
        /// implementation declares.
        /// </summary>
        Task AddServiceIssueAsync(string serviceNumber, States currentState, string issueNotes, List<Volume> volumes, string userId, IAllServices allServices, bool updateCompletionTries = true);

        Task AddServiceIssueAsync(string serviceNumber, States currentState, string issueNotes, string userId, IAllServices allServices, bool updateCompletionTries = true);

        Task ChangeServiceStateAsync(ServiceEntity service, ServiceStateTypeEnum newState);

        Task ChangeVolumesStateAsync(ServiceExecution serviceExecution, ServiceStateTypeEnum newState);

        Task ChangeServiceDeliveredVolumesAsync(ServiceEntity service, ServiceExecution serviceExecution);
    }
}
