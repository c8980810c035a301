using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext
{
    /// <summary>
    /// A view model that provides the options of an application context and runs them.
    /// </summary>
    public interface IApplicationContextViewModel
    {
        /// <summary>
        /// The options the view model offers now.
        /// </summary>
        ContextOptionsCollection AvailableContextCommands { get; }

        /// <summary>
        /// Updates the state (active, text, image) of the offered options.
        /// </summary>
        void UpdateAvailableContextCommands();

        /// <summary>
        /// Runs an option.
        /// </summary>
        /// <param name="selectedOptionId">Identifier of the option.</param>
        /// <returns>Whether the option was handled.</returns>
        Task<bool> ProcessOptionAsync(string selectedOptionId);
    }
}
