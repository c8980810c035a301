/*
 * Passes when the ongoing execution reports at least one execution with returns; it is the only
 * validator that awaits a lookup.
 */
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.Conditions
{
    internal class PickReturnsValidator : ConditionValidatorBase
    {
        #region Methods - Public

        public override async Task<bool> ValidateAsync(CurrentExecution ongoingExecution)
        {
            var executionsReturns = await ongoingExecution.GetExecutionsWithReturnsAsync();
            return executionsReturns.Count() >= 1;
        }

        #endregion
    }
}
