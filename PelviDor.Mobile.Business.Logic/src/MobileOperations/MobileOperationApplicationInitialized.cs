/*
 * Records application start-up as a mobile operation, putting the entity's version in Details and
 * its memory value in Information of the upload the base class builds.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationApplicationInitialized : MobileOperationBaseClass<MobileOperationApplicationInitializedModel>
    {
        public MobileOperationApplicationInitialized(OperationTypeEnum type, MobileOperationApplicationInitializedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        protected override Task<MobileOperationDetails<MobileOperationApplicationInitializedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationApplicationInitializedModel> moDetails)
        {
            // Both values are copied from the entity as they are, so a null there reaches the
            // upload as null.
            moDetails.Details = moDetails.Entity.Version;
            moDetails.Information = moDetails.Entity.Memory;

            return Task.FromResult(moDetails);
        }
    }
}
