/*
 * Extra-vehicle operation whose override copies two model values straight into the details: the
 * extra route ID as details and the predicted enter date as information.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationVehicleExtra : MobileOperationBaseClass<MobileOperationVehicleExtraModel>
	{
		#region Fields

		private const string DateFormat = "yyyy-MM-dd HH:mm";

		#endregion

		#region Constructors

		public MobileOperationVehicleExtra(OperationTypeEnum type, MobileOperationVehicleExtraModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationVehicleExtraModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationVehicleExtraModel> moDetails)
		{
			moDetails.Details = moDetails.Entity.ExtraRouteId;
			// PredictedEnterDate is assigned directly, so it is shown in whatever text form the
			// model already holds, and a null value leaves Information null.
			moDetails.Information = moDetails.Entity.PredictedEnterDate;

			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
