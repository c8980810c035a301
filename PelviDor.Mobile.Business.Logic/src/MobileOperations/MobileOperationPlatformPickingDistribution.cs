/*
 * Completes a platform picking distribution operation for a service. The entity's Franchise
 * becomes the display information, the service type letter is derived from the service's own type,
 * and State is set to 16. Only the renumber variant of this operation also gets a G3 code from the
 * base class; for other types G3code keeps whatever value the entity already had.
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
    public class MobileOperationPlatformPickingDistribution : ServiceMobileOperation<MobileOperationPlatformPickingDistributionModel>
    {
        public MobileOperationPlatformPickingDistribution(ServiceEntity service, 
                                                          OperationTypeEnum action, 
                                                          MobileOperationPlatformPickingDistributionModel entity, 
                                                          Guid operationId, 
                                                          DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
            
        }



        #region Métodos

        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override async Task<MobileOperationDetails<MobileOperationPlatformPickingDistributionModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPlatformPickingDistributionModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.Franchise;
            // GetServiceType returns "E" for Delivery and PlatformDelivery services and "R" for
            // any other type, so a pickup service yields "R".
            moDetails.Entity.ServiceType = MobileOperationsAuxiliaryMethods.GetServiceType(Service.ServiceType);
            moDetails.Entity.State = 16;
            //Necesitamos el código de servicio asignado y el estado
            if (this.OperationType == OperationTypeEnum.PlatformPickingDistributionWSPURenumber)
            {
                // Reached only for PlatformPickingDistributionWSPURenumber, where the awaited code
                // replaces any existing G3code.
                string g3Code = await GetG3CodeAsync(this.OperationType);
                moDetails.Entity.G3code = g3Code;
            }

            return moDetails;
        }



        #endregion
    }
}
