/*
 * Passes only when an execution exists and holds more than one service execution; a null list also
 * fails, because the lifted comparison gives false.
 */
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.Conditions
{
    internal class MultipleServicesValidator : ConditionValidatorBase
    {
        #region Methods - Public

        public override async Task<bool> ValidateAsync(CurrentExecution ongoingExecution)
        {
            if (ongoingExecution.Execution is null)
            {
                return false;
            }

            return ongoingExecution.Execution.ServicesExecution?.Count > 1;
        }

        #endregion
    }
}
