/*
 * Fills in the details of a mark-in-transit operation by copying the model's
 * AssignmentOperationDescription into Information.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationMarkTransit : ServiceMobileOperation<MobileOperationMarkTransitModel>
	{
		public MobileOperationMarkTransit(ServiceEntity service, OperationTypeEnum action, MobileOperationMarkTransitModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationMarkTransitModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationMarkTransitModel> moDetails)
		{
			// Because of the null-conditional, a missing Entity leaves Information null instead of
			// throwing. The details are returned with nothing else changed.
			moDetails.Information = moDetails.Entity?.AssignmentOperationDescription;

			return moDetails;
		}
	}
}
