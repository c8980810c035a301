/*
 * Represents a service confirmation operation whose details pass through untouched.
 * GetOperationDetailsAsync returns the same object in a completed task, so no display text or G3
 * code is added.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceConfirmation : MobileOperationBaseClass<MobileOperationServiceConfirmationModel>
    {
        
        /// <summary>
        /// Unlike the ServiceMobileOperation subclasses, this takes no ServiceEntity, so nothing
        /// from a service can be read while details are filled.
        /// </summary>
        public MobileOperationServiceConfirmation(OperationTypeEnum type, MobileOperationServiceConfirmationModel entity, 
                                                  Guid operationId, DateTime timeStamp) : 
            base(type, entity, operationId, timeStamp)
        {
        }

        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationServiceConfirmationModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceConfirmationModel> moDetails)
        {
            return Task.FromResult(moDetails);
        }

    }
}
