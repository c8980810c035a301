/*
 * Handwritten signature mode, which is also the base of the photo mode. LoadAsync loads whether
 * the signature is optional and decides name suggestions and locking from the execution. It
 * gathers email suggestions and fiscal-ID settings, builds the SignerPresentation, and then
 * applies the signer-ID, signer-type and receiver-type settings. Incident-assign flows hide email,
 * use dedicated titles and never require a signer ID or a signer-type selection.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Plugins.Barcode;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes
{
    public class SigningSignatureType : SignatureTypeBaseClass
    {
        /// <summary>
        /// Backing value for SignatureOptional; it stays false until LoadAsync fills it.
        /// </summary>
        private bool _signatureOptional;

        protected override ScreenEnum InstructionsScreen => ScreenEnum.SignatureScreen;

        public override bool ShowEmail => !CalledFromIncidentAssign;
        public override SignatureCaptureTypeEnum SignatureType => SignatureCaptureTypeEnum.Signature;

        public override bool SignatureOptional => _signatureOptional;

        public override bool ServiceSatisfactionAvailable => true;

        public override bool UsePhoto => false;

        protected override bool MustValidateSignerEmail => true;

        protected override bool MustValidateSignerName => true;

        public SigningSignatureType(CurrentExecution ongoingExecution
                                  , IGeneralConfiguration generalConfiguration
                                  , IBarcodeReader barcodeReader
                                  , IAsyncLoadableFactory<IUsualExpressionsManager> usualExpressionsFactory
                                  , IAsyncLoadableFactory<IParametersManager> parametersManagerFactory
                                  , bool calledFromInicidentAssign = false)
            : base(ongoingExecution
                 , generalConfiguration
                 , barcodeReader
                 , usualExpressionsFactory
                 , parametersManagerFactory
                 , calledFromInicidentAssign)
        { }

        public override async Task LoadAsync()
        {
            _signatureOptional = await OngoingExecution.IsSignatureOptionalOnSigningType();
            // SignatureOptional has no setter, so the change is raised by hand once the field is
            // filled.
            await RaisePropertyChanged(nameof(SignatureOptional));

            // Virtual call: PhotoSignatureType substitutes its own rule here.
            bool mustSetSignerNameManually = await MustSetSignerNameManually(OngoingExecution);

            List<string> nameSuggestions = new List<string>();
            string currentName = "";

            bool signerNameLocked = await OngoingExecution.IsSignerNameLockedToCurrentCustomerName();

            // When manual entry is required, the suggestions stay empty and currentName stays an
            // empty string, even if the name is locked.
            if (!mustSetSignerNameManually)
            {
                foreach (string name in OngoingExecution.Execution.SignatureAcknowledgedBy)
                {
                    nameSuggestions.Add(name);
                }

                if (signerNameLocked)
                {
                    // A locked name takes the first acknowledged-by entry, or null when that list
                    // is empty.
                    currentName = nameSuggestions.FirstOrDefault();
                }
            }

            var emailSuggestions = new List<string>();
            emailSuggestions.AddRange(OngoingExecution.GetEmails());

            var mustValidateFiscalId = await OngoingExecution.MustValidateFiscalIdAsync();
            var personalIdForValidation = await OngoingExecution.GetPersonalIdForValidationAsync();

            // Locking drives three arguments together. A locked name is not editable, needs no
            // manual entry and is not offered as a default suggestion; an unlocked one is the
            // reverse.
            Signer = new SignerPresentation(currentName: currentName
                , nameNotEditable: signerNameLocked
                , mustSetSignerManually: !signerNameLocked
                , regexToValidateName: OngoingExecution.Execution.AcknowledgedByRegex
                , mustSetDefaultNameAsSuggestion: !signerNameLocked
                , showEmail: AllowEmail
                , nameSuggestions: nameSuggestions
                , emailSuggestions: emailSuggestions
                , mustValidateFiscalId: mustValidateFiscalId
                , personalIdForValidation: personalIdForValidation
            )
            {
                AllowIdEdit = true,
                ShowIdEdit = true,
                ShowName = true,
                ShowSignerType = true,
                MaxNameSize = OngoingExecution.Execution.SignatureMaxSize,
                MustSelectSignerType = false
            };

            // The initializer set MustSelectSignerType to false. These two lines replace it and
            // the ID rule with the configured values, both forced to false for incident
            // assignment.
            Signer.MustSetSignerId = await OngoingExecution.MustFillSignerIdInSignatureAsync() && !CalledFromIncidentAssign;
            Signer.MustSelectSignerType = await OngoingExecution.MustSelectSignerTypeAsync() && !CalledFromIncidentAssign;

            IEnumerable<ReceiverType> types = await OngoingExecution.GetSignerTypesAsync();
            Signer.SetSignerTypes(types);
        }

        protected override string GetTitle()
        {
            // Incident flows use dedicated delivery or picking sign titles; otherwise the shared
            // template gets the lower-cased service type title.
            if (CalledFromIncidentAssign)
            {
                string titleIndex = IsDeliveryExecution ? "Label_Signature_Incident_Sign_Delivery_Title" : "Label_Signature_Incident_Sign_Picking_Title";

                return TextSource.GetText(titleIndex);
            }

            return string.Format(TextSource.GetText("SignatureCaptureView_SpinControl_Title_Sign"), ServiceTypeTitle.ToLower());
        }

        /// <summary>
        /// Virtual so that derived modes can swap the rule consulted by LoadAsync; this type uses
        /// the execution's general signing rule.
        /// </summary>
        protected virtual Task<bool> MustSetSignerNameManually(CurrentExecution ongoingExecution)
        {
            return ongoingExecution.Execution.MustSetSignerNameManually();
        }
    }
}
