/*
 * Wraps an invalid-ESN model as a mobile operation. Its constructor takes no ServiceEntity because
 * it derives from MobileOperationBaseClass.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationInvalidESN : MobileOperationBaseClass<MobileOperationInvalidESNModel>
	{
		public MobileOperationInvalidESN(
			OperationTypeEnum action,
			MobileOperationInvalidESNModel entity,
			Guid operationId,
			DateTime timeStamp)
			: base(action, entity, operationId, timeStamp) { }

		/// <summary>
		/// The details are returned as received in a completed task, so neither Details nor
		/// Information is changed here.
		/// </summary>
		protected override Task<MobileOperationDetails<MobileOperationInvalidESNModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationInvalidESNModel> moDetails)
		{
			return Task.FromResult(moDetails);
		}
	}
}
