/*
 * Records the addition of a franchise vehicle as a mobile operation. While the base class builds
 * the upload, this override puts the entity's route id in Details and the operation's time in
 * Information.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationAddFranchiseVehicle : MobileOperationBaseClass<MobileOperationAddFranchiseVehicleModel>
    {
        public MobileOperationAddFranchiseVehicle(OperationTypeEnum action, MobileOperationAddFranchiseVehicleModel entity, Guid operationId, DateTime timeStamp) : base(action, entity, operationId, timeStamp)
        {
        }

        protected override Task<MobileOperationDetails<MobileOperationAddFranchiseVehicleModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationAddFranchiseVehicleModel> moDetails)
        {
            // Formats to minute precision on a 24-hour clock, with no seconds and no time zone.
            string timeStamp = TimeStamp.ToString("yyyy-MM-dd HH:mm");

            moDetails.Details = moDetails.Entity.RouteId;
            moDetails.Information = timeStamp;

            return Task.FromResult(moDetails);
        }
    }
}
