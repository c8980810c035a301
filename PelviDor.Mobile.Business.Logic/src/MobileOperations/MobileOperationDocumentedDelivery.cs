/*
 * Fills in the details of a documented delivery. The service's assigned messenger becomes both
 * Information and the model's Messenger, and ServiceType is set to "E".
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationDocumentedDelivery : ServiceMobileOperation<MobileOperationDocumentedDeliveryModel>
	{
		public MobileOperationDocumentedDelivery(ServiceEntity service, OperationTypeEnum action, MobileOperationDocumentedDeliveryModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationDocumentedDeliveryModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationDocumentedDeliveryModel> moDetails)
		{
			moDetails.Information = Service.AssignedMessengerID;

			moDetails.Entity.Messenger = Service.AssignedMessengerID;
			moDetails.Entity.ServiceType = "E";

			// The G3 code is fetched only when the action is DocumentedDelivery, and the same
			// constant is passed to the lookup. Any other action leaves G3code untouched.
			if (OperationType == OperationTypeEnum.DocumentedDelivery)
			{
				var g3Code = await GetG3CodeAsync(OperationTypeEnum.DocumentedDelivery);

				moDetails.Entity.G3code = g3Code;
			}

			return moDetails;
		}
	}
}
