/*
 * Represents the deletion of a non-documented item as a service operation. It takes a
 * ServiceEntity like the other service operations but adds nothing to the details.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationNonDocumentedDeleted : ServiceMobileOperation<MobileOperationNonDocumentedDeletedModel>
	{
		public MobileOperationNonDocumentedDeleted(ServiceEntity service, OperationTypeEnum action, MobileOperationNonDocumentedDeletedModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		/// <summary>
		/// The details are returned unchanged in a completed task: no Information is set and no G3
		/// code is requested.
		/// </summary>
		protected override Task<MobileOperationDetails<MobileOperationNonDocumentedDeletedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationNonDocumentedDeletedModel> moDetails)
		{
			return Task.FromResult(moDetails);
		}
	}
}
