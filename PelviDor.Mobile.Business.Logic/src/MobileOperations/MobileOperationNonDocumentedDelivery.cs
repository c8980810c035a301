/*
 * Fills in the details of a non-documented delivery: Information takes the model's
 * ServiceFranchise and ServiceType is set to "E".
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System.Threading.Tasks;
using System;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationNonDocumentedDelivery : ServiceMobileOperation<MobileOperationNonDocumentedDeliveryModel>
	{
		public MobileOperationNonDocumentedDelivery(ServiceEntity service, OperationTypeEnum action, MobileOperationNonDocumentedDeliveryModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationNonDocumentedDeliveryModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationNonDocumentedDeliveryModel> moDetails)
		{
			moDetails.Information = moDetails.Entity.ServiceFranchise;

			moDetails.Entity.ServiceType = "E";

			// The G3 code is always requested for NonDocumentedDelivery, with no check of
			// OperationType. Any action built with this class therefore receives that code.
			var g3Code = await GetG3CodeAsync(OperationTypeEnum.NonDocumentedDelivery);

			moDetails.Entity.G3code = g3Code;

			return moDetails;
		}
	}
}
