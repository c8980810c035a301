/*
 * Vehicle-exits-platform counterpart of the enters operation, with the same timestamp handling
 * plus the route code as details.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationVehicleExitsPlatform : MobileOperationBaseClass<MobileOperationVehicleExitsPlatformModel>
	{
		#region Constructors

		public MobileOperationVehicleExitsPlatform(OperationTypeEnum action, MobileOperationVehicleExitsPlatformModel entity, Guid operationId, DateTime timeStamp) : base (action, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationVehicleExitsPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationVehicleExitsPlatformModel> moDetails)
		{
			var timeStamp = TimeStamp.ToString("yyyy-MM-dd HH:mm");
			// Details take the vehicle route code from the model; information and ScheduleDate
			// both get the operation's timestamp formatted to the minute, so a stamp at 9:07 PM
			// becomes text ending in 21:07.
			moDetails.Details = moDetails.Entity.VehicleRouteCode;
			moDetails.Information = $"{timeStamp}";
			moDetails.Entity.ScheduleDate = timeStamp;
			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
