/*
 * Prepares a reopen-delivery operation by showing the entity's ServiceFranchise as its display
 * information. Although it holds the service through ServiceMobileOperation, it reads nothing from
 * it, fetches no G3 code and leaves Details untouched.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationReopenDelivery : ServiceMobileOperation<MobileOperationReopenDeliveryModel>
    {
        public MobileOperationReopenDelivery(ServiceEntity service, OperationTypeEnum action, MobileOperationReopenDeliveryModel entity, Guid operationId, DateTime timeStamp) : 
            base(service, action, entity, operationId, timeStamp)
        {
        }



        #region Metodo Resolutivo
        protected override Task<MobileOperationDetails<MobileOperationReopenDeliveryModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationReopenDeliveryModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.ServiceFranchise;

            // No asynchronous call is made, so the details come back in an already completed task.
            return Task.FromResult(moDetails);
        }
        #endregion
    }
}
