/*
 * Turns provider callbacks into notification messages and publishes each one through
 * DelayedPublishAsync under the current NotificationsContext. That context is set by
 * SetNotificationsContextAsync and is null until then. Scan errors and scan results share the
 * read-result message type, while enable success and enable failure share the enable-result type.
 * The single-result overload wraps its result in a one-item list before calling the list overload.
 */
using JalvaNex.Plugins.Barcode.Messages;
using JalvaNex.Plugins.Notification;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    public class ScannerListener : IScannerListener
    {


        protected string NotificationsContext { get; private set; }

        protected INotificationService NotificationManager { get; }

        public ScannerListener(INotificationService notificationManager)
        {
            // The notification service is required; passing null throws at construction.
            NotificationManager = notificationManager ?? throw new System.ArgumentNullException(nameof(notificationManager));
        }

        public virtual Task OnScanErrorAsync(ScannerProvider provider, System.Exception ex, string message = "")
        {
            return NotificationManager.DelayedPublishAsync(new NotificationScannerReadResultMessage(provider, ex, message), NotificationsContext);
        }

        public virtual Task OnScannerEnabledAsync(ScannerProvider provider)
        {
            return NotificationManager.DelayedPublishAsync(new NotificationScannerEnableResultMessage(provider, provider.Source), NotificationsContext);
        }

        public virtual Task OnScannerEnableErrorAsync(ScannerProvider provider, System.Exception ex, string message = "")
        {
            return NotificationManager.DelayedPublishAsync(new NotificationScannerEnableResultMessage(provider, provider.Source, ex, message), NotificationsContext);
        }

        public virtual Task OnScanResultAsync(ScannerProvider provider, IEnumerable<Common.ScanResult> results)
        {
            return NotificationManager.DelayedPublishAsync(new NotificationScannerReadResultMessage(provider, results), NotificationsContext);
        }

        /// <summary>
        /// This overload is not virtual but routes through the virtual list overload, so a subclass
        /// that overrides that overload also sees single results.
        /// </summary>
        public Task OnScanResultAsync(ScannerProvider provider, Common.ScanResult result)
        {
            return OnScanResultAsync(provider, new List<Common.ScanResult>() { result });
        }

        public virtual Task SetNotificationsContextAsync(string notificationsContext)
        {
            NotificationsContext = notificationsContext;
            return Task.FromResult<bool>(true);
        }
    }
}
