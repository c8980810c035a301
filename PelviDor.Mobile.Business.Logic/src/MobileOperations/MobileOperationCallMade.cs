/*
 * Records a phone call as a mobile operation. The service number goes in Details, and the call
 * length, stored in ticks, is formatted as a short duration in Information.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationCallMade : MobileOperationBaseClass<MobileOperationCallMadeModel>
    {
        public MobileOperationCallMade(OperationTypeEnum action, MobileOperationCallMadeModel entity, Guid operationId, DateTime timeStamp) : base(action, entity, operationId, timeStamp) { }

        protected override Task<MobileOperationDetails<MobileOperationCallMadeModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationCallMadeModel> moDetails)
        {
            moDetails.Details = moDetails.Entity.ServiceNumber;
            moDetails.Information = GetFomattedCallDuration(moDetails.Entity.CallDuration);

            return Task.FromResult(moDetails);
        }

        private string GetFomattedCallDuration(long callDurationInTicks)
        {
            // Each tick is 100 nanoseconds, so 650,000,000 ticks is 65 seconds; Hours is then 0
            // and Minutes 1, so the middle branch yields 1m5s.
            TimeSpan callDuration = new TimeSpan(callDurationInTicks);

            if (callDuration.Hours > 0)
            {
                // Components print without zero padding, so 3,725 seconds gives 1h2m5s; below one
                // minute only the seconds remain, as in 45s.
                return string.Format("{0:%h}h{0:%m}m{0:%s}s", callDuration);
            }
            else if (callDuration.Minutes > 0)
            {
                return string.Format("{0:%m}m{0:%s}s", callDuration);
            }
            else
            {
                return string.Format("{0:%s}s", callDuration);
            }
        }
    }
}
