using System.Threading.Tasks;
using JalvaNex.Libraries.Core.ViewModels;

namespace PelviDor.Mobile.Application.Core.Services.Analytics
{
    /// <summary>
    /// Registers the analytics events of the application.
    /// </summary>
    public interface IAnalyticsManager
    {
        /// <summary>
        /// Registers that a screen was entered.
        /// </summary>
        Task ScreenEnteredAsync(ViewModel viewModel, string hint = null);

        /// <summary>
        /// Registers that a screen was cancelled.
        /// </summary>
        Task ScreenCancelledAsync(ViewModel viewModel, string hint = null);

        /// <summary>
        /// Registers that a view was switched.
        /// </summary>
        Task ViewSwitchedAsync(ViewModel viewModel, string viewId, string hint = null);

        /// <summary>
        /// Registers that a barcode was read.
        /// </summary>
        Task BarcodeReadAsync(string barcode);

        /// <summary>
        /// Registers that a toolbar item was used.
        /// </summary>
        Task ToolbarItemAsync(ViewModel viewModel, string toolbarItemId, string viewName = null, string hint = null);

        /// <summary>
        /// Registers that the menu options were entered.
        /// </summary>
        Task MenuOptionsEnteredAsync(ViewModel viewModel);

        /// <summary>
        /// Registers that the menu options were closed.
        /// </summary>
        Task MenuOptionsClosedAsync(ViewModel viewModel);

        /// <summary>
        /// Registers that the vehicles search was entered.
        /// </summary>
        Task SearchVehiclesEnteredAsync();

        /// <summary>
        /// Registers that the services search was entered.
        /// </summary>
        Task SearchServicesEnteredAsync();

        /// <summary>
        /// Registers that the services fields were entered.
        /// </summary>
        Task ServicesFieldsEnteredAsync();
    }
}
