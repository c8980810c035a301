/*
 * Fills in the details of a documented picking. The service's assigned messenger becomes both
 * Information and the model's Messenger, and ServiceType is set to "R" rather than the "E" used
 * for deliveries.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationDocumentedPicking : ServiceMobileOperation<MobileOperationDocumentedPickingModel>
	{
		public MobileOperationDocumentedPicking(ServiceEntity service, OperationTypeEnum action, MobileOperationDocumentedPickingModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationDocumentedPickingModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationDocumentedPickingModel> moDetails)
		{
			moDetails.Information = Service.AssignedMessengerID;

			moDetails.Entity.Messenger = Service.AssignedMessengerID;
			moDetails.Entity.ServiceType = "R";

			// The G3 code is fetched only for a DocumentPicking action, using that same constant.
			// Other actions keep the model's existing G3code.
			if (OperationType == OperationTypeEnum.DocumentPicking)
			{
				var g3Code = await GetG3CodeAsync(OperationTypeEnum.DocumentPicking);

				moDetails.Entity.G3code = g3Code;
			}

			return moDetails;
		}
	}
}
