/*
 * Prepares a platform picking distribution operation for an undocumented service. Information
 * shows the entity's Franchise, and the entity is fixed to State 16 and service type "E"
 * regardless of the service's own type. ServiceFranchise is overwritten with the franchise the
 * service is assigned to. As in the documented variant, a G3 code is fetched from the base class
 * only for PlatformPickingDistributionNoDocumentedWSPU.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Operation;


namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationPlatformPickingDistributionNoDocumented : ServiceMobileOperation<MobileOperationPlatformPickingDistributionNoDocumentedModel>
    {
        #region Properties
        public MobileOperationPlatformPickingDistributionNoDocumented(ServiceEntity service, 
                                                                      OperationTypeEnum action, 
                                                                      MobileOperationPlatformPickingDistributionNoDocumentedModel entity, 
                                                                      Guid operationId, 
                                                                      DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {

        }
        #endregion



        #region Métodos

        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override async Task<MobileOperationDetails<MobileOperationPlatformPickingDistributionNoDocumentedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPlatformPickingDistributionNoDocumentedModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.Franchise;
            moDetails.Entity.State = 16;
            // This value is hard-coded rather than derived through GetServiceType, so a pickup
            // service is still sent as "E".
            moDetails.Entity.ServiceType = "E";
            // Taken from the ServiceEntity passed to the constructor, so any franchise the caller
            // put on the entity is replaced.
            moDetails.Entity.ServiceFranchise = Service.AssignedFranchiseID;
            if(this.OperationType == OperationTypeEnum.PlatformPickingDistributionNoDocumentedWSPU)
            {
                string g3Code = await GetG3CodeAsync(this.OperationType);
                moDetails.Entity.G3code = g3Code;
            }

            return moDetails;
        }



        #endregion
    }
}
