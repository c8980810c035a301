/*
 * Drives the mail variant of the signature screen. The signature is mandatory, a photo is used,
 * email and service satisfaction are off, and instructions come from the MailDelivery screen.
 * LoadAsync only builds the signer: it prefills the execution's mailbox acknowledgement name as a
 * fixed, non-editable name and hides the id fields. The remaining behaviour comes from the base
 * class.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using JalvaNex.Plugins.Barcode;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes
{
    public class MailSignatureType : SignatureTypeBaseClass
    {
        public override SignatureCaptureTypeEnum SignatureType => SignatureCaptureTypeEnum.Mail;
        protected override ScreenEnum InstructionsScreen => ScreenEnum.MailDelivery;
        public override bool ShowEmail => false;
        public override bool SignatureOptional => false;
        public override bool ServiceSatisfactionAvailable => false;
        public override bool UsePhoto => true;

        public MailSignatureType(CurrentExecution ongoingExecution, IGeneralConfiguration generalConfiguration, IBarcodeReader barcodeReader, IAsyncLoadableFactory<IUsualExpressionsManager> usualExpressionsFactory, IAsyncLoadableFactory<IParametersManager> parametersManagerFactory, bool calledFromInicidentAssign = false) : base(ongoingExecution, generalConfiguration, barcodeReader, usualExpressionsFactory, parametersManagerFactory, calledFromInicidentAssign)
        {
        }

        public override async Task LoadAsync()
        {
            var ackName = OngoingExecution.Execution.MailBoxAcknowledgedBy;
            var nameRegexPattern = OngoingExecution.Execution.AcknowledgedByRegex;
            var allowEmail = AllowEmail;
            var validateWiServicePersonalId = await OngoingExecution.MustValidateFiscalIdAsync();
            var servicePersonalId = await OngoingExecution.GetPersonalIdForValidationAsync();
            // The named validateWiServicePersonalId argument selects the second SignerPresentation
            // constructor. The positional arguments therefore mean: the name need not be set
            // manually, the name is not editable, and signer type change is off.
            Signer = new SignerPresentation(ackName, false, false, nameRegexPattern, false, allowEmail, validateWiServicePersonalId: validateWiServicePersonalId, servicePersonalId: servicePersonalId)
            {
                AllowIdEdit = false,
                ShowIdEdit = false,
                MaxNameSize = OngoingExecution.Execution.SignatureMaxSize
            };
        }

        protected override string GetTitle()
        {
            // The localized title is a format string whose placeholder receives ServiceTypeTitle.
            return string.Format(TextSource.GetText("SignatureCaptureView_SpinControl_Title_Mail"), ServiceTypeTitle);
        }
    }
}
