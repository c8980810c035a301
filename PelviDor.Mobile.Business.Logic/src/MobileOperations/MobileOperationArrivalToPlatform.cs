/*
 * Records an arrival to a platform as a mobile operation, stamping the entity with a G3 code just
 * before the upload is built.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationArrivalToPlatform : MobileOperationBaseClass<MobileOperationArrivalToPlatformModel>
    {
        public MobileOperationArrivalToPlatform(OperationTypeEnum type, MobileOperationArrivalToPlatformModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        protected override async Task<MobileOperationDetails<MobileOperationArrivalToPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationArrivalToPlatformModel> moDetails)
        {
            // Uses the operation type passed to the constructor, so the code follows whichever
            // type the caller chose.
            string g3Code = await GetG3CodeAsync(OperationType);
            moDetails.Entity.G3code = g3Code;

            return moDetails;
        }
    }
}
