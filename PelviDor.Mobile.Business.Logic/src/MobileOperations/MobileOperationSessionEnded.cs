/*
 * Builds a session-ended operation on MobileOperationBaseClass from its type, entity, id and
 * timestamp. The details step fills the display fields from the entity.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationSessionEnded : MobileOperationBaseClass<MobileOperationSessionEndedModel>
    {
        public MobileOperationSessionEnded(OperationTypeEnum type, MobileOperationSessionEndedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        protected override Task<MobileOperationDetails<MobileOperationSessionEndedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationSessionEndedModel> moDetails)
        {
            // User is read through the MobileOperationBaseModel view of the entity; if the runtime
            // entity is not that type, the cast throws InvalidCastException.
            moDetails.Details = ((MobileOperationBaseModel)moDetails.Entity).User;
            // Information is cleared to an empty string rather than left as it arrived.
            moDetails.Information = "";

            return Task.FromResult(moDetails);
        }
    }
}
