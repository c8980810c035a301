/*
 * Records a configuration change as a mobile operation. The upload passes the entity's own Details
 * text through and shows the new value's string form as Information.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationConfigurationChanged : MobileOperationBaseClass<MobileOperationConfigurationChangedModel>
    {
        public MobileOperationConfigurationChanged(OperationTypeEnum type, MobileOperationConfigurationChangedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
        {
        }

        protected override Task<MobileOperationDetails<MobileOperationConfigurationChangedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationConfigurationChangedModel> moDetails)
        {
            moDetails.Details = moDetails.Entity.Details;
            // ToString runs on NewValue directly, so the value is shown through its own type's
            // string conversion.
            moDetails.Information = moDetails.Entity.NewValue.ToString();

            return Task.FromResult(moDetails);
        }
    }
}
