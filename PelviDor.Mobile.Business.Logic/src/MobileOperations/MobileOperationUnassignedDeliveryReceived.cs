/*
 * Service-bound operation for an unassigned delivery received; when ServiceMobileOperation builds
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
	public class MobileOperationUnassignedDeliveryReceived : ServiceMobileOperation<MobileOperationUnassignedDeliveryReceivedModel>
	{
		#region Constructors

		public MobileOperationUnassignedDeliveryReceived(ServiceEntity service, OperationTypeEnum action, MobileOperationUnassignedDeliveryReceivedModel entity, Guid operationId, DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationUnassignedDeliveryReceivedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationUnassignedDeliveryReceivedModel> moDetails)
		{
			// Information feeds the upload's Information field, while the entity carries the same
			// ID in its own Messenger field.
			moDetails.Information = Service.AssignedMessengerID;
			moDetails.Entity.Messenger = Service.AssignedMessengerID;
			moDetails.Entity.ServiceType = "E"; // Unassigned Delivery Received

			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
