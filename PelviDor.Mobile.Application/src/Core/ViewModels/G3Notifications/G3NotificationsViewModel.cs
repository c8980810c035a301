/*
 * Shows one incoming notification, lets the user sign or photograph it, and reports the outcome as
 * a G3NotificationResponse operation. The content arrives through Prepare, ReloadFromBundle or
 * OnNewNotificationArrivedAsync. InitializeViewAsync then sorts its controls into a separate
 * signature pad, a separate capture item and the remaining detail rows, and sets the
 * HasSign/HasPhotoCapture mode flags. UpdateAvailableContextCommands and ProcessOptionAsync read
 * those flags to decide which menu options are active and what confirm does. The photo path fills
 * PhotoResult through media picker callbacks and is saved by SavePhotoCaptureAsync, while the
 * signature path is saved and reported in SetSignatureStreamAsync. The cancel/back question
 * reports "cancel", and each reporting method then navigates to MainViewModel in default mode.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.NotificationDetailItems;
using PelviDor.Mobile.Application.Core.Services.Notifications;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.ViewModels.Preview;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
#pragma warning disable SA1600 // Elements should be documented
#pragma warning disable CA1307 // Specify StringComparison for clarity

namespace PelviDor.Mobile.Application.Core.ViewModels.G3Notifications
{
    /// <summary>
    /// Notification view model.
    /// </summary>
    public class G3NotificationsViewModel : PelviDorViewModel, IMvxViewModel<NotificationsParameters>
    {
        /// <summary>
        /// These values are written into the Capture field of reported models. TYPE_IMAGE is also
        /// compared with the lower-cased capturetype to choose camera size limits and the isImage
        /// save flag.
        /// </summary>
        private const string TYPE_IMAGE = "image";
        private const string TYPE_DOCUMENT = "document";
        /// <summary>
        /// Every reporting method reads captureID and capturetype from this content, so it must be
        /// set before any command or option runs.
        /// </summary>
        private NotificationContent _notificationContent;
        /// <summary>
        /// Raw JSON of the content, kept only so it can be written to and read back from the state
        /// bundle.
        /// </summary>
        private string _contentString;
        private bool _hasSign;
        private bool _hasPhotoCapture;
        private string _title;
        private string _pageSubTitle;
        private List<NotificationDetailItem> _detailItems;
        private NotificationDetailItemSignaturePad _detailItemSignaturePad;
        private NotificationDetailItemCaptureImage _detailItemCaptureImage;
        private string _photoErrorMessage;
        /// <summary>
        /// Latest result from the media picker; null means no photo is held. SavePhotoCaptureAsync
        /// reads its PhotoStream, and the preview reads its thumbnail.
        /// </summary>
        private TakePhotoResult photoResult;
        /// <summary>
        /// Created lazily by the first SetSignatureStreamAsync call and reused afterwards, with
        /// only its stream replaced.
        /// </summary>
        private SignatureStream _signatureImage;
        /// <summary>
        /// Filled on first access of MediaPicker from the MvvmCross IoC container.
        /// </summary>
        private IMediaPicker _mediaPicker;

        /// <summary>
        /// Gets or sets a value indicating whether has signature.
        /// </summary>
        public bool HasSign
        {
            get => _hasSign;
            set
            {
                // Like the other bindable setters here, this raises PropertyChanged only when the
                // value actually differs, so repeated resets in InitializeViewAsync cost nothing.
                if (_hasSign != value)
                {
                    _hasSign = value;
                    RaisePropertyChanged(() => HasSign);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether has photoCapture.
        /// </summary>
        public bool HasPhotoCapture
        {
            get => _hasPhotoCapture;
            set
            {
                if (_hasPhotoCapture != value)
                {
                    _hasPhotoCapture = value;
                    RaisePropertyChanged(() => HasPhotoCapture);
                }
            }
        }

        /// <summary>
        /// Gets or sets notification view model title.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// Gets or sets notification page subTitle.
        /// </summary>
        public string PageSubTitle
        {
            get => _pageSubTitle;
            set
            {
                if (_pageSubTitle != value)
                {
                    _pageSubTitle = value;
                    RaisePropertyChanged(() => PageSubTitle);
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of detail items.
        /// </summary>
        public List<NotificationDetailItem> DetailItems
        {
            get => _detailItems;
            set
            {
                // The comparison is by reference, so changing items inside the same list raises
                // nothing; InitializeViewAsync raises DetailItems itself for that reason.
                if (_detailItems != value)
                {
                    _detailItems = value;
                    RaisePropertyChanged(() => DetailItems);
                }
            }
        }

        /// <summary>
        /// Gets or sets signature pad detail items.
        /// </summary>
        public NotificationDetailItemSignaturePad DetailItemSignaturePad
        {
            get => _detailItemSignaturePad;
            set
            {
                if (_detailItemSignaturePad != value)
                {
                    _detailItemSignaturePad = value;
                    RaisePropertyChanged(() => DetailItemSignaturePad);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether of signature pad is empty.
        /// </summary>
        public bool SignatureIsEmpty
        {
            // Backed by _isEmpty, which is declared further down and starts as true.
            get => _isEmpty;
            set
            {
                if (_isEmpty != value)
                {
                    _isEmpty = value;
                    RaisePropertyChanged(() => SignatureIsEmpty);
                }
            }
        }

        /// <summary>
        /// Gets or sets capture image detail items.
        /// </summary>
        public NotificationDetailItemCaptureImage DetailItemCaptureImage
        {
            get => _detailItemCaptureImage;
            set
            {
                if (_detailItemCaptureImage != value)
                {
                    _detailItemCaptureImage = value;
                    RaisePropertyChanged(() => DetailItemCaptureImage);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether capture of image is empty.
        /// </summary>
        public bool CaptureImageIsEmpty
        {
            // Backed by _captureImageIsEmpty, which starts as true; OnPhotoTaken sets it to false
            // and OnDeletePhoto sets it back.
            get => _captureImageIsEmpty;
            set
            {
                if (_captureImageIsEmpty != value)
                {
                    _captureImageIsEmpty = value;
                    RaisePropertyChanged(() => CaptureImageIsEmpty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether photo errors.
        /// </summary>
        public string PhotoErrorMessage
        {
            get => _photoErrorMessage;
            set
            {
                if (_photoErrorMessage != value)
                {
                    _photoErrorMessage = value;
                    RaisePropertyChanged(() => PhotoErrorMessage);
                }
            }
        }

        /// <summary>
        /// Gets the signature stream.
        /// </summary>
        /// <value>Stream with signature image.</value>
        public SignatureStream SignatureImage => _signatureImage;

        /// <summary>
        /// Gets or sets the capture engine to use to create a capture image.
        /// </summary>
        public ICaptureEngine CaptureEngine { get; set; }

        /// <summary>
        /// Gets an implementation to the media picker.
        /// </summary>
        public IMediaPicker MediaPicker => _mediaPicker ?? (_mediaPicker = Mvx.IoCProvider.Resolve<IMediaPicker>());

        /// <summary>
        /// Gets or sets command to show information screen.
        /// </summary>
        public ICommand ShowTermsCommand { get; set; }

        /// <summary>
        /// Gets or sets take photo command.
        /// </summary>
        public ICommand TakePhotoCommand { get; set; }

        /// <summary>
        /// Gets or sets delete photo command.
        /// </summary>
        public ICommand DeletePhotoCommand { get; set; }

        /// <summary>
        /// Gets or sets preview capture command.
        /// </summary>
        public ICommand PreviewCaptureCommand { get; set; }

        /// <summary>
        /// Starts true so that, in signature mode, clean and confirm are inactive for an untouched
        /// pad.
        /// </summary>
        private bool _isEmpty = true;

        /// <summary>
        /// Starts true so confirm stays inactive in photo mode until OnPhotoTaken has stored a
        /// result.
        /// </summary>
        private bool _captureImageIsEmpty = true;

        /// <summary>
        /// Gets or sets photo capture result.
        /// </summary>
        public TakePhotoResult PhotoResult
        {
            get => photoResult;
            set
            {
                if (photoResult != value)
                {
                    photoResult = value;
                    RaisePropertyChanged(() => PhotoResult);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="G3NotificationsViewModel"/> class.
        /// </summary>
        /// <param name="servicesFacade">Services facade.</param>
        public G3NotificationsViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // The commands are created once here; InitializeViewAsync hands ShowTermsCommand to
            // the contract-terms item, so it must exist before Initialize runs.
            ShowTermsCommand = new MvxCommand(OnShowTerms);
            TakePhotoCommand = new MvxCommand(OnTakePhoto);
            DeletePhotoCommand = new MvxCommand(OnDeletePhoto);
            PreviewCaptureCommand = new MvxCommand(OnPreviewPhotoCapture);
        }

        /// <summary>
        /// Save view model state to mvx bundle.
        /// </summary>
        /// <param name="bundle">Bundle where state will be saved.</param>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // The key must match the one read in ReloadFromBundle; only the raw content string is
            // stored, not the flags, photo or signature.
            bundle.Data.Add("NotificationContent", _contentString);
            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// Reload view model state from mvx bundle.
        /// </summary>
        /// <param name="state">Bundle where state was saved.</param>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // The content is saved as its raw JSON string, so after a reload it is rebuilt by
            // deserializing that string. Both _contentString and _notificationContent are
            // restored here.
            _contentString = state.GetValue("NotificationContent", string.Empty);
            // A missing key yields string.Empty, which Json.NET deserializes to null, so
            // Initialize then skips building the view.
            _notificationContent = JsonConvert.DeserializeObject<NotificationContent>(_contentString);
        }

        /// <summary>
        /// Prepare initialization.
        /// </summary>
        /// <param name="parameter">Initializer parameter.</param>
        public void Prepare(NotificationsParameters parameter)
        {
            // MvvmCross calls Prepare before Initialize. The typed content drives the screen, and
            // the raw string is kept only for the bundle.
            _notificationContent = parameter.NotificationContent;
            _contentString = parameter.Content;
        }

        /// <summary>
        /// Initialize view model based from navigation parameter.
        /// </summary>
        /// <returns>A task that completes when the view model is initialized.</returns>
        public override async Task Initialize()
        {
            await base.Initialize();
            // With no content only the base initialization runs; DetailItems stays unset and no
            // mode flag is raised.
            if (_notificationContent != null)
            {
                await InitializeViewAsync();
            }
        }

        private async Task InitializeViewAsync()
        {
            try
            {
                // Every flag and item is reset first, so a rebuild for a newly arrived
                // notification does not inherit the previous signature or photo mode.
                PhotoResult = null;
                SignatureIsEmpty = true;
                CaptureImageIsEmpty = true;
                HasSign = false;
                HasPhotoCapture = false;
                DetailItemCaptureImage = null;
                DetailItemSignaturePad = null;

                // The old list is the previous content's controls list, so this empties it as
                // well; on the first run the list is null and the call is skipped.
                DetailItems?.Clear();
                // The lower-case member names are the JSON field names of the notification
                // content.
                Title = _notificationContent.screentitle;
                PageSubTitle = _notificationContent.screensubtitle;
                // From here on DetailItems is the same list object as
                // _notificationContent.controls. The Remove calls below therefore change the
                // content's own controls too. The view is told of the list once they are done (its
                // rows read the list and the terms' command as they are bound).
                _detailItems = _notificationContent.controls;

                // Manage all the possible controls
                if (DetailItems.Any(a => a.Type == NotificationDetailItemTypeEnum.ContractTerms))
                {
                    ((NotificationDetailItemContractTerms)DetailItems.First(a => a.Type == NotificationDetailItemTypeEnum.ContractTerms)).ShowTermsCommand = ShowTermsCommand;
                    // Only the first contract-terms item receives the command, and it stays in
                    // DetailItems so it is rendered as an ordinary row; the resets below repeat
                    // the initial values.
                    SignatureIsEmpty = true;
                    HasPhotoCapture = false;
                    CaptureImageIsEmpty = true;
                    PhotoResult = null;
                }

                // Only the first signature pad is used. It is removed from the rows because the
                // view binds it separately through DetailItemSignaturePad, and its OnSetValue hook
                // refreshes the menu.
                if (DetailItems.Any(a => a.Type == NotificationDetailItemTypeEnum.SignaturePad))
                {
                    DetailItemSignaturePad = (NotificationDetailItemSignaturePad)DetailItems.First(a => a.Type == NotificationDetailItemTypeEnum.SignaturePad);
                    DetailItemSignaturePad.OnSetValue = OnDetailItemSignatureValueChange;
                    DetailItems.Remove(DetailItemSignaturePad);
                    HasSign = true;
                    SignatureIsEmpty = true;

                    HasPhotoCapture = false;
                    CaptureImageIsEmpty = true;
                    DetailItemCaptureImage = null;
                    PhotoResult = null;
                }

                // This check runs after the signature check and clears DetailItemSignaturePad and
                // HasSign, so photo mode wins when both exist. Example: controls [terms,
                // signature, capture, list] leave rows [terms, list] with HasPhotoCapture true and
                // HasSign false, and the signature pad is gone from the rows.
                if (DetailItems.Any(a => a.Type == NotificationDetailItemTypeEnum.CaptureImage))
                {
                    DetailItemCaptureImage = (NotificationDetailItemCaptureImage)DetailItems.First(a => a.Type == NotificationDetailItemTypeEnum.CaptureImage);
                    DetailItemCaptureImage.OnSetValue = OnDetailItemCaptureImageValueChange;
                    DetailItems.Remove(DetailItemCaptureImage);

                    DetailItemSignaturePad = null;
                    HasPhotoCapture = true;
                    CaptureImageIsEmpty = true;
                    HasSign = false;
                    SignatureIsEmpty = true;
                    PhotoErrorMessage = "Error";
                    PhotoResult = null;
                }

                // This raise is needed because _detailItems was assigned directly and the list was
                // then changed in place, so the setter never raised.
                await RaisePropertyChanged(() => DetailItems);

                // The menu is recomputed for whichever mode was just chosen.
                await UpdateAvailableContextCommandsAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Create provided context commands.
        /// </summary>
        /// <returns>Resolved option list with provided context commands.</returns>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // CLEAN is bound to ProcessOptionCommand, and cancel and confirm are added after it;
            // whether each one is active is decided later in UpdateAvailableContextCommands.
            IList<IOption> providedContextCommands = base.CreateProvidedContextCommands();
            providedContextCommands.Add(
                new OptionExtended(
                    Constants.OPTIONBASE_CLEAN,
                    TextSource.GetText(Constants.OPTIONBASE_CLEAN.ResourceKey),
                    ProcessOptionCommand));
            providedContextCommands.Add(OPTION_CANCEL);
            providedContextCommands.Add(OPTION_CONFIRM);
            return providedContextCommands;
        }

        /// <summary>
        /// Update the list of available context commands based on the current state of the view model.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // In signature mode, clean and confirm both need the menu hidden and a non-empty
            // signature. In photo mode clean is never active and confirm needs a photo. With
            // neither, both are inactive. Example: a photo was taken and the menu is hidden, so
            // CaptureImageIsEmpty is false and confirm becomes active.
            if (DetailItemSignaturePad != null)
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CLEAN", o => o.IsActive = !IsMenuOptionsVisible && !SignatureIsEmpty);
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o => o.IsActive = !IsMenuOptionsVisible && !SignatureIsEmpty);
            }
            else if (HasPhotoCapture)
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CLEAN", o => o.IsActive = IsMenuOptionsVisible ? false : false);
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o => o.IsActive = !IsMenuOptionsVisible && !CaptureImageIsEmpty);
            }
            else
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CLEAN", o => o.IsActive = IsMenuOptionsVisible ? false : false);
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o => o.IsActive = IsMenuOptionsVisible ? false : false);
            }
        }

        /// <summary>
        /// Process option.
        /// </summary>
        /// <param name="selectedOption">Selected option.</param>
        /// <returns>Returns true in case of option is placed in available context options, otherwise false.</returns>
        public async override Task<bool> ProcessOptionAsync(string selectedOption)
        {
            // Every id, handled or not, ends in the base ProcessOptionAsync, whose result is
            // returned.
            switch (selectedOption)
            {
                case "MENUITEMID_CLEAN":
                    // A message is published so the view can wipe the pad, then the flag is reset
                    // and the menu refreshed, which deactivates clean and confirm.
                    await NotificationManager.PublishAsync(new NotificationCleanSignatureMessage(this));
                    SignatureIsEmpty = true;
                    await UpdateAvailableContextCommandsAsync();
                    break;
                case "MENUITEMID_CANCEL":
                    // Cancel shares the confirmation flow used by the back gesture.
                    await OncloseAsync();
                    break;
                case "MENUITEMID_CONFIRM":
                    // No signature image is saved or reported here; signature reporting is done in
                    // SetSignatureStreamAsync, which receives the stream.
                    if (HasSign)
                    {
                        await NotificationManager.PublishAsync(new NotificationSaveSignatureStreamMessage(this));
                    }

                    // The photo is saved only when one exists; in photo mode confirm can only be
                    // active in that state anyway.
                    if (HasPhotoCapture && !CaptureImageIsEmpty)
                    {
                        await SavePhotoCaptureAsync();
                    }

                    // This runs after the publish and any photo save have been awaited.
                    CloseAndRemoveContext(this);
                    break;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        /// <summary>
        /// Process physical back gesture.
        /// </summary>
        protected async override void OnBack()
        {
            // The back gesture asks the same lose-changes question as the cancel option.
            await OncloseAsync();
        }

        private async Task OncloseAsync()
        {
            var question = TextSource.GetText("Message_Question_ConfirmLooseChanges");
            // A null result or any answer other than Yes leaves the screen open and reports
            // nothing.
            var result = await NotificationManager.PublishGenericQuestionNotificationAsync(question, NotificationTwoWayAnswersGroupEnum.Yes_No, "DEFAULT");
            if (result != null && result.Answer == NotificationTwoWayAnswersEnum.YesOption)
            {
                // Capture is "" when there is no capture item, otherwise "document" or "image"
                // from the item's Capture value. Example: an item with Capture = Document gives
                // "document".
                MobileOperationRequestedCaptureModel mobileOperationRequestedCaptureModel = new MobileOperationRequestedCaptureModel
                {
                    CaptureID = _notificationContent.captureID,
                    CaptureType = _notificationContent.capturetype,
                    Capture = DetailItemCaptureImage == null ? "" : DetailItemCaptureImage.Capture == NotificationCaptureImageTypeEnum.Document ? TYPE_DOCUMENT : TYPE_IMAGE,
                    Status = "cancel",
                };

                // The cancel report is sent before navigating away, so the operation is queued
                // while the content is still at hand.
                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.G3NotificationResponse, mobileOperationRequestedCaptureModel);

                await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters
                {
                    NavigationParameters = new MainViewModelNavigationParameters
                    {
                        Mode = InitializeModeEnum.Default,
                    },
                });
            }
        }

        /// <summary>
        /// React to new notification.
        /// </summary>
        /// <param name="content">Notification content that arrived.</param>
        public async Task OnNewNotificationArrivedAsync(NotificationContent content)
        {
            // The content is replaced and the view rebuilt, then a clean message is published so a
            // signature drawn for the previous notification is wiped.
            _notificationContent = content;
            await InitializeViewAsync();
            await NotificationManager.PublishAsync(new NotificationCleanSignatureMessage(this));
        }

        /// <summary>
        /// Show acceptance terms.
        /// </summary>
        private void OnShowTerms()
        {
            // MvxCommand takes a synchronous action here, so the navigation task is started and
            // not awaited.
            this.NavigateAsync<AcceptanceTermsViewModel>();
        }

        /// <summary>
        /// Set signature stream.
        /// </summary>
        /// <param name="signatureStream">Stream of image of signature.</param>
        public async Task SetSignatureStreamAsync(MemoryStream signatureStream)
        {
            // The wrapper is created on the first call; later calls only replace its stream.
            if (SignatureImage == null)
            {
                _signatureImage = new SignatureStream(null);
            }

            SignatureImage.UpdateStream(signatureStream);

            // The file name is the captureID plus ".jpg"; SavePhotoCaptureAsync builds the same
            // name for photos.
            var fileName = $"{_notificationContent.captureID}.jpg";
            string satisfaction = string.Empty;
            // Satisfaction is the selected value of the first List control, or empty when there is
            // no such control or nothing is selected.
            var controlSatisfaction = (NotificationDetailItemList)DetailItems.FirstOrDefault(a => a.Type == NotificationDetailItemTypeEnum.List);
            if (controlSatisfaction != null && controlSatisfaction.SelectedOption != null)
            {
                satisfaction = controlSatisfaction.SelectedOption.Value;
            }

            // noOffers defaults to true when there is no Bool control, and it is reported as
            // "True" or "False" through bool.ToString.
            var noOffers = true;
            var controlOffers = (NotificationDetailItemBool)DetailItems.FirstOrDefault(a => a.Type == NotificationDetailItemTypeEnum.Bool);
            if (controlOffers != null)
            {
                noOffers = controlOffers.Value;
            }

            // new Guid requires captureID to be a GUID string, otherwise it throws a
            // FormatException before anything is saved or reported.
            var saveResult = await ServiceImages.SaveNotificationSignatureImageAsync(fileName, signatureStream, new Guid(_notificationContent.captureID));
            // Both branches send the same fields; only Status differs, "finished" on a successful
            // save and "cancel" otherwise.
            if (saveResult == ImageSaveEnum.Success)
            {
                MobileOperationRequestedCaptureModel mobileOperationRequestedCaptureModel = new MobileOperationRequestedCaptureModel
                {
                    CaptureID = _notificationContent.captureID,
                    CaptureType = _notificationContent.capturetype,
                    Status = "finished",
                    ServiceSatisfaction = satisfaction,
                    NoOffers = noOffers.ToString(),
                    SignImage = fileName,
                };

                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.G3NotificationResponse, mobileOperationRequestedCaptureModel);
            }
            else
            {
                MobileOperationRequestedCaptureModel mobileOperationRequestedCaptureModel = new MobileOperationRequestedCaptureModel
                {
                    CaptureID = _notificationContent.captureID,
                    CaptureType = _notificationContent.capturetype,
                    Status = "cancel",
                    ServiceSatisfaction = satisfaction,
                    NoOffers = noOffers.ToString(),
                    SignImage = fileName,
                };

                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.G3NotificationResponse, mobileOperationRequestedCaptureModel);
            }

            // The screen navigates to the main view whatever the save result was.
            await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters
            {
                NavigationParameters = new MainViewModelNavigationParameters
                {
                    Mode = InitializeModeEnum.Default,
                },
            });
        }

        /// <summary>
        /// The detail item signature value change
        /// </summary>
        [DependsOn(nameof(SignatureIsEmpty))]
        private void OnDetailItemSignatureValueChange() => UpdateAvailableContextCommandsAsync();

        /// <summary>
        /// The detail item image value change.
        /// </summary>
        [DependsOn(nameof(CaptureImageIsEmpty))]
        private void OnDetailItemCaptureImageValueChange() => UpdateAvailableContextCommandsAsync();

        /// <summary>
        /// On TakePhoto command.
        /// </summary>
        protected void OnTakePhoto()
        {
            // The engine passed along is whatever the view has set on CaptureEngine.
            TakePhoto(CaptureEngine);
        }

        /// <summary>
        /// Take picture.
        /// </summary>
        /// <param name="captureEngine">The engine that will be used to create a capture image.</param>
        public async void TakePhoto(ICaptureEngine captureEngine)
        {
            try
            {
                StoreCameraOptions storeCameraOptions = null;
                // The comparison ignores case, so a capturetype of "Image" also gets the 640x480
                // limits. Any other type, such as a document, sets no size limits.
                if (_notificationContent.capturetype.ToLower() == TYPE_IMAGE)
                {
                    storeCameraOptions = new StoreCameraOptions
                    {
                        MaxHeight = 640,
                        MaxWidth = 480,
                        PercentQuality = 100,
                        Directory = "TempImages",
                        CreateThumbnail = true,
                        ReturnImageStream = true,
                    };
                }
                else
                {
                    storeCameraOptions = new StoreCameraOptions
                    {
                        PercentQuality = 100,
                        Directory = "TempImages",
                        CreateThumbnail = true,
                        ReturnImageStream = true,
                    };
                }

                // The picker reports through three callbacks: OnPhotoTaken on success,
                // OnCaptureCancelled and OnCaptureError.
                await MediaPicker.TakePhotoAsync(OnPhotoTaken, OnCaptureCancelled, OnCaptureError, storeCameraOptions);
            }
            catch (Exception ex)
            {
                // Exceptions raised while building the options or launching the picker are logged
                // and not rethrown, and PhotoResult is left as it was.
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// On picture taken.
        /// </summary>
        /// <param name="obj">Resulted photo object.</param>
        private void OnPhotoTaken(TakePhotoResult obj)
        {
            // The path is logged before the try block, so obj is expected to be non-null here.
            LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", obj.PhotoPath);
            try
            {
                // The photo is stored before the empty flag is cleared, so the refreshed menu sees
                // both and can activate confirm.
                PhotoResult = obj;
                CaptureImageIsEmpty = false;
                UpdateAvailableContextCommandsAsync();
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// OnCaptureError.
        /// </summary>
        /// <param name="obj">Error Exception from Media Picker.</param>
        private void OnCaptureError(Exception obj)
        {
            // The logging and the user message run on a background task. The user sees a generic
            // try-again message through a delayed publish.
            Task.Run(async () =>
            {
                PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => $"{GetType().Name}.OnCaptureError - {obj.ToString()}");
                await LoggingManager.Instance.ErrorAsync(obj, $"{GetType().Name}.OnCaptureError");
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Message_Error_UnexpectedTryAgain")));
            });
        }

        /// <summary>
        /// On Capture cancelled.
        /// </summary>
        private void OnCaptureCancelled()
        {
            // Cancelling only logs, so any photo taken earlier stays in PhotoResult.
            PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => $"{GetType().Name}.OnCaptureCancelled");
            LoggingManager.Instance.InfoAsync("Capture photo was canceled");
        }

        /// <summary>
        /// On Preview photo capture.
        /// </summary>
        private void OnPreviewPhotoCapture()
        {
            // The preview opens only when a thumbnail stream exists; both camera option sets
            // request thumbnails.
            if (PhotoResult != null && PhotoResult.HasThumbnailStream)
            {
                this.NavigateAsync<NotificationPhotoPreviewViewModel, NotificationPhotoPreviewParameters>(new NotificationPhotoPreviewParameters
                {
                    PhotoContent = PhotoResult.ThumbnailStream,
                });
            }
        }

        /// <summary>
        /// On Delete photo.
        /// </summary>
        private void OnDeletePhoto()
        {
            // The screen returns to the no-photo state, and the menu refresh deactivates confirm.
            PhotoResult = null;
            CaptureImageIsEmpty = true;
            UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Save the captured photo and report the capture result.
        /// </summary>
        private async Task SavePhotoCaptureAsync()
        {
            // isImage comes from capturetype, while the reported Capture value comes from the
            // capture item's enum; the two are read from separate sources.
            var fileName = $"{_notificationContent.captureID}.jpg";
            var isImage = _notificationContent.capturetype.ToLower() == TYPE_IMAGE;
            // PhotoResult must be non-null here; ProcessOptionAsync calls this only when
            // CaptureImageIsEmpty is false, which OnPhotoTaken sets together with PhotoResult.
            // DetailItemCaptureImage is read below and is set whenever HasPhotoCapture is true.
            var saveResult = await ServiceImages.SaveNotificationPhotoImageAsync(fileName, PhotoResult.PhotoStream, new Guid(_notificationContent.captureID), isImage);
            // Both branches report the same fields; only Status differs, "finished" when the image
            // was saved and "cancel" when it was not.
            if (saveResult == ImageSaveEnum.Success)
            {
                MobileOperationRequestedCaptureModel mobileOperationRequestedCaptureModel = new MobileOperationRequestedCaptureModel
                {
                    CaptureID = _notificationContent.captureID,
                    CaptureType = _notificationContent.capturetype,
                    Status = "finished",
                    ImageName = fileName,
                    Capture = DetailItemCaptureImage.Capture == NotificationCaptureImageTypeEnum.Document ? TYPE_DOCUMENT : TYPE_IMAGE,
                };

                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.G3NotificationResponse, mobileOperationRequestedCaptureModel);
            }
            else
            {
                MobileOperationRequestedCaptureModel mobileOperationRequestedCaptureModel = new MobileOperationRequestedCaptureModel
                {
                    CaptureID = _notificationContent.captureID,
                    CaptureType = _notificationContent.capturetype,
                    Status = "cancel",
                    ImageName = fileName,
                    Capture = DetailItemCaptureImage.Capture == NotificationCaptureImageTypeEnum.Document ? TYPE_DOCUMENT : TYPE_IMAGE,
                };

                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.G3NotificationResponse, mobileOperationRequestedCaptureModel);
            }

            // The screen navigates to the main view whether the save succeeded or not.
            await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters
            {
                NavigationParameters = new MainViewModelNavigationParameters
                {
                    Mode = InitializeModeEnum.Default,
                },
            });
        }
    }
}
