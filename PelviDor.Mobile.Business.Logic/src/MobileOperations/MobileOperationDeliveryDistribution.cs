/*
 * Fills in the details of a distribution delivery operation. The model's ServiceFranchise is
 * copied into Information, and the model gets a fixed State of 16 and ServiceType "E". Only an
 * OrderedDistributionDelivery action also awaits a G3 code and writes it to the model.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationDeliveryDistribution : ServiceMobileOperation<MobileOperationDeliveryDistributionModel>
	{
		public MobileOperationDeliveryDistribution(ServiceEntity service, OperationTypeEnum action, MobileOperationDeliveryDistributionModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationDeliveryDistributionModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationDeliveryDistributionModel> moDetails)
		{
			moDetails.Information = moDetails.Entity.ServiceFranchise;
			moDetails.Entity.State = 16;
			moDetails.Entity.ServiceType = "E";

			// Any other action type keeps whatever G3code the model already had.
			if (OperationType == OperationTypeEnum.OrderedDistributionDelivery)
			{
				var g3Code = await GetG3CodeAsync(OperationType);

				moDetails.Entity.G3code = g3Code;
			}

			return moDetails;
		}
	}
}
