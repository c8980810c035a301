/*
 * Unassigned picking operation tied to a service; its override leaves the details exactly as
 * received, so the upload built by ServiceMobileOperation carries the service number, the entity
 * with ServiceNumber set, and the base's timestamp, volumes and ID, with no information of its
 * own.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationUnassignedPicking : ServiceMobileOperation<MobileOperationUnassignedPickingModel>
	{
		#region Constructors

		public MobileOperationUnassignedPicking(ServiceEntity service, OperationTypeEnum action, MobileOperationUnassignedPickingModel entity, Guid operationId, DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationUnassignedPickingModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationUnassignedPickingModel> moDetails)
		{
			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
