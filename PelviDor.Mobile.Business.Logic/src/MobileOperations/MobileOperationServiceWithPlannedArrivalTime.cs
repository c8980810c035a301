/*
 * Builds an operation from an action, entity, operation id and timestamp, with no ServiceEntity,
 * since it derives from MobileOperationBaseClass rather than ServiceMobileOperation. Its details
 * step copies two entity values into the display fields.
 */
using System;
using System.Threading.Tasks;

using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceWithPlannedArrivalTime : MobileOperationBaseClass<MobileOperationServiceWithPlannedArrivalTimeModel>
    {
        public MobileOperationServiceWithPlannedArrivalTime(OperationTypeEnum action, MobileOperationServiceWithPlannedArrivalTimeModel entity, Guid operationId, DateTime timeStamp) : base(action, entity, operationId, timeStamp)
        {
        }

        /// <summary>
        /// Runs synchronously and wraps the same details object in a completed task.
        /// </summary>
        protected override Task<MobileOperationDetails<MobileOperationServiceWithPlannedArrivalTimeModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceWithPlannedArrivalTimeModel> moDetails)
        {
            // Information gets the entity's Eta and Details gets its ServiceNumber, so each
            // replaces any earlier value.
            moDetails.Information = moDetails.Entity.Eta;
            moDetails.Details = moDetails.Entity.ServiceNumber;

            return Task.FromResult(moDetails);
        }
    }
}
