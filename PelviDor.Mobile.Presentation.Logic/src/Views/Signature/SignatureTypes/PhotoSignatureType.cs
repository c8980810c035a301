/*
 * Photo (stamp) capture mode built on the handwritten signing flow. It reuses that flow's signer
 * setup, then swaps in the photo-specific default name and signer-ID rule. Fixed overrides make
 * the capture mandatory, enable the photo and hide email. The virtual name rule is redirected to
 * the photo-signature variant, which the inherited LoadAsync calls.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Plugins.Barcode;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes
{
    public class PhotoSignatureType : SigningSignatureType
    {
        protected override ScreenEnum InstructionsScreen => ScreenEnum.PhotoScreen;

        public override bool ShowEmail => false;
        public override SignatureCaptureTypeEnum SignatureType => SignatureCaptureTypeEnum.Photo;

        public override bool ServiceSatisfactionAvailable => true;

        /// <summary>
        /// Fixed to false, so the optional flag that the base LoadAsync loads and announces has no
        /// effect on this property.
        /// </summary>
        public override bool SignatureOptional => false;
        public override bool UsePhoto => true;

        public PhotoSignatureType(CurrentExecution ongoingExecution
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
            // Must run first: the base call creates Signer, and the two assignments below
            // overwrite values it set.
            await base.LoadAsync();
            Signer.DefaultName = OngoingExecution.Execution.PhotoAcknowledgedBy;
            // Replaces the signing-type signer-ID rule; incident-assign flows never require the
            // ID.
            Signer.MustSetSignerId = await OngoingExecution.MustFillSignerIdInPhotoAsync() && !CalledFromIncidentAssign;
        }

        protected override string GetTitle()
        {
            if (CalledFromIncidentAssign)
            {
                // Incident flows use dedicated delivery or picking stamp titles instead of the
                // shared template with the lower-cased type.
                string titleIndex = IsDeliveryExecution ? "Label_Signature_Incident_Stamp_Delivery_Title" : "Label_Signature_Incident_Stamp_Picking_Title";

                return TextSource.GetText(titleIndex);
            }

            return string.Format(TextSource.GetText("SignatureCaptureView_SpinControl_Title_Stamp"), ServiceTypeTitle.ToLower());
        }

        protected override Task<bool> MustSetSignerNameManually(CurrentExecution ongoingExecution)
        {
            return ongoingExecution.Execution.MustSetSignerNameManuallyInPhotoSignature();
        }
    }
}
