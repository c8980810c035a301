/*
 * Turns a pre-classification result into the operation's display text and G3 code. The entity's
 * integer Result is cast to PreClassifyResultEnum, whose string value becomes Information, while
 * the service number becomes Details. A switch then maps the four listed results to fixed codes.
 * All of this is synchronous, and the details are returned in a completed task.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities;


namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationPreClassifyServiceInPlatform : MobileOperationBaseClass<MobileOperationPreClassifyServiceInPlatformModel>
    {
        #region Properties
        /// <summary>
        /// NO_CARGADO and REETIQUETAR map to the same code, as do CORRECTO and PASO_POR_PLATAFORMA,
        /// so this switch only ever assigns two distinct codes.
        /// </summary>
        const string RESULT_NO_CARGADO = "AT0199";
        const string RESULT_CORRECTO = "OT0700";
        const string RESULT_REETIQUETAR = "AT0199";
        const string RESULT_PASO_POR_PLATAFORMA = "OT0700";

        #endregion

        #region Constructors
        public MobileOperationPreClassifyServiceInPlatform(OperationTypeEnum action, MobileOperationPreClassifyServiceInPlatformModel entity, Guid operationId, DateTime timeStamp) :
            base(action, entity, operationId, timeStamp)
        {
        }
        #endregion

        #region Metodo Resolutivo
        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationPreClassifyServiceInPlatformModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPreClassifyServiceInPlatformModel> moDetails)
        {
            string serviceNumber = moDetails.Entity.ServiceNumber;
            moDetails.Details = serviceNumber;

            int preclassifyResult = moDetails.Entity.Result;
            moDetails.Information = ((PreClassifyResultEnum)preclassifyResult).GetStringVal();

            //La v7.0 se debe enviar el código de servicio asignado
            switch(preclassifyResult) {
                // A Result outside the four listed values matches no case and leaves G3code as the
                // entity already had it. The int-to-enum cast above still succeeds for such a
                // value.
                case (int)PreClassifyResultEnum.NO_CARGADO: { moDetails.Entity.G3code = RESULT_NO_CARGADO; break; }
                case (int)PreClassifyResultEnum.CORRECTO: { moDetails.Entity.G3code = RESULT_CORRECTO; break; }
                case (int)PreClassifyResultEnum.REETIQUETAR: { moDetails.Entity.G3code = RESULT_REETIQUETAR; break; }
                case (int)PreClassifyResultEnum.PASO_POR_PLATAFORMA: { moDetails.Entity.G3code = RESULT_PASO_POR_PLATAFORMA; break; }
            }

            return Task.FromResult(moDetails);
        }
        #endregion
    }
}
