/*
 * Fills in the details of a non-documented picking, setting Information from the model's
 * ServiceFranchise and leaving ServiceType as it was.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationNonDocumentedPicking : ServiceMobileOperation<MobileOperationNonDocumentedPickingModel>
	{
		public MobileOperationNonDocumentedPicking(ServiceEntity service, OperationTypeEnum action, MobileOperationNonDocumentedPickingModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationNonDocumentedPickingModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationNonDocumentedPickingModel> moDetails)
		{
			moDetails.Information = moDetails.Entity.ServiceFranchise;

			// The lookup uses this operation's own OperationType and has no guard, so every action
			// routed here gets its G3 code.
			var g3Code = await GetG3CodeAsync(OperationType);

			moDetails.Entity.G3code = g3Code;

			return moDetails;
		}
	}
}
