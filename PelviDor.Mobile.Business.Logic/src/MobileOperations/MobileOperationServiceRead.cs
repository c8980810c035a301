/*
 * Attaches a G3 code to a service-read operation. The code is requested for WSServicioLeido when
 * that is the operation type, and for WSDatosRecogidoLeidos in every other case, so any other type
 * this class is built with shares that lookup.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceRead : MobileOperationBaseClass<MobileOperationServiceReadModel>
    {
        public MobileOperationServiceRead(OperationTypeEnum type, MobileOperationServiceReadModel entity, Guid operationId, DateTime timeStamp) : 
            base(type, entity, operationId, timeStamp)
        {
        }


        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override async Task<MobileOperationDetails<MobileOperationServiceReadModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceReadModel> moDetails)
        {
            // For example, an operation of type WSDatosRecogidoLeidos, or any third type, is
            // looked up as WSDatosRecogidoLeidos; the result always replaces G3code.
            string g3Code = await GetG3CodeAsync(this.OperationType == OperationTypeEnum.WSServicioLeido ? 
                                                    OperationTypeEnum.WSServicioLeido : OperationTypeEnum.WSDatosRecogidoLeidos);
            moDetails.Entity.G3code = g3Code;

            return moDetails;
        }
    }
}
