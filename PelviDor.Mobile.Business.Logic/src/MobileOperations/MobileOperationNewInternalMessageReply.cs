/*
 * Wraps a reply to an internal message as a mobile operation. It derives from
 * MobileOperationBaseClass, so its constructor takes no ServiceEntity.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationNewInternalMessageReply : MobileOperationBaseClass<MobileOperationNewInternalMessageReplyModel>
	{
		public MobileOperationNewInternalMessageReply(
			OperationTypeEnum type,
			MobileOperationNewInternalMessageReplyModel entity,
			Guid operationId,
			DateTime timeStamp)
			: base(type, entity, operationId, timeStamp) { }

		/// <summary>
		/// The details are returned unchanged in a completed task, so Details and Information keep
		/// their constructed values.
		/// </summary>
		protected override Task<MobileOperationDetails<MobileOperationNewInternalMessageReplyModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationNewInternalMessageReplyModel> moDetails)
		{
			return Task.FromResult(moDetails);
		}
	}
}
