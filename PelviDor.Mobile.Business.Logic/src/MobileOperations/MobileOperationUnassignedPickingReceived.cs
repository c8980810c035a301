/*
 * Service-bound operation for an unassigned picking received; when ServiceMobileOperation builds
 * its upload, this override copies the service's assigned messenger ID into both the displayed
 * information and the entity, and stamps a fixed service-type code on the entity.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationUnassignedPickingReceived : ServiceMobileOperation<MobileOperationUnassignedPickingReceivedModel>
	{
		#region Constructors

		public MobileOperationUnassignedPickingReceived(ServiceEntity service, OperationTypeEnum action, MobileOperationUnassignedPickingReceivedModel entity, Guid operationId, DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationUnassignedPickingReceivedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationUnassignedPickingReceivedModel> moDetails)
		{
			moDetails.Information = Service.AssignedMessengerID;
			moDetails.Entity.Messenger = Service.AssignedMessengerID;
			// Differs from the unassigned delivery received operation only in this code; the
			// entity is handed to UploadOperation, so the code travels with it.
			moDetails.Entity.ServiceType = "R"; // Unassigned Picking Received

			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
