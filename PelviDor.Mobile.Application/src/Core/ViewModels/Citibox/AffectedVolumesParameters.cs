/*
 * Extends the Citibox base parameters with a subtitle string and an optional last finish-execution
 * result.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Services;
namespace PelviDor.Mobile.Application.Core.ViewModels.Citibox
{
    public class AffectedVolumesParameters : CitiboxBaseParameters
    {
        public string SubTitle { get; set; }
        /// <summary>
        /// Nullable, so it stays null until a value is assigned.
        /// </summary>
        public FinishExecutionResultEnum? LastFinishExecutionResultEnum { get; set; }
    }
}
