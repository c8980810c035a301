/*
 * Fills in the details of a vehicle load or unload operation, mapping the model's ServiceNumber to
 * Details and its LicensePlate to Information.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationLoadOrUnloadVehicle : MobileOperationBaseClass<MobileOperationLoadOrUnloadVehicleModel>
	{
		public MobileOperationLoadOrUnloadVehicle(
			OperationTypeEnum type,
			MobileOperationLoadOrUnloadVehicleModel entity,
			Guid operationId,
			DateTime timeStamp)
			: base(type, entity, operationId, timeStamp) { }

		/// <summary>
		/// No lookup is needed, so the method runs synchronously and returns a completed task. A
		/// null ServiceNumber or LicensePlate passes through as a null Details or Information.
		/// </summary>
		protected override Task<MobileOperationDetails<MobileOperationLoadOrUnloadVehicleModel>> GetOperationDetailsAsync(
			MobileOperationDetails<MobileOperationLoadOrUnloadVehicleModel> moDetails)
		{
			var serviceNumber = moDetails.Entity.ServiceNumber;
			var licensePlate = moDetails.Entity.LicensePlate;
			Convert.ToBoolean(moDetails.Entity.LicensePlateManualInput);

			moDetails.Details = serviceNumber;
			moDetails.Information = licensePlate;

			return Task.FromResult(moDetails);
		}
	}
}
