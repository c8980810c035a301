/*
 * Decides whether an instruction's conditions hold for the ongoing execution. The conditions text
 * is read as hex and converted to binary. Positions 0, 1 and 2 select the multiple services,
 * multiple volumes and pick returns validators. Every selected validator must pass, and checking
 * stops at the first failure; with no selected position the result is true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.Conditions
{
    internal static class InstructionsConditionsManager
    {
        #region Fields - Static

        /// <summary>
        /// Keys are bit positions in the binary form of the conditions text; each value is a single
        /// shared validator instance.
        /// </summary>
        private static Dictionary<int, ConditionValidatorBase> _conditionsValidators;

        #endregion

        #region Constructors - Static

        static InstructionsConditionsManager()
        {
            _conditionsValidators = new Dictionary<int, ConditionValidatorBase>
            {
                { 0, new MultipleServicesValidator() },
                { 1, new MultipleVolumesValidator() },
                { 2, new PickReturnsValidator() }
            };
        }

        #endregion

        #region Methods - Public

        public static async Task<bool> ValidateAsync(string conditions, CurrentExecution ongoingExecution)
        {
            var binaryConditions = conditions.GetBinaryFromHex();

            foreach (KeyValuePair<int, ConditionValidatorBase> condition in _conditionsValidators)
            {
                if (binaryConditions.CheckBinaryValue(condition.Key))
                {
                    if (!await condition.Value.ValidateAsync(ongoingExecution).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
