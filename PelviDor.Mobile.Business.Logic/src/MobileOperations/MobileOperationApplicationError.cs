/*
 * Records an application error as a mobile operation that adds no summary text of its own.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationApplicationError : MobileOperationBaseClass<MobileOperationApplicationErrorModel>
    {
        public MobileOperationApplicationError(OperationTypeEnum type, MobileOperationApplicationErrorModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        protected override Task<MobileOperationDetails<MobileOperationApplicationErrorModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationApplicationErrorModel> moDetails)
        {
            // Returns the details untouched, so Details and Information stay the empty strings the
            // base class starts with, while the entity and any Volumes bytes still go into the
            // upload.
            return Task.FromResult(moDetails);
        }
    }
}
