/*
 * Defines two one-way notifications: one that only signals that the default franchise changed, and
 * one that reports the outcome of processing a scanned barcode. The barcode message is immutable,
 * with every value set at construction and exposed through read-only getters. Its constructors
 * fill different subsets. The six-argument form sets the franchise, service and message fields,
 * while the license-plate form chains through it with empty strings and then sets only the plate.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    public class NotificationDefaultFranchiseChangedMessage : NotificationOneWayMessage
    {
        public NotificationDefaultFranchiseChangedMessage(object sender) : base(sender) { }
    }

    public class NotificationProcessBarcodeCompleteMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// String fields start as empty strings, so the sender-only constructor yields empty values
        /// rather than null; the license plate has no initializer and stays null unless the plate
        /// constructor sets it.
        /// </summary>
        readonly string _currentBarcodeFranchiseDestination = "";
        readonly string _currentBarcodeFranchiseSource = "";
        readonly string _currentBarcodeServiceNumber = "";
        readonly string _currentBarcodeServiceVolume = "";
        readonly string _currentBarcodeMessage = "";
        readonly bool _currentBarcodeHasError;
        readonly string _currentBarcodeLicensePlate;
        public string CurrentBarcodeFranchiseDestination
        {
            get
            {
                return _currentBarcodeFranchiseDestination;
            }
        }

        public string CurrentBarcodeFranchiseSource
        {
            get
            {
                return _currentBarcodeFranchiseSource;
            }
        }

        public string CurrentBarcodeServiceNumber
        {
            get
            {
                return _currentBarcodeServiceNumber;
            }
        }

        public string CurrentBarcodeServiceVolume
        {
            get
            {
                return _currentBarcodeServiceVolume;
            }
        }

        public string CurrentBarcodeMessage
        {
            get
            {
                return _currentBarcodeMessage;
            }
        }

        public bool CurrentBarcodeHasError
        {
            get
            {
                return _currentBarcodeHasError;
            }
        }

        public string CurrentBarcodeLicensePlate
        {
            get
            {
                return _currentBarcodeLicensePlate;
            }
        }

        /// <summary>
        /// A call with only a sender binds here rather than to the plate constructor, because C#
        /// prefers the overload that needs no defaulted arguments; the plate is therefore null, not
        /// empty.
        /// </summary>
        public NotificationProcessBarcodeCompleteMessage(object sender) : base(sender) { }

        public NotificationProcessBarcodeCompleteMessage(object sender,
            string currentBarcodeFranchiseDestination,
            string currentBarcodeFranchiseSource,
            string currentBarcodeServiceNumber,
            string currentBarcodeServiceVolume,
            string currentBarcodeMessage,
            bool currentBarcodeHasError = false) : base(sender)
        {
            _currentBarcodeFranchiseDestination = currentBarcodeFranchiseDestination;
            _currentBarcodeFranchiseSource = currentBarcodeFranchiseSource;
            _currentBarcodeServiceNumber = currentBarcodeServiceNumber;
            _currentBarcodeServiceVolume = currentBarcodeServiceVolume;
            _currentBarcodeMessage = currentBarcodeMessage;
            _currentBarcodeHasError = currentBarcodeHasError;
        }

        /// <summary>
        /// The chained call first sets the other five strings to empty and the error flag to false;
        /// the plate is assigned after that body runs.
        /// </summary>
        public NotificationProcessBarcodeCompleteMessage(object sender, string currentBarcodeLicensePlate= "") : this(sender,"","","" ,"","", false)
        {
            _currentBarcodeLicensePlate = currentBarcodeLicensePlate;
        }
    }
}
