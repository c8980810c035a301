/*
 * Fills in the details of an in-platform operation, using the model's Notes as the Information
 * text.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationInPlatform : ServiceMobileOperation<MobileOperationInPlatformModel>
	{
		public MobileOperationInPlatform(ServiceEntity service, OperationTypeEnum action, MobileOperationInPlatformModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationInPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationInPlatformModel> moDetails)
		{
			// Only the two returned-in-platform actions, delivery and picking, get a G3 code,
			// requested for the action itself. Other actions keep the model's existing G3code.
			if (OperationType == OperationTypeEnum.ReturnedInPlatformDelivery
				|| OperationType == OperationTypeEnum.ReturnedInPlatformPicking)
			{
				var g3Code = await GetG3CodeAsync(OperationType);

				moDetails.Entity.G3code = g3Code;
			}

			// Information is set whether or not the G3 lookup ran.
			moDetails.Information = moDetails.Entity.Notes;

			return moDetails;
		}
	}
}
