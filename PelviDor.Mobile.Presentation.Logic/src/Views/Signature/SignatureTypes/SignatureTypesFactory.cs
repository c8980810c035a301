/*
 * Builds and initializes the signature capture presenter for a given capture type. GetAsync maps
 * the enum to a concrete class through a fixed table and instantiates it by reflection with the
 * execution and services. It then computes a subtitle describing the services, the volumes, and
 * either the payment or the incident. Finally it awaits InitializeAsync with that subtitle, so
 * callers always receive an initialized instance. The text source passed in is used here only for
 * the subtitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Plugins.Barcode;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes
{
    public static class SignatureTypesFactory
    {
        /// <summary>
        /// Lookup table for the five supported capture types. Each type listed needs a public
        /// constructor that takes the six arguments GetAsync passes, in that order.
        /// </summary>
        private static readonly Dictionary<SignatureCaptureTypeEnum, Type> _signatureTypes = new Dictionary<SignatureCaptureTypeEnum, Type>
        {
            { SignatureCaptureTypeEnum.Mail     , typeof(MailSignatureType)     }
          , { SignatureCaptureTypeEnum.NoSignature, typeof(NoSignatureType)     }
          , { SignatureCaptureTypeEnum.Photo      , typeof(PhotoSignatureType)    }
          , { SignatureCaptureTypeEnum.Signature  , typeof(SigningSignatureType)  }
          , { SignatureCaptureTypeEnum.Citibox    , typeof(CitiboxSignatureType)  }
        };

        /// <summary>
        /// Gets the <see cref="SignatureTypeBaseClass"/> instance.
        /// </summary>
        /// <param name="signatureCaptureType">The <see cref="SignatureCaptureTypeEnum" /></param>
        /// <param name="execution">The <see cref="CurrentExecution"/></param>
        /// <param name="generalConfiguration">The <see cref="IGeneralConfiguration"/>. The class is set here because it will always assume that it is set</param>
        /// <param name="barcodeReader">The <see cref="IBarcodeReader"/></param>
        /// <param name="textSource">The <see cref="ITextSource"/></param>
        /// <param name="usualExpressionsFactory">The <see cref="IAsyncLoadableFactory{IUsualExpressionsManager}"/></param>
        /// <param name="calledFromIncidentAssign">Flag to indicate if the signature has been created due to a incident assignment</param>
        /// <param name="incidentName">Incident name where the signature generation has been called from</param>
        public static async Task<SignatureTypeBaseClass> GetAsync(SignatureCaptureTypeEnum signatureCaptureType
                                                                , CurrentExecution execution
                                                                , IGeneralConfiguration generalConfiguration
                                                                , IBarcodeReader barcodeReader
                                                                , ITextSource textSource
                                                                , IAsyncLoadableFactory<IUsualExpressionsManager> usualExpressionsFactory
                                                                , IAsyncLoadableFactory<IParametersManager> parametersManagerFactory
                                                                , bool calledFromIncidentAssign
                                                                , string incidentName = "")
        {
            // Only this argument is checked; any other null is passed straight through to the
            // created instance.
            if (generalConfiguration == null)
            {
                throw new ArgumentNullException(nameof(generalConfiguration));
            }

            // An enum value missing from the table throws KeyNotFoundException.
            Type signatureType = _signatureTypes[signatureCaptureType];
            // Reflection binds by argument count and types, so a changed constructor signature is
            // detected only here, at run time, as MissingMethodException.
            SignatureTypeBaseClass signatureTypePresentation = (SignatureTypeBaseClass)Activator.CreateInstance(signatureType, execution
                                                                                                                             , generalConfiguration
                                                                                                                             , barcodeReader
                                                                                                                             , usualExpressionsFactory
                                                                                                                             , parametersManagerFactory
                                                                                                                             , calledFromIncidentAssign);

            string subtitle = GetSubtitle(execution, textSource, calledFromIncidentAssign, incidentName);

            // Awaited so the returned presenter is ready to use; an exception from initialization
            // propagates to the caller.
            await signatureTypePresentation.InitializeAsync(subtitle);

            return signatureTypePresentation;
        }

        private static string GetSubtitle(CurrentExecution currentExecution, ITextSource textSource, bool calledFromIncidentAssign, string incidentName)
        {
            string type = currentExecution.Execution.IsDeliveryType() ?
                textSource.GetText("SignatureCaptureController_TitleBar_Deliveries") :
                textSource.GetText("SignatureCaptureController_TitleBar_Pickings");

            // ServicesExecution must hold at least one entry. With none, Count is 0 and First()
            // below throws InvalidOperationException.
            int servicesAmount = currentExecution.Execution.ServicesExecution.Count;

            // Example: 3 services give "3" followed by the deliveries or pickings label, while a
            // single service shows its own ServiceNumber.
            string serviceNumberText = servicesAmount > 1 ?
                $"{servicesAmount} {type}" :
                currentExecution.Execution.ServicesExecution.First().Value.ServiceNumber;

            int processedVolumesCount = currentExecution.GetProcessedVolumesCount();
            string volumesText = $"{serviceNumberText}, {processedVolumesCount} {textSource.GetText("SignatureCaptureController_Subtitle_Volumes")}";

            // Example: 3 deliveries, 5 processed volumes and a TotalPayment of 12.5 yield "3
            // deliveries-label, 5 volumes-label, 12.50€". The incident flow instead puts the
            // incident name on its own line above the text and drops the payment. With the default
            // empty incidentName, the text starts with a bare line break. The 0.00 format follows
            // the current culture's decimal separator, so some cultures show 12,50€.
            if (calledFromIncidentAssign) volumesText = $"{incidentName}{Environment.NewLine}{volumesText}";
            else volumesText = $"{volumesText}, {currentExecution.Execution.TotalPayment:0.00}€";

            return volumesText;
        }
    }
}
