/*
 * Fills in the details of a pass-through-platform operation. The model's ServiceNumber is
 * overwritten with the service's Number, and Information takes the model's Notes.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationPassThroughPlatform : ServiceMobileOperation<MobileOperationPassThroughPlatformModel>
	{
		public MobileOperationPassThroughPlatform(ServiceEntity service, OperationTypeEnum action, MobileOperationPassThroughPlatformModel entity, Guid operationId, DateTime timeStamp)
			: base(service, action, entity, operationId, timeStamp) { }

		protected override async Task<MobileOperationDetails<MobileOperationPassThroughPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPassThroughPlatformModel> moDetails)
		{
			moDetails.Entity.ServiceNumber = Service.Number;

			// Only the picking pass-through fetches a G3 code. A delivery or any other action
			// keeps whatever G3code the model carried.
			if (OperationType == OperationTypeEnum.PassThroughPlatformPicking)
			{
				var g3Code = await GetG3CodeAsync(OperationTypeEnum.PassThroughPlatformPicking);

				moDetails.Entity.G3code = g3Code;
			}

			moDetails.Information = moDetails.Entity.Notes;

			return moDetails;
		}
	}
}
