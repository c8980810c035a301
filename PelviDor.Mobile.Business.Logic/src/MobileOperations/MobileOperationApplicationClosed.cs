/*
 * Records that the application was closed as a mobile operation, reporting only the application
 * version in the upload's Details.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationApplicationClosed : MobileOperationBaseClass<MobileOperationApplicationClosedModel>
    {
        public MobileOperationApplicationClosed(OperationTypeEnum type, MobileOperationApplicationClosedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        protected override Task<MobileOperationDetails<MobileOperationApplicationClosedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationApplicationClosedModel> moDetails)
        {
            moDetails.Details = moDetails.Entity.Version;
            // The base class creates the details with empty strings, so Information is unchanged
            // by this line and only Details differs from the defaults.
            moDetails.Information = "";

            return Task.FromResult(moDetails);
        }
    }
}
