/*
 * Task-message-added operation that adds nothing to the details: its override returns the object
 * it was given, unchanged, as an already completed task, so whatever the base class and
 * constructor put into it is all that describes the operation.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationTaskMessageAdded : MobileOperationBaseClass<MobileOperationTaskMessageAddedModel>
	{
		#region Constructors

		public MobileOperationTaskMessageAdded(OperationTypeEnum type, MobileOperationTaskMessageAddedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationTaskMessageAddedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationTaskMessageAddedModel> moDetails)
		{
			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
