/*
 * Records an arrival from a platform as a mobile operation. Before the upload is built, it stamps
 * the entity with the G3 code configured for this kind of operation.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationArrivalFromPlatform : MobileOperationBaseClass<MobileOperationArrivalFromPlatformModel>
    {
        public MobileOperationArrivalFromPlatform(OperationTypeEnum type, MobileOperationArrivalFromPlatformModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }    

        protected override async Task<MobileOperationDetails<MobileOperationArrivalFromPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationArrivalFromPlatformModel> moDetails)
        {
            // Looks up the code for the fixed SortationArrivalFromPlatform type, whatever
            // operation type this instance was constructed with; Details and Information stay
            // empty.
            string g3Code = await GetG3CodeAsync(OperationTypeEnum.SortationArrivalFromPlatform);
            moDetails.Entity.G3code = g3Code;
            
            return moDetails;
        }
    }
}
