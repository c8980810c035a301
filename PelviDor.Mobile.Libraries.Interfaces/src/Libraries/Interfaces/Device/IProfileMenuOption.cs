/*
 * Describes one menu entry built from a profile parameter, extending ITrackedOption with a
 * category, an order, a counter and the counter's visibility.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
    using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
    using System.Threading.Tasks;
    using System.Windows.Input;

    public interface IProfileMenuOption : ITrackedOption
    {
        ProfileParameterCategoryEnum Category { get; }

        /// <summary>
        /// Counter is the only settable property here.
        /// </summary>
        int Counter { get; set; }

        bool IsCounterVisible { get; }

        int Order { get; }

        string Parameter { get; }

        /// <summary>
        /// No property exposes the command, so this setter is the only way it comes in.
        /// </summary>
        void SetProcessCommand(ICommand processCommand);

        Task UpdateAsync();
    }
}
