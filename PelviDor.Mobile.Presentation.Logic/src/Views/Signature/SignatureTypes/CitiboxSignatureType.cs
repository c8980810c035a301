/*
 * Drives the Citibox variant of the signature screen. Here signing is optional and no email or
 * photo is used, but a label code and a phone number are required. LoadAsync fills the state the
 * view binds to: the signer, built from the execution's Citibox acknowledgement name, a default
 * country code, the candidate phone numbers and the usual sentences. The label code arrives either
 * typed through the LabelCode setter or scanned via BarcodeCommand and ProcessBarcode, and
 * PickType records which of the two set it last. IsValid adds the three required fields to the
 * base checks.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Business.Entities.Common;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using MvvmCross.Commands;
using JalvaNex.Plugins.Barcode;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes
{
    public class CitiboxSignatureType : SignatureTypeBaseClass
    {
        public override SignatureCaptureTypeEnum SignatureType => SignatureCaptureTypeEnum.Citibox;
        protected override ScreenEnum InstructionsScreen => ScreenEnum.Signature;
        public override bool ShowEmail => false;
        public override bool SignatureOptional => true;
        public override bool ServiceSatisfactionAvailable => false;
        public override bool UsePhoto => false;
        public override bool MustSetPointCorner => false;
        string _labelCode;
        /// <summary>
        /// Any real change to the label code counts as typing, so the setter resets PickType to
        /// ManualEntry and refreshes the error text. Assigning the same value does nothing and
        /// leaves PickType as it was.
        /// </summary>
        public string LabelCode
        {
            get { return _labelCode; }
            set
            {
                if (_labelCode != value)
                {
                    _labelCode = value;
                    RaisePropertyChanged(() => LabelCode);
                    RaisePropertyChanged(() => LabelCodeErrorMessage);

                    PickType = ServicePickTypeEnum.ManualEntry;
                }
            }
        }
        /// <summary>
        /// Returns the obligatory-field text while LabelCode is null or empty and null otherwise,
        /// so a bound view shows the message until a code is entered.
        /// </summary>
        public string LabelCodeErrorMessage
        {
            get
            {
                if (LabelCode.IsNullOrEmpty())
                    return TextSource.GetText("Message_Error_Obligatory");

                return null;
            }
        }
        /// <summary>
        /// Starts as ManualEntry. Only ProcessBarcode switches it to Barcode, and the next
        /// differing LabelCode assignment switches it back.
        /// </summary>
        public ServicePickTypeEnum PickType { get; private set; } = ServicePickTypeEnum.ManualEntry;
        string _phoneCountryCode;
        /// <summary>
        /// SelectedPhoneNumberErrorMessage also depends on the country code, so this setter raises
        /// that property too.
        /// </summary>
        public string PhoneCountryCode
        {
            get { return _phoneCountryCode; }
            set
            {
                if (_phoneCountryCode != value)
                {
                    _phoneCountryCode = value;
                    RaisePropertyChanged(() => PhoneCountryCode);
                    RaisePropertyChanged(() => SelectedPhoneNumberErrorMessage);
                }
            }
        }
        ObservableCollection<string> _phoneNumbers;
        public ObservableCollection<string> PhoneNumbers
        {
            get { return _phoneNumbers; }
            set
            {
                if (_phoneNumbers != value)
                {
                    _phoneNumbers = value;
                    RaisePropertyChanged(() => PhoneNumbers);
                }
            }
        }
        string _hintPhoneNumber;
        public string HintPhoneNumber
        {
            get { return _hintPhoneNumber; }
            set
            {
                if (_hintPhoneNumber != value)
                {
                    _hintPhoneNumber = value;
                    RaisePropertyChanged(() => HintPhoneNumber);
                }
            }
        }
        string _selectedPhoneNumber;
        public string SelectedPhoneNumber
        {
            get { return _selectedPhoneNumber; }
            set
            {
                if (_selectedPhoneNumber != value)
                {
                    _selectedPhoneNumber = value;
                    RaisePropertyChanged(() => SelectedPhoneNumber);
                    RaisePropertyChanged(() => SelectedPhoneNumberErrorMessage);
                }
            }
        }
        /// <summary>
        /// Both the number and the country code must be non-empty. A chosen number with a null
        /// country code still shows the obligatory message.
        /// </summary>
        public string SelectedPhoneNumberErrorMessage
        {
            get
            {
                if (SelectedPhoneNumber.IsNullOrEmpty() || PhoneCountryCode.IsNullOrEmpty())
                    return TextSource.GetText("Message_Error_Obligatory");

                return null;
            }
        }
        ObservableCollection<string> _usualSentences;
        public ObservableCollection<string> UsualSentences
        {
            get { return _usualSentences; }
            set
            {
                if (_usualSentences != value)
                {
                    _usualSentences = value;
                    RaisePropertyChanged(() => UsualSentences);
                }
            }
        }
        private readonly ICommand _barcodeCommand;
        public ICommand BarcodeCommand => _barcodeCommand;

        public CitiboxSignatureType(CurrentExecution ongoingExecution, IGeneralConfiguration generalConfiguration, IBarcodeReader barcodeReader, IAsyncLoadableFactory<IUsualExpressionsManager> usualExpressionsFactory, IAsyncLoadableFactory<IParametersManager> parametersManagerFactory, bool calledFromInicidentAssign = false) : base(ongoingExecution, generalConfiguration, barcodeReader, usualExpressionsFactory, parametersManagerFactory, calledFromInicidentAssign)
        {
            _barcodeCommand = new MvxAsyncCommand(OnBarcodeStartAsync);
        }

        public override async Task LoadAsync()
        {
            var ackName = OngoingExecution.Execution.CitiboxAcknowledgedBy;
            var nameRegexPattern = OngoingExecution.Execution.AcknowledgedByRegex;
            var allowEmail = AllowEmail;
            var validateWiServicePersonalId = await OngoingExecution.MustValidateFiscalIdAsync();
            var servicePersonalId = await OngoingExecution.GetPersonalIdForValidationAsync();
            // The named validateWiServicePersonalId argument selects the second SignerPresentation
            // constructor. The acknowledged name is prefilled but not editable, the signer type
            // cannot change, and the id fields are hidden.
            Signer = new SignerPresentation(ackName, false, false, nameRegexPattern, false, allowEmail, validateWiServicePersonalId: validateWiServicePersonalId, servicePersonalId: servicePersonalId)
            {
                AllowIdEdit = false,
                ShowIdEdit = false,
                MaxNameSize = OngoingExecution.Execution.SignatureMaxSize
            };

            // The default country code comes from the parameters, with null as the fallback value.
            PhoneCountryCode = await ParametersManagerFactory.GetParamAsync(ParametersEnum.DefaultCountryCode, (string)null);

            // Collects the customer phone of each service execution's parent and skips null or
            // empty ones. Duplicates are kept, so two services sharing one parent phone list it
            // twice.
            var phonesNumbers = new List<string>();
            foreach (var serviceExecution in OngoingExecution.Execution.ServicesExecution.Values)
            {
                var senderPhone = serviceExecution.Parent.CustomerPhone;
                if (!string.IsNullOrEmpty(senderPhone))
                {
                    phonesNumbers.Add(senderPhone);
                }
            }

            // Delivery executions ask for the receiver's phone and other executions for the
            // sender's.
            HintPhoneNumber = IsDeliveryExecution ? TextSource.GetText("Label_item_ReceiverPhoneHint") : TextSource.GetText("Label_item_SenderPhoneHint");

            PhoneNumbers = new ObservableCollection<string>(phonesNumbers);
            // Reset to empty so the phone error message shows until the user picks a number.
            SelectedPhoneNumber = "";

            // Only the load matters here: the returned instance is discarded, and the sentences
            // are read afterwards from the current execution.
            await UsualExpressionsFactory.LoadAndGetInstanceAsync();

            var sentences = await CurrentExecution.Instance.GetUsualExpressionsAsync();
            UsualSentences = new ObservableCollection<string>(sentences);
        }
        protected override string GetTitle()
        {
            return IsDeliveryExecution
                ? TextSource.GetText("Label_Page_title_DeliveryCitibox")
                : TextSource.GetText("Label_Page_title_PickingCitibox");
        }
        /// <summary>
        /// LabelCode is assigned first because its setter resets PickType to ManualEntry, and
        /// setting Barcode afterwards makes it stick. Swapping the two lines would record every
        /// scan as manual entry.
        /// </summary>
        public override void ProcessBarcode(string barcode)
        {
            LabelCode = barcode;
            PickType = ServicePickTypeEnum.Barcode;
        }
        /// <summary>
        /// The base check always runs with hasSigned false, whatever the caller passes, which
        /// matches the optional signature. If the base check fails, false is returned directly. If
        /// it passes, an empty label code, country code or selected phone still makes the result
        /// false.
        /// </summary>
        public override bool IsValid(bool hasSigned, IEnumerable<ICheckListItemPresentation> checkListItems)
        {
            var baseIsValid = base.IsValid(false, checkListItems);
            if (baseIsValid)
            {
                if (LabelCode.IsNullOrEmpty()
                    || PhoneCountryCode.IsNullOrEmpty()
                    || SelectedPhoneNumber.IsNullOrEmpty())
                {
                    return false;
                }
            }
            return baseIsValid;
        }
        public async Task OnBarcodeStartAsync()
        {
            await BarcodeReader.ScanAsync(true);
        }
        /// <summary>
        /// Only instructions for InstructionsScreen, which is the Signature screen here, are
        /// loaded. Each becomes a checklist item, and the result replaces Instructions.
        /// </summary>
        public override async Task LoadInstructionsAsync()
        {
            var allInstructions = new List<AssistantInstruction>();

            var signatureInstructions = await OngoingExecution.Assistant.GetInstructionsAsync(InstructionsScreen);
            allInstructions.AddRange(signatureInstructions);
            Instructions = new List<ICheckListItemPresentation>(allInstructions.Select(i => i.GetCheckListItem()));
        }
    }
}
