/*
 * Message reporting whether enabling the scanner of a given source worked. The two-argument
 * constructor marks success; the other one also carries the error.
 */
using System;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Barcode.Messages
{
    public class NotificationScannerEnableResultMessage : NotificationOneWayMessage
    {
        public ScannerSourceEnum Source { get; private set; }

        public Exception ErrorException { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Depends only on the exception, so an error built with a null exception and a message
        /// still reads as no error.
        /// </summary>
        public bool HasError
        {
            get { return ErrorException != null; }
        }

        public NotificationScannerEnableResultMessage(object sender, ScannerSourceEnum source) : base(sender)
        {
            Source = source;
        }

        public NotificationScannerEnableResultMessage(object sender, ScannerSourceEnum source, Exception errorException, string errorMessage = "") : this(sender, source)
        {
            ErrorException = errorException;
            ErrorMessage = errorMessage;
        }
    }
}
