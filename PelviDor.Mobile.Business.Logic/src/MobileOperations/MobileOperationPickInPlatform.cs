/*
 * Fills in a pick-in-platform operation. The service franchise becomes the display information,
 * and the entity is stamped with service type "P" and state 72. Its G3code is awaited from
 * GetG3CodeAsync in the ServiceMobileOperation base, using this operation's own type.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationPickInPlatform : ServiceMobileOperation<MobileOperationPickInPlatformModel>
    {
        public MobileOperationPickInPlatform(ServiceEntity service,
                                             OperationTypeEnum action,
                                             MobileOperationPickInPlatformModel entity,
                                             Guid operationId,
                                             DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
        }

        protected override async Task<MobileOperationDetails<MobileOperationPickInPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPickInPlatformModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.ServiceFranchise;
            moDetails.Entity.ServiceType = "P";
            moDetails.Entity.State = 72;
            // The code is fetched on every call, so any G3code already on the entity is
            // overwritten rather than kept.
            string g3Code = await GetG3CodeAsync(this.OperationType);
            moDetails.Entity.G3code = g3Code;

            return moDetails;
        }
    }
}
