/*
 * Wraps a task-message operation whose details need no enrichment. GetOperationDetailsAsync hands
 * back the details object unchanged, so Information, Details and the entity keep whatever the
 * caller already set.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationProcessTaskMessage : MobileOperationBaseClass<MobileOperationProcessTaskMessageModel>
    {
        #region Properties
        public MobileOperationProcessTaskMessage(OperationTypeEnum type, MobileOperationProcessTaskMessageModel entity, Guid operationId, DateTime timeStamp) :
            base(type, entity, operationId, timeStamp)
        {

        }
        #endregion


        #region Métodos
        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationProcessTaskMessageModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationProcessTaskMessageModel> moDetails)
        {
            // Task.FromResult returns an already completed task, so callers awaiting this override
            // do not yield.
            return Task.FromResult(moDetails);
        }
        #endregion
    }
}
