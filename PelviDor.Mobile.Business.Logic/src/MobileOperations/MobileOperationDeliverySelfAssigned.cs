/*
 * Fills in the details of a self-assigned delivery: Information takes the model's
 * ServiceFranchise, ServiceType is set to "E" and State to 16.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationDeliverySelfAssigned : ServiceMobileOperation<MobileOperationDeliverySelfAssignedModel>
	{
		public MobileOperationDeliverySelfAssigned(ServiceEntity service, OperationTypeEnum action, MobileOperationDeliverySelfAssignedModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationDeliverySelfAssignedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationDeliverySelfAssignedModel> moDetails)
		{
			moDetails.Information = moDetails.Entity.ServiceFranchise;
			moDetails.Entity.ServiceType = "E";
			moDetails.Entity.State = 16;

			// The G3 code is requested for AssignService rather than for this operation's own
			// OperationType. Every self-assigned delivery therefore carries the code for
			// AssignService, whatever action created it.
			var g3Code = await GetG3CodeAsync(OperationTypeEnum.AssignService);
			moDetails.Entity.G3code = g3Code;

			return moDetails;
		}
	}
}
