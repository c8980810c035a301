/*
 * Message carrying the codes read by a scan, or the error that stopped it. The success
 * constructors reject a null or empty sequence and keep their own list copy. The error constructor
 * leaves Results empty instead of null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Barcode.Messages
{
    public class NotificationScannerReadResultMessage : NotificationOneWayMessage
    {
        public IEnumerable<ScanResult> Results { get; private set; }
        /// <summary>
        /// Null after an error, since Results is then empty.
        /// </summary>
        public ScanResult SingleResult => Results.FirstOrDefault();
        /// <summary>
        /// False after an error, and also when several codes were read.
        /// </summary>
        public bool HasSingleResult => Results?.Count() == 1;

        public Exception ErrorException { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool HasError
        {
            get { return ErrorException != null; }
        }

        public NotificationScannerReadResultMessage(object sender, ScanResult result) : this(sender, new[] { result }) { }

        public NotificationScannerReadResultMessage(object sender, IEnumerable<ScanResult> result) : base(sender)
        {
            // Count() enumerates the whole sequence once before it is copied.
            if (result == null || result.Count() == 0) throw new ArgumentException("The parameter result cannot be null or empty.");

            Results = new List<ScanResult>(result);
        }

        public NotificationScannerReadResultMessage(object sender, Exception errorException, string errorMessage = "") : base(sender)
        {
            // An empty list, so Results and SingleResult can be read without a null check.
            Results = new List<ScanResult>();
            ErrorException = errorException;
            ErrorMessage = errorMessage;
        }
    }
}
