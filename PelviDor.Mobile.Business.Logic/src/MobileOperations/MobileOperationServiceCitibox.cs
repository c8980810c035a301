/*
 * Defines the locker-service operation, whose details hook hands back the same details object
 * untouched, so the upload record carries only what the model already holds when the hook runs.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    /// <summary>
    /// Nothing is set, so the record for the locker operation is the model as given.
    /// </summary>
    public class MobileOperationServiceCitibox : ServiceMobileOperation<MobileOperationServiceCitiboxModel>
    {
      
        #region Constructors
        /// <summary>
        /// All five arguments go straight to the base constructor, and nothing is resolved from the
        /// IoC container here, unlike the completed-service operation.
        /// </summary>
        public MobileOperationServiceCitibox(ServiceEntity service, 
                                             OperationTypeEnum action, 
                                             MobileOperationServiceCitiboxModel entity, 
                                             Guid operationId, 
                                             DateTime timeStamp) : 
            base(service, action, entity, operationId, timeStamp)
        {

        }
        #endregion



        #region Metodo Resolutivo

        /// <summary>
        /// This is async with no await, so it runs synchronously and returns a completed task
        /// wrapping the same moDetails reference.
        /// </summary>
        protected override async Task<MobileOperationDetails<MobileOperationServiceCitiboxModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceCitiboxModel> moDetails)
        {

            return moDetails;
        }



        #endregion
    }
}
