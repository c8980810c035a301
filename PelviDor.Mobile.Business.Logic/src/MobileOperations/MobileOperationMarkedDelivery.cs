/*
 * Fills in the details of a marked delivery. Information takes the model's
 * AssignmentOperationDescription. The G3Code already on the model is then passed to GetG2CodeAsync
 * to obtain a G2 code.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationMarkedDelivery : ServiceMobileOperation<MobileOperationMarkedDeliveryModel>
    {
        public MobileOperationMarkedDelivery(
            ServiceEntity service,
            OperationTypeEnum action,
            MobileOperationMarkedDeliveryModel entity,
            Guid operationId,
            DateTime timeStamp)
            : base(service, action, entity, operationId, timeStamp) { }

        protected override async Task<MobileOperationDetails<MobileOperationMarkedDeliveryModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationMarkedDeliveryModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.AssignmentOperationDescription;

            // The awaited G2 code is written to the class's Entity property. The lookup key is the
            // model's G3Code exactly as it stands, so an empty or null G3Code goes into the call
            // unchanged.
            Entity.G2code = await GetG2CodeAsync(moDetails.Entity.G3Code);

            return moDetails;
        }
    }
}
