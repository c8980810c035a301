/*
 * Builds a session-initialized operation on MobileOperationBaseClass from its type, entity, id and
 * timestamp. Its details step copies the entity's user name and information text into the details
 * and returns them.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationSessionInitialized : MobileOperationBaseClass<MobileOperationSessionInitializedModel>
    {
        public MobileOperationSessionInitialized(OperationTypeEnum type, MobileOperationSessionInitializedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        /// <summary>
        /// Completes synchronously via Task.FromResult and returns the same details object it was
        /// given.
        /// </summary>
        protected override Task<MobileOperationDetails<MobileOperationSessionInitializedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationSessionInitializedModel> moDetails)
        {
            // Details takes the entity's UserName and Information its own Information, so both
            // replace any values already present.
            moDetails.Details = moDetails.Entity.UserName;
            moDetails.Information = moDetails.Entity.Information;

            return Task.FromResult(moDetails);
        }
    }
}
