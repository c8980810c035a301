/*
 * Fills in the details of a point-corner operation. Information takes the service's
 * UpToDateFranchiseID, and a G3 code for the current OperationType is awaited and written to the
 * model.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationInPointCorner : ServiceMobileOperation<MobileOperationInPointCornerModel>
	{
		public MobileOperationInPointCorner(ServiceEntity service, OperationTypeEnum action, MobileOperationInPointCornerModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationInPointCornerModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationInPointCornerModel> moDetails)
		{
			moDetails.Information = Service.UpToDateFranchiseID;
			// There is no action-type check here, so every action routed to this class triggers
			// the G3 lookup.
			var g3Code = await GetG3CodeAsync(OperationType);
			moDetails.Entity.G3code = g3Code;
			return moDetails;
		}
	}
}
