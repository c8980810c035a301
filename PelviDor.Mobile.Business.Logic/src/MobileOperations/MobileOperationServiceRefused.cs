/*
 * Builds a service operation from a service, action, entity, operation id and timestamp, all
 * passed unchanged to ServiceMobileOperation. Its details step only stamps the entity's State and
 * returns the same details object.
 */
using System;
using System.Threading.Tasks;

using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceRefused : ServiceMobileOperation<MobileOperationServiceRefusedModel>
    {
        public MobileOperationServiceRefused(ServiceEntity service, OperationTypeEnum action, MobileOperationServiceRefusedModel entity, Guid operationId, DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
        }
        protected override Task<MobileOperationDetails<MobileOperationServiceRefusedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceRefusedModel> moDetails)
        {
            // State is overwritten with the fixed value 71, whatever it held before; Details and
            // Information are left as they came in.
            moDetails.Entity.State = 71;

            return Task.FromResult(moDetails);
        }
    }
}
