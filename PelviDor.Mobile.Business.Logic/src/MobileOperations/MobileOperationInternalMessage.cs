/*
 * Wraps an internal message model as a mobile operation. It derives from MobileOperationBaseClass,
 * so its constructor takes no ServiceEntity.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationInternalMessage : MobileOperationBaseClass<MobileOperationInternalMessageModel>
	{
		public MobileOperationInternalMessage(
			OperationTypeEnum type,
			MobileOperationInternalMessageModel entity,
			Guid operationId,
			DateTime timeStamp)
			: base(type, entity, operationId, timeStamp) { }

		/// <summary>
		/// Nothing is added: the details come back unchanged in an already-completed task, so
		/// Details and Information keep the values they were built with.
		/// </summary>
		protected override Task<MobileOperationDetails<MobileOperationInternalMessageModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationInternalMessageModel> moDetails)
		{
			return Task.FromResult(moDetails);
		}
	}
}
