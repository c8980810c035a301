/*
 * Drives the signature screen for the current execution. InitializeAsync loads the available
 * signature types, with the company signature first. It then restores any signature, photo and
 * signer data already stored on the execution. The screen keeps one drawn-signature stream and one
 * photo stream, and the current type's UsePhoto flag decides which one is read or written.
 * AcceptChangesAsync validates the captured image, copies the signer and image data back to the
 * execution and persists it. DoSubmitAsync picks an outcome and publishes it. Initialization must
 * run first, because most members dereference CurrentPresentation and the image streams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Extensions;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using JalvaNex.Plugins.Barcode;
using MvvmCross;
using SignatureCaptureTypeEnum = PelviDor.Mobile.Business.Entities.Operation.SignatureCaptureTypeEnum;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature
{
    public class ServiceSignaturesPresentation : PresentationBase
    {
        #region Members

        /// <summary>
        /// Read from the execution on initialization and written back on accept; when it is
        /// Unknown, VatValidated is set to true whatever the signer's ID error message says.
        /// </summary>
        protected DniTypeEnum IdType;
        /// <summary>
        /// Kept so the execution-updated subscription made in the constructor stays referenced by
        /// the instance.
        /// </summary>
        private SubscriptionToken _executionUpdatedToken;
        /// <summary>
        /// Drawn-signature and photo streams are created by SetSignatureImages during
        /// initialization, so AddSignatureAsync and ClearCurrentSignature expect initialization to
        /// have run.
        /// </summary>
        private SignatureStream _signatureImage;
        private SignatureStream _photoImage;
        private readonly SemaphoreSlim _initializationSemaphore = new SemaphoreSlim(1, 1);

        #endregion

        #region Properties

        /// <summary>
        /// A list of pairs rather than a dictionary, so that order is preserved: CompanySignature
        /// entries are inserted at the front and the other types keep the order in which they were
        /// loaded.
        /// </summary>
        public List<KeyValuePair<SignatureCaptureTypeEnum, SignatureTypeBaseClass>> AvailableSignatures { get; set; }

        /// <summary>
        /// Yields null when the list is missing or empty; when CurrentSignatureType matches no key,
        /// FirstOrDefault returns a default pair whose Value is null.
        /// </summary>
        public SignatureTypeBaseClass CurrentPresentation =>
            this.AvailableSignatures == null || this.AvailableSignatures.Count == 0 ? null : this.AvailableSignatures
                .FirstOrDefault(a => a.Key == this.CurrentSignatureType).Value;

        public ServiceSatisfactionEnum ServiceSatisfaction { get; private set; }

        public SignatureCaptureTypeEnum CurrentSignatureType { get; set; }

        public string Notes { get; set; }

        public SignatureStream SignatureImage => this._signatureImage;

        public SignatureStream PhotoImage => this._photoImage;

        public bool HasPhotoImage =>
            this._photoImage != null
            && this._photoImage.ImageStream != null;

        public bool HasSignatureImage =>
            this._signatureImage != null
            && this._signatureImage.ImageStream != null;

        /// <summary>
        /// Checks only the stream the current type uses; for example, with UsePhoto true and only a
        /// drawn signature captured, this is false.
        /// </summary>
        public bool HasSignature =>
            this.CurrentPresentation != null
            && (this.CurrentPresentation.UsePhoto ? this.HasPhotoImage : this.HasSignatureImage);

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Indica si la firma se está haciendo para asignar una incidencia o no
        /// </summary>
        /// <value>
        /// True si la firma se está haciendo para asignar una incidencia, false en caso contrario
        /// </value>
        protected bool CalledFromIncidentAssign { get; private set; }

        /// <summary>
        /// Indica si hay que cambiar la visibilidad del link para firmar
        /// </summary>
        /// <value>
        /// True si hay que cambiar la visibilidad del link para firmar, false en caso contrario
        /// </value>
        protected bool IncidentAllowSignature { get; set; }

        /// <summary>
        /// Indica si hay que cambiar la visibilidad del link para hacer sello y foto
        /// </summary>
        /// <value>
        /// True si hay que cambiar la visibilidad del link para hacer sello y foto, false en caso contrario
        /// </value>
        protected bool IncidentAllowStampPhoto { get; set; }

        protected string IncidentName { get; set; } = "";

        #endregion

        #region Constructors

        public ServiceSignaturesPresentation(string context) : base(context)
        {
            // Starts from a value cast from -1 instead of a named member; InitializeAsync assigns
            // a real type on the first execution.
            this.CurrentSignatureType = (SignatureCaptureTypeEnum)(-1);
            // Every execution update clears the captured images and the company signer's name
            // suggestions.
            this._executionUpdatedToken = NotificationService.Subscribe<NotificationExecutionUpdatedMessage>(this.CurrentExecution_Updated);
        }

        #endregion

        #region Methods

        public async Task InitializeAsync(bool checkIfAlreadyInitialized = false, bool calledFromIncidentAssign = false, string incidentName = "",
                                          bool incidentAllowSignature = false, bool incidentAllowStampPhoto = false)
        {
            // The early return also skips storing the incident arguments, so flags from the
            // previous call stay in effect.
            if (checkIfAlreadyInitialized && this.IsInitialized)
                return;

            // Stored before loading because LoadAvailableSignatureTypesAsync passes these flags on
            // when building the type list.
            this.CalledFromIncidentAssign = calledFromIncidentAssign;
            this.IncidentName = incidentName;
            this.IncidentAllowSignature = incidentAllowSignature;
            this.IncidentAllowStampPhoto = incidentAllowStampPhoto;

            var logMethod = "Initialize";
            await this.LogMethodEnterAsync(logMethod);

            try
            {
                await base.InitializeAsync();

                var currentExecution = CurrentExecution.Instance;

                await this.LogMethodPointAsync(logMethod, $"CurrentExecution is null: {currentExecution.Execution == null}");
                // The satisfaction value round-trips through its string form; an empty string maps
                // to Unknown.
                this.SetSatisfaction(currentExecution.Execution.Satisfaction.ToString());
                this.Notes = currentExecution.Execution.Notes;
                this.IdType = currentExecution.Execution.DniType;

                await this.LogMethodPointAsync(logMethod, "Loading available signature types");

                await this.LoadAvailableSignatureTypesAsync();

                await this.LogMethodPointAsync(logMethod, $"Is AvailableSignatures null? {PresentationContainer.Signature.AvailableSignatures == null}");

                // Only on the first execution is the type defaulted, to the first list entry (the
                // company signature when present); First throws on an empty list, which the catch
                // logs and rethrows.
                if (currentExecution.FirstExecution)
                {
                    this.CurrentSignatureType = this.AvailableSignatures.First().Value.SignatureType;
                    currentExecution.FirstExecution = false;
                }

                // Must follow loading, because it matches the stored signature type against
                // AvailableSignatures.
                this.SetPreviousSignatureTypeInfo();
                // Overwrites the stored acknowledgement with the restored signer name, so later
                // reads see the name the screen shows.
                currentExecution.Execution.AcknowledgedBy = this.CurrentPresentation.Signer.Name;

                // Set only when every step above succeeded; any exception leaves it false.
                this.IsInitialized = true;
            }
            catch (Exception ex)
            {
                await this.LogMethodErrorAsync(logMethod, ex);
                throw;
            }

            await this.LogMethodExitAsync(logMethod);
        }

        protected override async Task DoSubmitAsync(params object[] parameters)
        {
            var logMethod = nameof(this.DoSubmitAsync);
            await this.LogMethodEnterAsync(logMethod);

            try
            {
                // Each branch below replaces this placeholder.
                var result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.Error, "");
                var currentExecution = CurrentExecution.Instance;
                currentExecution.Execution.SignatureAddedForIssue = this.CalledFromIncidentAssign;

                // Outcomes are tried in priority order: incident assignment, Citibox type, pending
                // pickup returns, post-checklist assistant. Only the final branch finishes the
                // execution.
                if (this.CalledFromIncidentAssign)
                    result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.IncidentWithSignature, "");
                else if (this.CurrentPresentation is CitiboxSignatureType)
                    result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.Citibox, "");
                else if (await currentExecution.Execution.HasReturnsToPickAsync(this.ServiceReturnTypesFactory))
                {
                    await this.LogMethodPointAsync(logMethod, "Execution has pick returns so it won't be finished");

                    result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.ProcessRelatedPickings, "");
                }
                else if (await currentExecution.Assistant.HasAssistantAsync(ScreenEnum.PostCheckList))
                    result = new Tuple<SubmitResultEnum, string>(SubmitResultEnum.PostCheckList, "");
                else
                {
                    await this.LogMethodPointAsync(logMethod, "Finishing current execution");

                    result = await this.FinishExecutionAsync();
                }

                await this.LogMethodPointAsync(logMethod, "Publishing NotificationSubmitMessage");
                // The chosen result and its message are published on this presentation's own
                // context.
                await this.NotificationService.PublishAsync(new NotificationSubmitMessage(this, result.Item1, result.Item2), this.Context);
            }
            catch (Exception ex)
            {
                await this.LogMethodErrorAsync(logMethod, ex);
                throw;
            }

            await this.LogMethodExitAsync(logMethod);
        }

        public override Task<bool> CanSubmitAsync(params object[] parameters)
        {
            // Falls back to an empty checklist when no argument is given or the first one is not a
            // list.
            IEnumerable<ICheckListItemPresentation> checkListItems = new List<ICheckListItemPresentation>();

            // Cast throws InvalidCastException if any element is not an
            // ICheckListItemPresentation.
            if (parameters.Count() > 0 && parameters[0] is IList)
                checkListItems = (parameters[0] as IList).Cast<ICheckListItemPresentation>().ToList();

            return Task.FromResult(this.CanSubmit(checkListItems, true));
        }

        public bool CanSubmit(IEnumerable<ICheckListItemPresentation> checkListItems, bool publishUnableToSubmitMessage = false)
        {
            var canSubmit = this.CanSubmit(this.HasSignature, checkListItems);

            // The failure message goes to the "DEFAULT" context rather than to this presentation's
            // Context.
            if (!canSubmit & publishUnableToSubmitMessage)
                this.NotificationService.PublishAsync(new NotificationUnableToSubmitMessage(this, this.TextSource.GetText("Common_UnableToSubmit")), "DEFAULT");

            return canSubmit;
        }

        private bool CanSubmit(bool hasSigned, IEnumerable<ICheckListItemPresentation> checkListItems)
        {
            // A type without a signer can never be submitted; otherwise the signature type decides
            // validity from the signed flag and the checklist.
            if (this.CurrentPresentation is null || this.CurrentPresentation.Signer is null)
                return false;

            return this.CurrentPresentation.IsValid(hasSigned, checkListItems);
        }

        public override async Task AcceptChangesAsync(params object[] parameters)
        {
            // Returns without persisting when the image the type needs is missing; types with
            // SignatureOptional may proceed without a drawn signature.
            if (this.CurrentPresentation.UsePhoto && !HasPhotoImage)
                return;

            if (!this.CurrentPresentation.UsePhoto && !this.CurrentPresentation.SignatureOptional && !this.HasSignatureImage)
                return;

            var execution = CurrentExecution.Instance;

            // Checklist selections are updated only when a list is passed as the first argument.
            if (parameters.Count() > 0 && parameters[0] is IList)
            {
                var checkListItems = (parameters[0] as IList).Cast<ICheckListItemPresentation>();
                execution.Assistant.ChangeInstructionsSelection(checkListItems.GetInstructions());
            }

            // Replaces the execution's signature with a copy of the active stream before the other
            // fields are written.
            this.UpdateExecutionSignature();

            var signerName = this.CurrentPresentation.Signer.Name;

            // An empty typed name falls back to the signer's default name, if one is set.
            if (signerName.IsNullOrEmpty() && !this.CurrentPresentation.Signer.DefaultName.IsNullOrEmpty())
                signerName = this.CurrentPresentation.Signer.DefaultName;

            execution.Execution.AcknowledgedBy = signerName;
            execution.Execution.AcknowledgedByVat = this.CurrentPresentation.Signer.SignerId;
            execution.Execution.Date = DateTime.Now.GetCurrentDateTime();
            execution.Execution.Email = this.CurrentPresentation.Signer.Email;
            execution.Execution.SignatureType = this.CurrentSignatureType;
            execution.Execution.Satisfaction = this.ServiceSatisfaction;
            execution.Execution.Notes = this.Notes;
            // True when the ID type is Unknown or the signer has no ID error message; for example,
            // an Unknown type with an error message still gives true.
            execution.Execution.VatValidated = this.IdType == DniTypeEnum.Unknown || this.CurrentPresentation.Signer.SignerIdErrorMessage.IsNullOrEmpty();
            execution.Execution.DniType = this.IdType;
            // Stores an empty string when the signer type is hidden or none is selected.
            execution.Execution.ReceiverType = this.CurrentPresentation.Signer.ShowSignerType ? this.CurrentPresentation.Signer.SelectedSignerType?.Id ?? "" : ""; // Si no se muestra el tipo de firmante lo dejamos vacío
            execution.Execution.SelectedPointCorner = CurrentPresentation.SelectedPointCorner;

            await this.PersistExecutionAsync();
        }

        private void UpdateExecutionSignature()
        {
            var execution = CurrentExecution.Instance;

            // Clearing first means that a type whose image is missing leaves the execution with no
            // signature at all.
            execution.ClearSignature();

            // La prioridad es siempre la foto
            if (this.CurrentPresentation.UsePhoto && HasPhotoImage)
            {
                // ToArray copies the bytes into a new MemoryStream, so later disposal of the
                // SignatureStream does not affect the execution's copy.
                execution.Execution.Signature = new MemoryStream(PhotoImage.ImageStream.ToArray());
            }
            else if (!this.CurrentPresentation.UsePhoto && HasSignatureImage)
            {
                execution.Execution.Signature = new MemoryStream(SignatureImage.ImageStream.ToArray());
            }
        }

        public void SetSatisfaction(string satisfaction) => this.ServiceSatisfaction = String.IsNullOrEmpty(satisfaction) ? ServiceSatisfactionEnum.Unknown : satisfaction.Parse2Enum<ServiceSatisfactionEnum>();

        public async Task ChangeSignatureTypeAsync(SignatureCaptureTypeEnum signatureType)
        {
            // The new type is accepted right away; if its required image is missing,
            // AcceptChangesAsync returns and nothing is persisted.
            this.CurrentSignatureType = signatureType;
            await AcceptChangesAsync();
        }

        public Task AddSignatureAsync(MemoryStream updatedStream)
        {
            // The current type's UsePhoto flag decides which stream receives the image;
            // UpdateStream stores a copy of its bytes.
            if (CurrentPresentation.UsePhoto)
                this.PhotoImage.UpdateStream(updatedStream);
            else
                this.SignatureImage.UpdateStream(updatedStream);

            return AcceptChangesAsync();
        }

        protected override async Task DoCancelAsync(bool gotoMain, List<object> parameters)
        {
            var logMethod = "DoCancel";
            await this.LogMethodEnterAsync(logMethod);

            try
            {
                // Local images are disposed before the execution is cancelled.
                ClearImages();

                await this.LogMethodPointAsync(logMethod, "Canceling current execution");

                await CurrentExecution.Instance.CancelExecutionAsync();

                await this.LogMethodPointAsync(logMethod, "Publishing NotificationCancelMessage");
                await NotificationService.PublishAsync(new NotificationCancelMessage(this, gotoMain), this.Context);
            }
            catch (Exception ex)
            {
                await this.LogMethodErrorAsync(logMethod, ex);
                throw;
            }

            await this.LogMethodExitAsync(logMethod);
        }

        public void ClearCurrentSignature()
        {
            // Only the active type's stream is cleared, but the execution's stored signature is
            // cleared in either case.
            if (this.CurrentPresentation.UsePhoto)
            {
                PhotoImage?.Clear();
            }
            else
            {
                SignatureImage?.Clear();
            }

            CurrentExecution.Instance.ClearSignature();
        }

        private async Task LoadAvailableSignatureTypesAsync()
        {
            var currentExecution = CurrentExecution.Instance;
            var signatureTypes = new List<KeyValuePair<SignatureCaptureTypeEnum, SignatureTypeBaseClass>>();
            var availableSignatureTypes = await currentExecution.AvailableSignatureTypesAsync(this.CalledFromIncidentAssign, this.IncidentAllowSignature, this.IncidentAllowStampPhoto);

            await this.LogMethodPointAsync("LoadAvailableSignatureTypes", $"CurrentExecution.AvailableSignatureTypes null? {availableSignatureTypes == null}");
            await this.LogMethodPointAsync("LoadAvailableSignatureTypes", $"CurrentExecution.AvailableSignatureTypes count? {availableSignatureTypes?.Count ?? 0}");

            foreach (var signatureType in availableSignatureTypes)
            {
                // Each type's presentation is built by the factory with services resolved from the
                // IoC container, plus the incident context.
                var signatureTypePresentation = await SignatureTypesFactory.GetAsync(signatureType, currentExecution, this.GeneralConfiguration,
                                                                              Mvx.IoCProvider.Resolve<IBarcodeReader>(), Mvx.IoCProvider.Resolve<ITextSource>(),
                                                                              Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IUsualExpressionsManager>>(), Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>(),
                                                                              this.CalledFromIncidentAssign, this.IncidentName);

                var item = new KeyValuePair<SignatureCaptureTypeEnum, SignatureTypeBaseClass>(signatureType, signatureTypePresentation);

                // Company signature should appear at the beginning of Signature selector
                if (signatureType == SignatureCaptureTypeEnum.CompanySignature)
                    signatureTypes.Insert(0, item);
                else
                    signatureTypes.Add(item);
            }

            // The property is assigned once the loop has finished, replacing any earlier list as a
            // whole.
            this.AvailableSignatures = new List<KeyValuePair<SignatureCaptureTypeEnum, SignatureTypeBaseClass>>(signatureTypes);

            await this.LogMethodPointAsync("LoadAvailableSignatureTypes", $"Presentation AvailableSignatures count? {this.AvailableSignatures.Count}");
        }

        private void SetPreviousSignatureTypeInfo()
        {
            var currentExecution = CurrentExecution.Instance;

            // When the stored type is not offered, only empty streams are prepared and no signer
            // data is restored.
            if (!this.AvailableSignatures.Any(a => a.Key == currentExecution.Execution.SignatureType))
            {
                SetSignatureImages();
                return;
            }

            var signatureType = this.AvailableSignatures.FirstOrDefault(a => a.Key == currentExecution.Execution.SignatureType)
                .Value;

            // The stored signature is loaded into the stream that matches the stored type's
            // UsePhoto flag.
            SetSignatureImages(signatureType);

            // If the stored signer name is different from the corresponding to
            // the signature type and it's not the default name, we assume it
            // was modified by the user.
            if (signatureType.Signer.Name != currentExecution.Execution.AcknowledgedBy
                && !currentExecution.Execution.AcknowledgedBy.IsNullOrEmpty()
                && currentExecution.Execution.AcknowledgedBy != signatureType.Signer.DefaultName)
            {
                signatureType.Signer.Name = currentExecution.Execution.AcknowledgedBy;
            }
            // Always overwritten with the stored VAT value, even when that value is empty.
            signatureType.Signer.SignerId = currentExecution.Execution.AcknowledgedByVat;
        }

        /// <summary>
        /// With no stored signature, both streams are replaced by empty ones; otherwise existing
        /// streams are kept, and only missing ones are created.
        /// </summary>
        private void SetSignatureImages(SignatureTypeBaseClass previousSignatureType = null)
        {
            if (CurrentExecution.Instance.Execution.Signature == null || this._signatureImage == null)
                this._signatureImage = new SignatureStream(null);

            if (CurrentExecution.Instance.Execution.Signature == null || this._photoImage == null)
                this._photoImage = new SignatureStream(null);

            // Without a stored signature or a matching previous type there is nothing to load.
            if (CurrentExecution.Instance.Execution.Signature == null || previousSignatureType == null)
                return;

            if (previousSignatureType.UsePhoto)
            {
                _photoImage.UpdateStream(CurrentExecution.Instance.Execution.Signature);
                return;
            }

            _signatureImage.UpdateStream(CurrentExecution.Instance.Execution.Signature);
        }

        #endregion

        #region Notification

        /// <summary>
        /// The message contents are not used; any update resets the screen's images and
        /// suggestions.
        /// </summary>
        private Task CurrentExecution_Updated(NotificationExecutionUpdatedMessage e)
        {
            ClearPresentation();
            return Task.FromResult(true);
        }

        private void ClearPresentation()
        {
            if (this.AvailableSignatures != null)
            {
                // Only the company signature type's name suggestions are cleared.
                if (this.AvailableSignatures.Any(a => a.Key == SignatureCaptureTypeEnum.CompanySignature))
                {
                    this.AvailableSignatures.First(a => a.Key == SignatureCaptureTypeEnum.CompanySignature).Value.Signer.NameSuggestions.Clear();
                }
            }

            ClearImages();
        }

        private void ClearImages()
        {
            // The Has checks skip streams that are null or already empty before calling Clear.
            if (HasPhotoImage)
                PhotoImage.Clear();

            if (HasSignatureImage)
                SignatureImage.Clear();
        }

        #endregion
    }
}
