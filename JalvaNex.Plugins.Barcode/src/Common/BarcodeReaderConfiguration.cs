using System;

namespace JalvaNex.Plugins.Barcode.Common
{
    /// <summary>
    /// Defaults that apply when a scan or toggle call leaves out its own context or delay.
    /// </summary>
    public class BarcodeReaderConfiguration
    {
        /// <summary>
        /// Gets or sets the notifications context which is used by <see cref="IBarcodeReader.ScanAsync(bool, TimeSpan?, string)"/> and <see cref="IBarcodeReader.ToggleAsync(bool, TimeSpan?, string)"/> methods.
        /// </summary>
        /// <value>
        /// The notifications context.
        /// </value>
        public string NotificationsContext { get; set; } = "DEFAULT";

        /// <summary>
        /// Gets or sets the delay between scanned codes when the reading operation is continuous.
        /// </summary>
        /// <value>
        /// The delay between scans.
        /// </value>
        public TimeSpan DelayBetweenScans { get; set; } = new TimeSpan(0, 0, 0, 0, 1000);
    }
}
