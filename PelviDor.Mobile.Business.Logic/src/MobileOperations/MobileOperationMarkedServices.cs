/*
 * Fills in the details of a marked-services operation, setting only Information from the model's
 * Notes.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationMarkedServices : ServiceMobileOperation<MobileOperationMarkedServicesModel>
    {
        public MobileOperationMarkedServices(
            ServiceEntity service,
            OperationTypeEnum action,
            MobileOperationMarkedServicesModel entity,
            Guid operationId,
            DateTime timeStamp)
            : base(service, action, entity, operationId, timeStamp) { }

        /// <summary>
        /// No lookups are needed, so the method is not async and returns a completed task. The
        /// model's other fields, including any G3 or G2 code, are left as received.
        /// </summary>
        protected override Task<MobileOperationDetails<MobileOperationMarkedServicesModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationMarkedServicesModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.Notes;
            return Task.FromResult(moDetails);
        }
    }
}
