/*
 * Drives one signature-type page beneath a parent SignatureViewModel. It wraps a
 * SignatureTypeBaseClass and exposes the notes, satisfaction, signature image and photo held on
 * the shared signature presentation, with commands to capture, clear, photograph, preview, fix
 * addresses or show acceptance terms. Captured images from the media picker or a capture engine go
 * into TypedPresentation.AddSignatureAsync. The stream properties are then re-raised and the
 * parent is told a photo was taken. Changes to a fixed set of properties on the signature type and
 * its signer make the parent refresh its context commands on a background task.
 * SignatureViewModelNavigation carries the mode and flags used when navigating to the signature
 * screen.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using MvvmCross.Commands;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Storage.Core;
using System.Linq;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Presentation.Logic.Common;
using System.Collections.ObjectModel;
using MvvmCross.WeakSubscription;
using System.ComponentModel;

namespace PelviDor.Mobile.Application.ViewModels.Signatures
{
    /////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>    Signature type view model. </summary>
    /////////////////////////////////////////////////////////////////////////////////////////////////

    public class SignatureTypeViewModel : PelviDorChildViewModel<SignatureViewModel>, IAssistantsViewModel
    {
        #region Private Members

        /// <summary>
        /// Filled on the first read of MediaPicker by resolving from the MvvmCross IoC container,
        /// then reused for every later call.
        /// </summary>
        private IMediaPicker _mediaPicker;
        /// <summary>
        /// Filled lazily by StorageManager in the same way; it is first needed when OnPhotoStream
        /// deletes the temporary photo file.
        /// </summary>
        private IStorageManager _storageManager;

        /// <summary>
        /// Fixed in the constructor; title, photo mode, optionality, instructions and
        /// acceptance-terms visibility are all read from it, and its change events drive the
        /// parent's command refresh.
        /// </summary>
        private readonly SignatureTypeBaseClass _signatureType;

        /// <summary>
        /// Built on the first read of SatisfactionLevels from the values of ServiceSatisfactionEnum
        /// and kept for later reads.
        /// </summary>
        private IList<ServiceSatisfactionEnum> _satisfactionLevels;

        private readonly ICommand _signatureCaptureCommand;
        private readonly ICommand _signatureClearCommand;
        private ICommand _takePhotoCommand;
        private ICommand _previewCommand;
        private ICommand _solveDirectionCommand;
        private ICommand _showAcceptanceTermsCommand;
        /// <summary>
        /// Built as a generic command, so the view passes the CheckListItemModel the incident is
        /// for.
        /// </summary>
        private readonly ICommand _addIncidentCommand;

        /// <summary>
        /// Starts true and is cleared in the constructor when the page is opened from an incident
        /// assignment.
        /// </summary>
        private bool _allowPointCornerSelection = true;

        /// <summary>
        /// One CheckListItemModel per instruction of the signature type, in the order the type
        /// lists them. The two collections below are filled from this one in the constructor.
        /// </summary>
        private readonly ObservableCollection<CheckListItemModel> _instructions = new ObservableCollection<CheckListItemModel>();
        /// <summary>
        /// Only the items whose Type is AfterDNI, taken from _instructions.
        /// </summary>
        private readonly ObservableCollection<CheckListItemModel> _afterDniInstructions = new ObservableCollection<CheckListItemModel>();
        /// <summary>
        /// Only the items whose Type is AfterCAPTURECustomer, taken from _instructions.
        /// </summary>
        private readonly ObservableCollection<CheckListItemModel> _afterSignatureInstructions = new ObservableCollection<CheckListItemModel>();

        /// <summary>
        /// Replaced as a whole through UsualSentences; the constructor sets it from the caller's
        /// sentences.
        /// </summary>
        private ObservableCollection<string> _usualSentences = new ObservableCollection<string>();

        #endregion // Private Members

        #region Public Properties

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Returns an instance of ImediaPicker. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public IMediaPicker MediaPicker => _mediaPicker ?? (_mediaPicker = Mvx.IoCProvider.Resolve<IMediaPicker>());

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Returns an instance of IStorageManager. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public IStorageManager StorageManager => _storageManager ?? (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Returns the current instance of ServiceSignaturesPresentation class. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        protected ServiceSignaturesPresentation TypedPresentation => PresentationContainer.Signature;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Returns the asstsistant associated to the current execution. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public AssistantLogic CurrentAssistant => CurrentExecution.Instance.Assistant;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the page title. </summary>
        ///
        /// <value>  The title of the page. </value>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public override string PageTitle => (SignatureType is null) ? string.Empty : SignatureType.Title;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Return signature type. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public SignatureTypeBaseClass SignatureType => _signatureType;

        /// <summary>
        /// A delivery execution gets the delivery hint text; every other execution gets the picking
        /// hint text.
        /// </summary>
        public string PointCornerHintvalue => CurrentExecution.Instance.Execution.IsDeliveryType() ? 
                                    TextSource.GetText("Label_Item_Signature_PointCorner_Select_Delivery") :
                                    TextSource.GetText("Label_Item_Signature_PointCorner_Select_Picking");
        /// <summary>
        /// Exposes the flag that the constructor derives from calledFromIncidentAssign.
        /// </summary>
        public bool AllowPointCornerSelection => _allowPointCornerSelection;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the satisfaction. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public ServiceSatisfactionEnum Satisfaction => TypedPresentation.ServiceSatisfaction;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the satisfaction levels. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public IList<ServiceSatisfactionEnum> SatisfactionLevels => _satisfactionLevels ?? (_satisfactionLevels = typeof(ServiceSatisfactionEnum).GetEnumValues<ServiceSatisfactionEnum>());

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the signature stream. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public MemoryStream SignatureStream => (HasSignatureStream) ? TypedPresentation.SignatureImage.ImageStream : null;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Query if this object has signature stream. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public bool HasSignatureStream => TypedPresentation.HasSignatureImage;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the photo stream. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public MemoryStream PhotoStream => (HasPhotoStream) ? TypedPresentation.PhotoImage.ImageStream : null;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Query if this object has photo stream. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public bool HasPhotoStream => TypedPresentation.HasPhotoImage;

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Query if this object has stream. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public bool HasStream => (SignatureType.UsePhoto ? HasPhotoStream : HasSignatureStream);

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the signature error message. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public string SignatureErrorMessage
        {
            get
            {
                // A mandatory signature type yields the localized obligatory-field message; an
                // optional type returns null, so there is no error text.
                if (!SignatureType.SignatureOptional)
                    return TextSource.GetText("Message_Error_Obligatory");

                return null;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets or sets the notes. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public string Notes
        {
            get
            {
                // The notes text lives on the shared signature presentation, not in a field of
                // this view model.
                return TypedPresentation.Notes;
            }
            set
            {
                // Writing the same text back raises no PropertyChanged; only a different value is
                // stored and announced.
                if (TypedPresentation.Notes != value)
                {
                    TypedPresentation.Notes = value;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }

        public ObservableCollection<CheckListItemModel> Instructions => _instructions;

        public ObservableCollection<CheckListItemModel> AfterDniInstructions => _afterDniInstructions;

        public ObservableCollection<CheckListItemModel> AfterSignatureInstructions => _afterSignatureInstructions;

        public ObservableCollection<string> UsualSentences
        {
            get => _usualSentences;
            set
            {
                // This is a reference comparison, so assigning a new collection with the same
                // sentences still counts as a change and is announced.
                if (_usualSentences != value)
                {
                    _usualSentences = value;
                    RaisePropertyChanged(() => UsualSentences);
                }
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the signature complete information. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public string SignatureCompleteInfo
        {
            get
            {
                // Stays empty for any capture type not listed below. The result is then just a
                // line break followed by the preview hint.
                string infoText = "";

                // Captured and Print share the signature-completed text, while Photo and Email
                // each have their own.
                switch (SignatureType.SignatureType)
                {
                    case SignatureCaptureTypeEnum.Photo:
                        infoText = TextSource.GetText("Label_Item_PhotoCompleted");
                        break;
                    case SignatureCaptureTypeEnum.Captured:
                        infoText = TextSource.GetText("Label_Item_SignatureCompleted");
                        break;
                    case SignatureCaptureTypeEnum.Email:
                        infoText = TextSource.GetText("Label_Item_MailCompleted");
                        break;
                    case SignatureCaptureTypeEnum.Print:
                        infoText = TextSource.GetText("Label_Item_SignatureCompleted");
                        break;
                }

                // For Email, for example, the result is the mail-completed text, a newline, then
                // the click-to-preview text, giving two lines.
                return $"{infoText}\n{TextSource.GetText("Label_Item_ClickToPreview")}";
            }
        }

        public ICommand SignatureCaptureCommand => _signatureCaptureCommand;

        public ICommand SignatureClearCommand => _signatureClearCommand;

        public ICommand TakePhotoCommand => _takePhotoCommand;

        public ICommand PreviewCommand => _previewCommand;

        public ICommand SolveDirectionCommand => _solveDirectionCommand;

        public ICommand ShowAcceptanceTermsCommand => _showAcceptanceTermsCommand;

        public ICommand AddIncidentCommand => _addIncidentCommand;

        #endregion // Public Properties
    
        #region Constructors

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Constructor. </summary>
        ///
        /// <param name="parent">               Target view model. </param>
        /// <param name="signatureType">        Type of service signature. </param>
        /// <param name="usualSentences">       Usual sentences that you can add to the signature comments. </param>
        /// <param name="calledFromIncidentAssign"> True if called from an incident assignment. </param>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public SignatureTypeViewModel(SignatureViewModel parent, SignatureTypeBaseClass signatureType, 
                                      IEnumerable<string> usualSentences, bool calledFromIncidentAssign) : base (parent)
        {
            _signatureType = signatureType;
            // Opening from an incident assignment turns point/corner selection off; any other
            // entry leaves it on.
            _allowPointCornerSelection = !calledFromIncidentAssign;

            _signatureCaptureCommand = new MvxCommand(OnSignatureCapture);
            _takePhotoCommand = new MvxCommand(OnTakePhoto);
            // The acceptance-terms command is enabled only while CanShowAcceptanceTerms, which
            // reads the signature type's ShowAcceptanceTerms, returns true.
            _showAcceptanceTermsCommand = new MvxCommand(OnShowAcceptanceTerms, CanShowAcceptanceTerms);
            _signatureClearCommand = new MvxCommand(OnSignatureClear);
            _previewCommand = new MvxCommand(OnPreview);
            _solveDirectionCommand = new MvxCommand(OnSolveDirection);
            // The only command that takes a parameter: the checklist item the incident is added
            // for.
            _addIncidentCommand = new MvxCommand<CheckListItemModel>(OnAddIncidentForCheckListItem);
            
            // Each instruction of the signature type is wrapped in a CheckListItemModel that also
            // receives this view model.
            _instructions.SafeAddRange(signatureType.Instructions.Select(i => new CheckListItemModel(i, this)));
            // Must run after _instructions is filled, because both filtered lists select from it
            // rather than from the signature type.
            _afterDniInstructions.SafeAddRange(_instructions.Where(i => i.Type == CheckListItemTypeEnum.AfterDNI));
            _afterSignatureInstructions.SafeAddRange(_instructions.Where(i => i.Type == CheckListItemTypeEnum.AfterCAPTURECustomer));

            // Copies the caller's sentences into a new collection, so later edits here do not
            // touch the caller's sequence; a null sequence makes the ObservableCollection
            // constructor throw.
            UsualSentences = new ObservableCollection<string>(usualSentences);

            // Weak subscriptions keep the signer and the signature type from holding this view
            // model alive through their change events.
            SignatureType.Signer.WeakSubscribe(OnSignerPropertyChanged);
            SignatureType.WeakSubscribe(OnSignatureTypePropertyChanged);
        }

        #endregion Constructors

        #region Events handlers

        /// <summary>
        /// Only the point/corner selection and the label code or phone number properties lead to a
        /// parent refresh; other property names are ignored.
        /// </summary>
        private void OnSignatureTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs the check on a thread-pool task, so the code that raised the event continues
            // without waiting for the parent.
            _ = Task.Run(() =>
            {
                // A new point/corner selection can change which context commands the parent
                // offers.
                if(e.PropertyName == nameof(SignatureType.SelectedPointCorner))
                {
                    Parent.UpdateAvailableContextCommandsAsync();
                }

                // The names come from CitiboxSignatureType, but only the property-name string is
                // compared. Any signature type raising LabelCode or SelectedPhoneNumber therefore
                // triggers the refresh too.
                if(e.PropertyName == nameof(Presentation.Logic.Views.Signature.SignatureTypes.CitiboxSignatureType.LabelCode) || e.PropertyName == nameof(Presentation.Logic.Views.Signature.SignatureTypes.CitiboxSignatureType.SelectedPhoneNumber))
                {
                    Parent.UpdateAvailableContextCommandsAsync();
                }
            });
        }

        private void OnSignerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _ = Task.Run(() =>
            {
                // Only the signer's name, email, selected signer type or id cause a refresh; any
                // other signer property is ignored.
                if (e.PropertyName == nameof(SignatureType.Signer.Name) || e.PropertyName == nameof(SignatureType.Signer.Email) || 
                    e.PropertyName == nameof(SignatureType.Signer.SelectedSignerType) || e.PropertyName == nameof(SignatureType.Signer.SignerId))
                {
                    Parent.UpdateAvailableContextCommandsAsync();
                }
            });
        }

        #endregion Events handlers

        #region Public Methods

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Sets a satisfaction level. </summary>
        ///
        /// <param name="satisfactionLevel">    Satisfaction level. </param>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public void SetSatisfactionLevel(string satisfactionLevel)
        {
            // The presentation receives the level as a string. Satisfaction reads the
            // presentation's ServiceSatisfaction back, so it is re-raised afterwards.
            TypedPresentation.SetSatisfaction(satisfactionLevel);
            RaisePropertyChanged(() => Satisfaction);
        }

        #endregion Public Methods

        #region Private Methods

        private async void OnSignatureCapture()
        {
            // Changes on the signature presentation are accepted first, and only then does the
            // capture page open, with the parent's mode as its parameter.
            await TypedPresentation.AcceptChangesAsync();
            await NavigateAsync<SignatureCaptureViewModel, SignatureCaptureParameters>(
                        new SignatureCaptureParameters() { Mode = Parent.Mode});
        }

        private void OnSignatureClear()
        {
            // The parent performs the clear. This view model only re-raises the three has-stream
            // flags, so bound views see that no image is held any more.
            Parent.ClearSignature();

            RaisePropertyChanged(() => HasSignatureStream);
            RaisePropertyChanged(() => HasPhotoStream);
            RaisePropertyChanged(() => HasStream);
        }

        /// <summary>
        /// Besides the DependsOn link to the parent's SignatureStream, this is called directly
        /// after a photo is stored.
        /// </summary>
        [DependsOn("Parent.SignatureStream", false)]
        public void RaiseSignatureStreamPropertyChanged()
        {
            // Only the stream pair for the active mode is re-raised. HasStream follows whichever
            // mode UsePhoto selects, so it is raised in both branches.
            if (SignatureType.UsePhoto)
            {
                RaisePropertyChanged(() => PhotoStream);
                RaisePropertyChanged(() => HasPhotoStream);
            }
            else
            {
                RaisePropertyChanged(() => SignatureStream);
                RaisePropertyChanged(() => HasSignatureStream);
            }

            RaisePropertyChanged(() => HasStream);
        }

        private async void OnTakePhoto()
        {
            try
            {
                // Caps the photo at 640 high and 480 wide and places it under TempImages;
                // OnPhotoStream deletes that file again.
                var options = new StoreCameraOptions
                {
                    MaxHeight = 640,
                    MaxWidth = 480,
                    Directory = "TempImages"
                };

                // The result arrives through one of three callbacks, OnPhotoStream,
                // OnPhotoCanceled or OnPhotoError, not as a return value. Only exceptions raised
                // while starting the capture reach the catch below.
                await MediaPicker.TakePhotoAsync(OnPhotoStream, OnPhotoCanceled, OnPhotoError, options);
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception);
            }
        }

        private async void OnPhotoStream(TakePhotoResult result)
        {
            // The photo path is logged before the try, so it is recorded even if storing the photo
            // then fails.
            await LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

            try
            {
                // The as cast gives null when the picker's stream is not a MemoryStream.
                var memStream = result.PhotoStream as MemoryStream;

                // The photo is stored only when the parent finds it not empty and a stream came
                // back. After storing, the stream properties are refreshed and the parent is told
                // which capture type took the photo.
                if (!await Parent.CheckPhotoIsEmptyAsync(memStream, result.PhotoPath) && result.PhotoStream != null)
                {
                    await TypedPresentation.AddSignatureAsync(memStream);
                    RaiseSignatureStreamPropertyChanged();
                    await Parent.OnSignatureTypePhotoTakenAsync(SignatureType.SignatureType);
                }
                // The temporary file is deleted whether or not the photo was kept, but only if
                // nothing above threw.
                await StorageManager.DeleteFileAsync(result.PhotoPath);
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception);
            }
        }

        private void OnPhotoError(Exception ex)
        {
            #pragma warning disable CS4014 // No esperamos al método asíncrono. El método actual continúa su ejecución
            // Logging starts without waiting for it, and the user gets a generic try-again message
            // as a snackbar.
            LoggingManager.Instance.ErrorAsync(ex);
            #pragma warning restore CS4014 // No esperamos al método asíncrono. El método actual continúa su ejecución
            PublishErrorNotificationAsync(TextSource.GetText("Message_Error_UnexpectedTryAgain"), NotificationModeEnum.SnackBar, "DEFAULT");
        }

        private void OnPhotoCanceled()
        {
            #pragma warning disable CS4014 // No esperamos al método asíncrono. El método actual continúa su ejecución
            // Cancelling only writes a log entry; no state changes and no message is shown.
            LoggingManager.Instance.InfoAsync("Capture photo was canceled");
            #pragma warning restore CS4014 // No esperamos al método asíncrono. El método actual continúa su ejecución
        }

        private void OnPreview()
        {
            // The navigation task is discarded, so the command returns at once while navigation
            // proceeds.
            _ = NavigateAsync<ExecutionSignaturesPreviewsViewModel>();
        }

        private void OnSolveDirection()
        {
            // Collects the number of the parent service of each service execution whose parent has
            // no GPS location. For example, three executions with one lacking GPS yield a single
            // number.
            var incoherentAddressesServices = from a in CurrentExecution.Instance.Execution.ServicesExecution
                                              where !a.Value.Parent.HasGpsLocation
                                              select a.Value.Parent.Number;

            // The numbers are serialized into one JSON array string, because the solve-directions
            // page takes them as a string parameter.
            var servicesIdsJson = JsonConverter.SerializeObject(incoherentAddressesServices);
            
            // NavigateFromSignature tells the solve-directions page it was opened from this
            // signature flow.
            NavigateAsync<SolveDirectionsViewModel, SolveDirectionsParameters>(new SolveDirectionsParameters() { ServicesIds = servicesIdsJson, NavigateFromSignature = true });
        }

        private bool CanShowAcceptanceTerms()
        {
            // Drives CanExecute of the acceptance-terms command; false disables it.
            return SignatureType.ShowAcceptanceTerms;
        }

        private void OnShowAcceptanceTerms()
        {
            // The parent's rotated-display flag is set before the terms page opens.
            Parent.SetDisplayRotatedValue(true);
            NavigateAsync<AcceptanceTermsViewModel>();
        }

        #endregion // Private Methods

        #region IAssitantsViewModel

        public Task IsSelectedChangedAsync(int id, bool isSelected)
        {
            // Any checklist selection change, whatever its id or new state, makes the parent
            // recompute its context commands. The returned task is already completed.
            Parent.UpdateAvailableContextCommandsAsync();
            return Task.FromResult(true);
        }

        #endregion

        #region Methods for UITesting purposses

        /// <summary>
        /// Runs a capture through the app-photo capture engine with the given bytes and two null
        /// arguments; the result arrives in UITestOnPhotoStream.
        /// </summary>
        public void UITestOnTakePhoto(byte[] iconBytes)
        {
            try
            {
                // Take photo with App Engine
                var captureEngine = CaptureEngineFactory.GetCaptureEngine(AssistantCaptureAppEnum.AppPhoto);

                captureEngine.UITestCapture(UITestOnPhotoStream, iconBytes, null, null);
            }
            catch (Exception exception)
            {
                // A failure to get the engine or to start the capture is only logged, without
                // waiting for the log call.
                LoggingManager.Instance.ErrorAsync(exception);
            }
        }
        
        private async void UITestOnPhotoStream(CaptureEngineResult result)
        {
            await LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

            try
            {
                // Unlike OnPhotoStream, no emptiness check is made and no file is deleted; the
                // thumbnail stream is stored whenever one is present.
                if (result.ThumbnailStream != null)
                {
                    // The thumbnail, not a full photo stream, becomes the stored signature image.
                    await TypedPresentation.AddSignatureAsync(result.ThumbnailStream as MemoryStream);
                    RaiseSignatureStreamPropertyChanged();
                    await Parent.OnSignatureTypePhotoTakenAsync(SignatureType.SignatureType);
                }
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception);
            }
        }
        #endregion // Methods for UITesting purposses
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>    Signature view model  navigation. </summary>
    /////////////////////////////////////////////////////////////////////////////////////////////////

    public class SignatureViewModelNavigation
    {

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the mode. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public Mobile.Presentation.Logic.Common.InitializeModeEnum Mode { get; set; }

        public bool CalledFromIncidentAssign { get; set; }
        public string IncidentName { get; set; }

        public bool AllowSignature { get; set; }
        public bool AllowStampPhoto { get; set; }

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Default constructor. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////
        public SignatureViewModelNavigation()
        {
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Custom constructor. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////
        public SignatureViewModelNavigation(Mobile.Presentation.Logic.Common.InitializeModeEnum mode, bool calledFromIncidentAssign = false, string incidentName = "", bool allowSignature = false, bool allowStampPhoto = false)
        {
            // With the optional parameters left out, this is a non-incident navigation with an
            // empty incident name and with signature and stamp photo both disallowed.
            Mode = mode;
            CalledFromIncidentAssign = calledFromIncidentAssign;
            IncidentName = incidentName;
            AllowSignature = allowSignature;
            AllowStampPhoto = allowStampPhoto;
        }
    }
}
