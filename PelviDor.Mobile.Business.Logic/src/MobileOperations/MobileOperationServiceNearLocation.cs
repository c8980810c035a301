/*
 * Labels a near-location request for a service. Details is the service number and Information is
 * the messenger assigned to it, both read from the ServiceEntity passed in rather than from the
 * entity model. A G3 code is added only for the two near-point request types.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;


namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceNearLocation : ServiceMobileOperation<MobileOperationServiceNearLocationModel>
    {

        #region Constructors
        public MobileOperationServiceNearLocation(ServiceEntity service, 
                                                  OperationTypeEnum action, 
                                                  MobileOperationServiceNearLocationModel entity, 
                                                  Guid operationId, 
                                                  DateTime timeStamp) : base(service, action, entity, operationId, timeStamp)
        {
        }
        #endregion



        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override async Task<MobileOperationDetails<MobileOperationServiceNearLocationModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceNearLocationModel> moDetails)
        {
            // These are taken from the held service, so they reflect it even if the entity model
            // carries other values.
            moDetails.Details = Service.Number;
            moDetails.Information = Service.AssignedMessengerID;

            //Necesitamos el código de servicio asignado
            if (this.OperationType == OperationTypeEnum.CityboxNearPointRequest || this.OperationType == OperationTypeEnum.NearPointRequest)
            {
                // Applies to CityboxNearPointRequest and NearPointRequest; for other operation
                // types G3code keeps its incoming value.
                string g3Code = await GetG3CodeAsync(this.OperationType);
                moDetails.Entity.G3code = g3Code;
            }

            return moDetails;
        }
    }
}
