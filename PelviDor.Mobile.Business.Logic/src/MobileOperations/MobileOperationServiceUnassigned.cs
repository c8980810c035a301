/*
 * Builds a service operation from the same five arguments ServiceMobileOperation takes. The
 * details step adds nothing of its own.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceUnassigned : ServiceMobileOperation<MobileOperationServiceUnassignedModel>
    {
        public MobileOperationServiceUnassigned(ServiceEntity service, OperationTypeEnum action, MobileOperationServiceUnassignedModel entity, Guid operationId, DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
        }

        /// <summary>
        /// Returns the incoming details unchanged as an already completed task. No entity field,
        /// Details or Information is set here, so whatever they already held is kept.
        /// </summary>
        protected override Task<MobileOperationDetails<MobileOperationServiceUnassignedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceUnassignedModel> moDetails)
        {
            return Task.FromResult(moDetails);
        }
    }
}
