using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.Conditions
{
    /// <summary>
    /// A single instruction condition. It returns true when the condition holds for the current
    /// execution.
    /// </summary>
    internal abstract class ConditionValidatorBase
    {
        #region Methods - Public

        /// <summary>
        /// Valida si se puede considerar el condicional como afectado.
        /// </summary>
        public abstract Task<bool> ValidateAsync(CurrentExecution ongoingExecution);

        #endregion
    }
}
