/*
 * Base for operations tied to a ServiceEntity: it keeps the service from construction and, when an
 * upload is requested, seeds the details with the service number, lets the derived
 * GetOperationDetailsAsync fill them in, then wraps the entity in an UploadOperation. Overrides
 * may set Information and entity fields, but the upload's Details and AuxId always come from the
 * service.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public abstract class ServiceMobileOperation<T> : MobileOperationBaseClass<T> where T : ServiceMobileOperationModel
	{
		#region Fields

		/// <summary>
		/// Set only in the constructor; GetUploadOperationAsync reads Number from it several times,
		/// so a null service fails there.
		/// </summary>
		protected ServiceEntity Service;

		#endregion

		#region Constructors

		public ServiceMobileOperation(ServiceEntity service, OperationTypeEnum action, T entity, Guid operationId, DateTime timeStamp) : base(action, entity, operationId, timeStamp)
		{
			Service = service;
		}

		#endregion

		#region Methods

		override public async Task<UploadOperation> GetUploadOperationAsync(string userID = "")
		{
			// always has the serviceNumber
			var moDetails = new MobileOperationDetails<T>(Service.Number, "", Entity);

			moDetails = await GetOperationDetailsAsync(moDetails);

			// assign the serviceNumber again, in case the derived value missed it
			moDetails.Entity.ServiceNumber = Service.Number;

			var uploadElement = new UploadOperation(TimeStamp, moDetails.Entity)
			{
				Details = Service.Number,
				Information = moDetails.Information,
				Volumes = GetVolumes(),
				AuxId = Service.Number,
				Id = OperationID
			};

			return uploadElement;
		}

		#endregion
	}
}
