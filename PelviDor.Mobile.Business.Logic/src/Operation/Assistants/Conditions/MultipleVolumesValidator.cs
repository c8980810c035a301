/*
 * Passes when more than one volume has been processed; with no execution yet it passes, unlike the
 * multiple services check.
 */
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.Conditions
{
    internal class MultipleVolumesValidator : ConditionValidatorBase
    {
        #region Methods - Public

        public override Task<bool> ValidateAsync(CurrentExecution ongoingExecution)
        {
            if (ongoingExecution.Execution is null)
            {
                return Task.FromResult(true);
            }

            return Task.FromResult(ongoingExecution.GetProcessedVolumesCount() > 1);
        }

        #endregion
    }
}
