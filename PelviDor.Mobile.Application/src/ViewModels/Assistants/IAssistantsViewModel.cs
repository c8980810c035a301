using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using JalvaNex.Libraries.Core.ViewModels;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels.Assistants
{
    /// <summary>
    /// I assistants view model.
    /// </summary>
    public interface IAssistantsViewModel
    {
        /// <summary>
        /// Gets or sets the current assistant.
        /// </summary>
        /// <value>The current assistant.</value>
        AssistantLogic CurrentAssistant { get; }

        /// <summary>
        /// Gets or sets the add incident command.
        /// </summary>
        /// <value>The add incident command.</value>
        ICommand AddIncidentCommand { get; }

        /// <summary>
        /// Gets or sets the is selected changed.
        /// </summary>
        /// <returns>The is selected changed.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="isSelected">If set to <c>true</c> is selected.</param>
        Task IsSelectedChangedAsync(int id, bool isSelected);
    }
}
