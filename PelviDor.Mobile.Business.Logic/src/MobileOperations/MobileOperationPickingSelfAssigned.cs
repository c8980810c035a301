/*
 * Prepares a self-assigned picking operation. The service franchise becomes the display
 * information and the entity is marked with service type "R". Its G3code is then replaced by the
 * code the base class returns for this operation type.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationPickingSelfAssigned : ServiceMobileOperation<MobileOperationPickingSelfAssignedModel>
    {
        public MobileOperationPickingSelfAssigned(ServiceEntity service, 
                                                  OperationTypeEnum action, 
                                                  MobileOperationPickingSelfAssignedModel entity, 
                                                  Guid operationId, 
                                                  DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
        }

        protected override async Task<MobileOperationDetails<MobileOperationPickingSelfAssignedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPickingSelfAssignedModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.ServiceFranchise;
            // Unlike the pick-in-platform operation, which also sends "P" and a fixed state, this
            // sets only the type letter and leaves State untouched.
            moDetails.Entity.ServiceType = "R";
            string g3Code = await GetG3CodeAsync(this.OperationType);
            moDetails.Entity.G3code = g3Code;

            return moDetails;
        }
    }
}
