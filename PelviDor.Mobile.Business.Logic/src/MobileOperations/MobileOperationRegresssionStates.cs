/*
 * Describes a requested state regression for display. Information is a fixed Spanish text saying a
 * regression was requested, and Details is the entity's service number. Nothing else on the entity
 * changes.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationRegresssionStates : MobileOperationBaseClass<MobileOperationRegresssionStatesModel>
    {
        public MobileOperationRegresssionStates(OperationTypeEnum action, MobileOperationRegresssionStatesModel entity, Guid operationId, DateTime timeStamp) : 
            base(action, entity, operationId, timeStamp)
        {
        }


        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationRegresssionStatesModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationRegresssionStatesModel> moDetails)
        {
            // The text is not passed through the language binder, so it stays in Spanish whatever
            // language is set.
            moDetails.Information = "Regresión solicitada";

            moDetails.Details = moDetails.Entity.ServiceNumber;

            return Task.FromResult(moDetails);
        }
    }
}
