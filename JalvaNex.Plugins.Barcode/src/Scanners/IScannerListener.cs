/*
 * Callbacks a ScannerProvider reports through: codes read, read errors, and enable success or
 * failure. Their arguments match those carried by NotificationScannerReadResultMessage and
 * NotificationScannerEnableResultMessage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode.Common;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    public interface IScannerListener
    {
        Task OnScanResultAsync(ScannerProvider provider, IEnumerable<ScanResult> results);
        Task OnScanResultAsync(ScannerProvider provider, ScanResult result);

        Task OnScanErrorAsync(ScannerProvider provider, Exception ex, string message = "");

        Task OnScannerEnabledAsync(ScannerProvider provider);
        Task OnScannerEnableErrorAsync(ScannerProvider provider, Exception ex, string message = "");

        Task SetNotificationsContextAsync(string notificationsContext);
    }
}
