/*
 * Signature mode for services completed without a signature. Its fixed flags mark the signature
 * optional, hide email and photo, and keep service satisfaction available. LoadAsync reads the
 * execution's no-signature acknowledged-by name, its name regex, its size limit and its fiscal-ID
 * settings. From these it builds an editable SignerPresentation with no suggestions. The title
 * fills the shared no-signature template with ServiceTypeTitle.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Plugins.Barcode;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes
{
    public class NoSignatureType : SignatureTypeBaseClass
    {
        public override SignatureCaptureTypeEnum SignatureType => SignatureCaptureTypeEnum.NoSignature;
        protected override ScreenEnum InstructionsScreen => ScreenEnum.NoSignatureScreen;

        public override bool ShowEmail => false;
        public override bool InstructionsSelectionIsMandatory => false;
        public override bool SignatureOptional => true;

        public override bool ServiceSatisfactionAvailable => true;

        protected override bool MustValidateSignerEmail => true;

        protected override bool MustValidateSignerName => true;

        public override bool UsePhoto => false;

        /// <summary>
        /// The parameter order must match the six arguments SignatureTypesFactory passes to
        /// Activator.CreateInstance. Reordering or retyping them makes creation fail at run time
        /// with MissingMethodException.
        /// </summary>
        public NoSignatureType(CurrentExecution ongoingExecution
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

        public async override Task LoadAsync()
        {
            // For No Signature default name, it will never be Locked anyway, so there is no reason to check that
            var currentName = OngoingExecution.Execution.NoSignatureAcknowledgedBy;

            string regexToValidateName = OngoingExecution.Execution.AcknowledgedByRegex;
            // Signer email visibility follows AllowEmail, not the ShowEmail override above, which
            // is always false for this type.
            bool mustValidateEmail = AllowEmail;

            // Both fiscal-ID values are awaited before the signer is built, because
            // SignerPresentation receives them as constructor arguments.
            var mustValidateFiscalId = await OngoingExecution.MustValidateFiscalIdAsync();
            var personalIdForValidation = await OngoingExecution.GetPersonalIdForValidationAsync();

            // The name starts filled with the no-signature name but stays editable. With null
            // suggestion lists, nothing is offered to pick from.
            Signer = new SignerPresentation(currentName: currentName
                , nameNotEditable: false
                , mustSetSignerManually: false
                , regexToValidateName: regexToValidateName
                , mustSetDefaultNameAsSuggestion: false
                , showEmail: mustValidateEmail
                , nameSuggestions: null
                , emailSuggestions: null
                , mustValidateFiscalId: mustValidateFiscalId
                , personalIdForValidation: personalIdForValidation
            )
            {
                AllowIdEdit = true,
                ShowIdEdit = true,
                MaxNameSize = OngoingExecution.Execution.SignatureMaxSize
            };
        }

        protected override string GetTitle()
        {
            // Unlike the signing and photo types, ServiceTypeTitle is inserted as it is, not
            // lower-cased.
            return string.Format(TextSource.GetText("SignatureCaptureView_SpinControl_Title_NoSignature"), ServiceTypeTitle);
        }
    }
}
