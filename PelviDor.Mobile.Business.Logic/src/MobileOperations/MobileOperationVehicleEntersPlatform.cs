/*
 * Vehicle-enters-platform operation: the override formats the operation's own timestamp once and
 * writes that same text both as the displayed information and as the entity's ScheduleDate, so the
 * schedule date recorded is when the operation was stamped, not a value taken from the model.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationVehicleEntersPlatform : MobileOperationBaseClass<MobileOperationVehicleEntersPlatformModel>
	{
		#region Constructors

		public MobileOperationVehicleEntersPlatform(OperationTypeEnum action, MobileOperationVehicleEntersPlatformModel entity, Guid operationId, DateTime timeStamp) : base(action, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationVehicleEntersPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationVehicleEntersPlatformModel> moDetails)
		{
			var timeStamp = TimeStamp.ToString("yyyy-MM-dd HH:mm");
			moDetails.Information = $"{timeStamp}";
			moDetails.Entity.ScheduleDate = timeStamp;
			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
