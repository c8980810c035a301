/*
 * Fills in the details of a manifest delivery: ManifestDate goes to Information and ServiceNumber
 * goes to Details. It derives from MobileOperationBaseClass, so no service is involved.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationManifestDelivery : MobileOperationBaseClass<MobileOperationManifestDeliveryModel>
	{
		private static CultureInfo _cultureInfo = new CultureInfo("en-US");
		public MobileOperationManifestDelivery(
			OperationTypeEnum action,
			MobileOperationManifestDeliveryModel entity,
			Guid operationId,
			DateTime timeStamp)
			: base(action, entity, operationId, timeStamp) { }

		/// <summary>
		/// Nothing is awaited, so the filled details are wrapped in a completed task.
		/// </summary>
		protected override Task<MobileOperationDetails<MobileOperationManifestDeliveryModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationManifestDeliveryModel> moDetails)
		{
			moDetails.Information = moDetails.Entity.ManifestDate;

			moDetails.Details = moDetails.Entity.ServiceNumber;

			return Task.FromResult(moDetails);
		}
	}
}
