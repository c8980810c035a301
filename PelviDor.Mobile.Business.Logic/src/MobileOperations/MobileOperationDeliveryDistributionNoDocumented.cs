/*
 * Fills in the details of an unordered distribution delivery. Like the ordered variant, it sets
 * Information, State 16 and ServiceType "E". It also overwrites the model's ServiceFranchise with
 * the franchise assigned to the service.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationDeliveryDistributionNoDocumented : ServiceMobileOperation<MobileOperationDeliveryDistributionNoDocumentedModel>
	{
		public MobileOperationDeliveryDistributionNoDocumented(ServiceEntity service, OperationTypeEnum action, MobileOperationDeliveryDistributionNoDocumentedModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationDeliveryDistributionNoDocumentedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationDeliveryDistributionNoDocumentedModel> moDetails)
		{
			// Information takes the franchise the model arrived with, because the assignment below
			// then replaces the model's value. Swapping the two steps would make Information show
			// the assigned franchise instead.
			moDetails.Information = moDetails.Entity.ServiceFranchise;
			moDetails.Entity.State = 16;
			moDetails.Entity.ServiceType = "E";
			moDetails.Entity.ServiceFranchise = Service.AssignedFranchiseID;

			// Only UnorderedDistributionDelivery gets a G3 code; any other action leaves G3code as
			// it was.
			if (OperationType == OperationTypeEnum.UnorderedDistributionDelivery)
			{
				var g3Code = await GetG3CodeAsync(OperationType);

				moDetails.Entity.G3code = g3Code;
			}

			return moDetails;
		}
	}
}
