/*
 * Wraps an invalid-login-username model as a mobile operation that needs no service and adds no
 * details of its own.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationLoginUserNameInvalid : MobileOperationBaseClass<MobileOperationLoginUserNameInvalidModel>
	{
		public MobileOperationLoginUserNameInvalid(
			OperationTypeEnum action,
			MobileOperationLoginUserNameInvalidModel entity,
			Guid operationId,
			DateTime timeStamp)
			: base(action, entity, operationId, timeStamp) { }

		/// <summary>
		/// Returns the details exactly as received, so Details and Information keep the values
		/// given at construction.
		/// </summary>
		protected override async Task<MobileOperationDetails<MobileOperationLoginUserNameInvalidModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationLoginUserNameInvalidModel> moDetails)
		{
		  return  moDetails;
		}
	}
}
