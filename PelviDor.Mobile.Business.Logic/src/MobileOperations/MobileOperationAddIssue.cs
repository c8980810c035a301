/*
 * Records an issue raised against a service as a mobile operation. While the upload is built, the
 * issue's G3 code is looked up in the states list, which fills the shown information and the
 * entity's G2 code.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using MvvmCross;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationAddIssue : ServiceMobileOperation<MobileOperationAddIssueModel>
    {
        public MobileOperationAddIssue(ServiceEntity service, OperationTypeEnum action, MobileOperationAddIssueModel entity, Guid operationId, DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
        }

        protected override async Task<MobileOperationDetails<MobileOperationAddIssueModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationAddIssueModel> moDetails)
        {
            var states = await Mvx.IoCProvider.Resolve<IStatesList>().GetStateByG3CodeAsync(moDetails.Entity.G3code);

            // The null-conditional reads leave both Information and G2code null when the lookup
            // returns no state.
            moDetails.Information = states?.Name;
            // G2code is written onto Entity itself rather than onto the details, so the entity
            // carries the resolved code after this call.
            this.Entity.G2code = states?.G2Code;

            return moDetails;
        }
    }
}
