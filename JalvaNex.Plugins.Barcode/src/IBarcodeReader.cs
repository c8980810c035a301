/*
 * Contract for driving barcode scanning. It enables or disables scanners and lists their
 * providers, and it starts, toggles or cancels scans, either on one ScannerSourceEnum source or
 * without naming one. A scan can be single or continuous, with an optional delay between codes and
 * a notifications context. ChangeConfigurationAsync hands the caller the
 * BarcodeReaderConfiguration to change in place, which holds a notifications context and a delay
 * between continuous scans.
 */
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Barcode
{
    public interface IBarcodeReader
    {
        Task<bool> HasEnabledScannersAsync();
        Task CancelScanAsync();
        Task CancelScanAsync(ScannerSourceEnum scanSource);
        Task ChangeConfigurationAsync(Action<BarcodeReaderConfiguration> changeConfigAction);
        /// <summary>
        /// Provider settings arrive as plain string key and value pairs.
        /// </summary>
        Task ConfigureProvidersAsync(IDictionary<string, string> configValues);
        Task DisableAllScannersAsync();
        Task DisableScannerAsync(ScannerSourceEnum scanSource);
        Task EnableAllScannersAsync();
        Task EnableScannerAsync(ScannerSourceEnum scanSource);
        Task<IEnumerable<ScannerProvider>> GetAvailableProvidersAsync();
        Task ScanAsync(ScannerSourceEnum scanSource, string notificationsContext = "");
        /// <summary>
        /// A null delayBetweenScans leaves the delay unset for this call.
        /// </summary>
        Task ScanAsync(ScannerSourceEnum scanSource, bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "");
        Task ScanAsync(string notificationsContext = "");
        Task ScanAsync(bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "");
        Task ToggleAsync(ScannerSourceEnum scanSource, string notificationsContext = "");
        Task ToggleAsync(ScannerSourceEnum scanSource, bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "");
        Task ToggleAsync(string notificationsContext = "");
        Task ToggleAsync(bool isContinuous, TimeSpan? delayBetweenScans = null, string notificationsContext = "");
    }
}
