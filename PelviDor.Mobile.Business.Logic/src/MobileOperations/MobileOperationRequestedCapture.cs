/*
 * Labels a requested-capture operation for display. The capture type becomes Information and the
 * capture identifier becomes Details. No service entity is involved, since the class derives from
 * MobileOperationBaseClass.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationRequestedCapture : MobileOperationBaseClass<MobileOperationRequestedCaptureModel>
    {

        #region Constructors
        public MobileOperationRequestedCapture(Entities.Sync.OperationTypeEnum type,
                                               MobileOperationRequestedCaptureModel entity,
                                               Guid operationId,
                                               DateTime timeStamp) : base(type, entity,operationId, timeStamp)
        {
        }
        #endregion


        #region Metodo Resolutivo
        /// <summary>
        /// The method is marked async but nothing is awaited, so the returned task is already
        /// complete when the method returns.
        /// </summary>
        protected override async Task<MobileOperationDetails<MobileOperationRequestedCaptureModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationRequestedCaptureModel> moDetails)
        {

            moDetails.Information = moDetails.Entity.CaptureType;
            moDetails.Details = moDetails.Entity.CaptureID;

            return moDetails;
        }
        #endregion

    }
}
