/*
 * Backs a signature capture screen: it holds the current execution and its injected services, and
 * on InitializeAsync it fills in titles, recipient data, point corners, checklist instructions and
 * the solve-direction flag. Subclasses supply the signature type, instructions screen, title and
 * flag overrides that steer loading and validation. The constructor only stores dependencies, so
 * InitializeAsync must complete before PointCorners, Title or AllowSolveDirection are read. Signer
 * must be assigned by the caller before IsValid runs. IsValid then checks the point corner,
 * signer, checklist, name, email and signature in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Plugins.Barcode;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature
{
    /// <summary>
    /// Abstract base for the signature variants; each subclass fixes SignatureType,
    /// SignatureOptional, ServiceSatisfactionAvailable, UsePhoto, InstructionsScreen and GetTitle.
    /// </summary>
    public abstract class SignatureTypeBaseClass :
        Model
    {
        #region properties

        /// <summary>
        /// Non-null after construction; the protected setter lets subclasses swap the execution
        /// later.
        /// </summary>
        public PelviDor.Mobile.Business.Logic.Operation.CurrentExecution OngoingExecution
        {
            get;
            protected set;
        }

        public PelviDor.Mobile.Libraries.Interfaces.Configuration.IGeneralConfiguration GeneralConfiguration
        {
            get;
        }

        public JalvaNex.Plugins.Barcode.IBarcodeReader BarcodeReader
        {
            get;
        }

        public PelviDor.Mobile.Libraries.Interfaces.Common.IAsyncLoadableFactory<PelviDor.Mobile.Business.Logic.Common.IUsualExpressionsManager>
            UsualExpressionsFactory
        {
            get;
        }

        public PelviDor.Mobile.Libraries.Interfaces.Common.IAsyncLoadableFactory<PelviDor.Mobile.Libraries.Interfaces.Common.IParametersManager>
            ParametersManagerFactory
        {
            get;
        }

        /// <summary>
        /// When true, ShowAcceptanceTerms starts false and IsValid skips the point corner check.
        /// </summary>
        public bool CalledFromIncidentAssign
        {
            get;
        }

        /// <summary>
        /// Set in InitializeAsync and later used to choose which geolocation parameter
        /// SetAllowSolveDirectionAsync reads.
        /// </summary>
        protected bool IsDeliveryExecution
        {
            get;
            private set;
        }

        protected string ServiceTypeTitle
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public string SubTitle
        {
            get;
            private set;
        }

        /// <summary>
        /// InitializeAsync sets this true only for non-delivery executions not opened from incident
        /// assignment; the public setter lets the view change it afterwards.
        /// </summary>
        public bool ShowAcceptanceTerms
        {
            get;
            set;
        }

        /// <summary>
        /// Never assigned in this class, yet IsValid reads it unconditionally, so it must be set
        /// before validation.
        /// </summary>
        public SignerPresentation
            Signer
        {
            get;
            set;
        }

        public abstract PelviDor.Mobile.Business.Entities.Operation.SignatureCaptureTypeEnum
            SignatureType
        {
            get;
        }

        /// <summary>
        /// When true, IsValid rejects a null checklist and any unselected item.
        /// </summary>
        public virtual bool InstructionsSelectionIsMandatory => true;

        public abstract bool SignatureOptional
        {
            get;
        }

        public virtual bool ShowEmail => false;

        /// <summary>
        /// Name and email checks are off unless a subclass overrides these.
        /// </summary>
        protected virtual bool MustValidateSignerName => false;

        protected virtual bool MustValidateSignerEmail => false;

        /// <summary>
        /// Evaluated on every read, so it follows the current execution state.
        /// </summary>
        protected bool AllowEmail => OngoingExecution.AllowEmail();

        public abstract bool ServiceSatisfactionAvailable
        {
            get;
        }

        public abstract bool UsePhoto
        {
            get;
        }

        protected abstract PelviDor.Mobile.Business.Entities.Operation.Assistants.ScreenEnum
            InstructionsScreen
        {
            get;
        }

        /// <summary>
        /// LoadInstructionsAsync replaces this list as a whole rather than adding to it.
        /// </summary>
        public System.Collections.Generic.List<PelviDor.Mobile.Presentation.Logic.Common.Assistants.ICheckListItemPresentation>
            Instructions { get; internal set; } = new System.Collections.Generic.List<PelviDor.Mobile.Presentation.Logic.Common.Assistants.ICheckListItemPresentation>()
            ;

        /// <summary>
        /// Stays null until InitializeAsync copies the execution's available corners into it.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PelviDor.Mobile.Business.Entities.Operation.PointCorners.ExecutionPointCorner> PointCorners { get; private set; }

        PelviDor.Mobile.Business.Entities.Operation.PointCorners.ExecutionPointCorner
            _selectedPointCorner;

        public PelviDor.Mobile.Business.Entities.Operation.PointCorners.ExecutionPointCorner SelectedPointCorner
        {
            get =>
                _selectedPointCorner;
            set
            {
                // Reference comparison, so a distinct but equal instance still counts as a change;
                // PointCornerErrorMessage is raised too because it is derived from the selection.
                if (!ReferenceEquals(_selectedPointCorner, value))
                {
                    _selectedPointCorner = value;
                    RaisePropertyChanged(() => SelectedPointCorner);
                    RaisePropertyChanged(() => PointCornerErrorMessage);
                }
            }
        }

        public virtual bool MustSetPointCorner => true;

        public string PointCornerErrorMessage
        {
            get
            {
                // Both a missing selection and the two localized placeholder entries count as
                // unselected; IsValid repeats this same test.
                if (SelectedPointCorner == null || SelectedPointCorner.Name == TextSource.GetText("Label_Item_Signature_PointCorner_Select_Delivery") ||
                    SelectedPointCorner.Name == TextSource.GetText("Label_Item_Signature_PointCorner_Select_Picking"))
                {
                    return TextSource.GetText("Message_Error_Obligatory");
                }
                return null;
            }

        }

        public string RecipientName { get; private set; } = "";

        public string RecipientReference { get; private set; } = "";

        /// <summary>
        /// Reads the static CurrentExecution.Instance rather than OngoingExecution, and uses the
        /// deliveries wording as soon as any single service parent is a delivery, even in a mixed
        /// execution.
        /// </summary>
        public string SolveDirectionText
        {
            get
            {
                if (PelviDor.Mobile.Business.Logic.Operation.CurrentExecution.Instance.Execution.ServicesExecution.Any(a =>
                    a.Value.Parent.IsDeliveryType()))
                    return string.Format(TextSource.GetText("Label_item_SignatureGeolocalizeLocalization",
                        TextSource.GetText("MainCategory_Deliveries_Title").ToLower()));

                return string.Format(TextSource.GetText("Label_item_SignatureGeolocalizeLocalization",
                    TextSource.GetText("MainCategory_Pickings_Title").ToLower()));
            }
        }

        public bool AllowSolveDirection { get; private set; }

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// Every dependency except the flag is required, and a null one throws
        /// ArgumentNullException; nothing is loaded here.
        /// </summary>
        public SignatureTypeBaseClass(PelviDor.Mobile.Business.Logic.Operation.CurrentExecution ongoingExecution,
            PelviDor.Mobile.Libraries.Interfaces.Configuration.IGeneralConfiguration generalConfiguration,
            JalvaNex.Plugins.Barcode.IBarcodeReader barcodeReader,
            PelviDor.Mobile.Libraries.Interfaces.Common.IAsyncLoadableFactory<PelviDor.Mobile.Business.Logic.Common.IUsualExpressionsManager>
                usualExpressionsFactory,
            PelviDor.Mobile.Libraries.Interfaces.Common.IAsyncLoadableFactory<PelviDor.Mobile.Libraries.Interfaces.Common.IParametersManager>
                parametersManagerFactory,
            bool calledFromIncidentAssign = false)
        {
            OngoingExecution = ongoingExecution ?? throw new ArgumentNullException(nameof(ongoingExecution));
            GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException(nameof(barcodeReader));
            UsualExpressionsFactory = usualExpressionsFactory ?? throw new ArgumentNullException(nameof(usualExpressionsFactory));
            ParametersManagerFactory = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
            CalledFromIncidentAssign = calledFromIncidentAssign;
        }

        #endregion

        protected abstract string GetTitle();

        /// <summary>
        /// Order matters: IsDeliveryExecution is set first because SetAllowSolveDirectionAsync
        /// depends on it, and SetServiceTypeTitle runs before GetTitle so that a subclass title can
        /// read ServiceTypeTitle.
        /// </summary>
        public async Task InitializeAsync(string subTitle)
        {
            IsDeliveryExecution = OngoingExecution.Execution.IsDeliveryType();
            ShowAcceptanceTerms = !OngoingExecution.Execution.IsDeliveryType() && !CalledFromIncidentAssign;
            RecipientName = OngoingExecution.GetRecipientName();
            RecipientReference = OngoingExecution.GetRecipientReference();
            SubTitle = subTitle;
            PointCorners = new ObservableCollection<ExecutionPointCorner>(OngoingExecution.Execution.AvailablePointCorners);
            // Assigning through the property raises change notifications for the selection and its
            // error message.
            SelectedPointCorner = OngoingExecution.Execution.SelectedPointCorner;

            SetServiceTypeTitle();
            Title = GetTitle();

            // The subclass load hook, the instructions and the solve-direction flag are awaited
            // one after another, not in parallel.
            await LoadAsync();
            await LoadInstructionsAsync();
            await SetAllowSolveDirectionAsync();
        }

        /// <summary>
        /// Leaves the flag false if any service parent lacks a GPS location; otherwise it maps the
        /// signature type to one letter and checks whether the lowercased parameter contains it.
        /// </summary>
        private async Task SetAllowSolveDirectionAsync()
        {
            if (CurrentExecution.Instance.Execution.ServicesExecution.Any(a =>
                !a.Value.Parent.HasGpsLocation))
            {
                AllowSolveDirection = false;
                return;
            }

            // The delivery or picking parameter is chosen by IsDeliveryExecution, and a missing
            // value defaults to empty, which disables the flag below.
            var parameter =
                await
                    ParametersManagerFactory.GetParamAsync<string>(IsDeliveryExecution
                        ? ParametersEnum.SignatureGeolocalizacionDeliveries
                        : ParametersEnum.SignatureGeolocalizacionPickings, string.Empty);

            if (!string.IsNullOrEmpty(parameter))
            {
                // Lowercasing makes the letter match case-insensitive; for example, "SN" becomes
                // "sn", so Scanner and Signature get true while Both gets false.
                parameter = parameter.ToLower();

                // A signature type not listed in this switch leaves AllowSolveDirection at its
                // current value.
                switch (SignatureType)
                {
                    case SignatureCaptureTypeEnum.None:
                        AllowSolveDirection = false;
                        break;
                    case SignatureCaptureTypeEnum.Scanner:
                        AllowSolveDirection = parameter.Contains('s');
                        break;
                    case SignatureCaptureTypeEnum.Signature:
                        AllowSolveDirection = parameter.Contains('n');
                        break;
                    case SignatureCaptureTypeEnum.Both:
                        AllowSolveDirection = parameter.Contains('b');
                        break;
                    case SignatureCaptureTypeEnum.Buro:
                        AllowSolveDirection = parameter.Contains('x');
                        break;
                    case SignatureCaptureTypeEnum.Tablet:
                        AllowSolveDirection = parameter.Contains('c');
                        break;
                }
            }
            else
            {
                AllowSolveDirection = false;
            }
        }

        /// <summary>
        /// Overridable load hook that does nothing by default; InitializeAsync awaits it before
        /// loading instructions.
        /// </summary>
        public virtual Task LoadAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Office-step instructions come first, followed by incident-step instructions, and each
        /// becomes a checklist item with that order kept; subclasses may override the whole method.
        /// </summary>
        public virtual async Task LoadInstructionsAsync()
        {
            var allInstructions = new List<AssistantInstruction>();
            var instructionsOffice =
                await
                    OngoingExecution.Assistant.GetInstructionsAsync(InstructionsScreen,
                        StepEnum.RecipientAssistantOffice);
            allInstructions.AddRange(instructionsOffice);

            var instructionsIncidences =
                await
                    OngoingExecution.Assistant.GetInstructionsAsync(InstructionsScreen,
                        StepEnum.RecipientAssistantIncidents);
            allInstructions.AddRange(instructionsIncidences);

            Instructions =
                allInstructions.Select(i => i.GetCheckListItem())
                    .ToList();
        }

        /// <summary>
        /// A delivery is titled as partial or full according to IsPartialDelivery, and any other
        /// execution type gets the picking title.
        /// </summary>
        private void SetServiceTypeTitle()
        {
            if (OngoingExecution.Execution.IsDeliveryType())
            {
                ServiceTypeTitle = (OngoingExecution
                        .IsPartialDelivery()
                    ? TextSource.GetText("SignatureCaptureController_TitleBar_PartialDelivery")
                    : TextSource.GetText("SignatureCaptureController_TitleBar_Delivery"));
            }
            else
            {
                ServiceTypeTitle = TextSource.GetText("SignatureCaptureController_TitleBar_Picking");
            }
        }

        /// <summary>
        /// Overridable hook that ignores barcodes by default.
        /// </summary>
        public virtual void ProcessBarcode(string barcode)
        {
        }

        /// <summary>
        /// Runs the checks in sequence and returns false at the first one that fails; true means
        /// every required condition is met.
        /// </summary>
        public virtual bool IsValid(bool hasSigned, IEnumerable<ICheckListItemPresentation> checkListItems)
        {
            if (!CalledFromIncidentAssign)
            {

                // The point corner is enforced only outside incident assignment, when
                // MustSetPointCorner holds and corners exist; an empty list skips the check, while
                // an uninitialized null list would make Any throw.
                if (MustSetPointCorner && PointCorners.Any())
                {
                    if (SelectedPointCorner == null || SelectedPointCorner.Name == TextSource.GetText("Label_Item_Signature_PointCorner_Select_Delivery") ||
                        SelectedPointCorner.Name == TextSource.GetText("Label_Item_Signature_PointCorner_Select_Picking"))
                    {
                        return false;
                    }
                }
            }

            if (!Signer.IsSignerIdValid) {
                return false;
            }

            if (!Signer.IsSignerTypeValid) {
                return false;
            }

            if (InstructionsSelectionIsMandatory)
                if (checkListItems?.Any(c => !c.IsSelected) ?? true)
                    return false;

            if (MustValidateSignerName && !Signer.IsNameValid)
                return false;

            // An empty email is accepted, and only a filled-in email must pass
            // Signer.IsEmailValid.
            if (MustValidateSignerEmail)
            {
                var isEmailValid = true;
                if (!string.IsNullOrEmpty(Signer.Email)) {
                    isEmailValid = Signer.IsEmailValid;
                }

                if (!isEmailValid)
                    return false;
            }

            // When the signature is required the result depends on hasSigned; when it is optional,
            // hasSigned is ignored.
            if (!SignatureOptional)
                return hasSigned;

            return true;
        }
    }
}
