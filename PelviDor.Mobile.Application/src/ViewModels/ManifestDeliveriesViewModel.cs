/*
 * Builds a delivery manifest on screen: barcodes from the reader, or typed and accepted, are
 * validated, turned into service numbers and appended to Deliveries, while the user sets a date,
 * notes, a messenger and one photo. Validation and insertion run on background tasks, and new
 * deliveries are added on the main thread. UpdateAvailableContextCommands keeps the menu current,
 * with Confirm active only while CanAdvance passes. Confirming passes the timed deliveries, notes,
 * date, photo path and user id to the manifest manager, clears the photo service and returns to
 * main. Deleting selected rows records a refused operation for each one.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Photos;
using PelviDor.Mobile.Application.ViewModels.Preview;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Manifest;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Manifest;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using OPTION = PelviDor.Mobile.Presentation.Logic.Common.Constants;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class ManifestDeliveriesViewModel : PhotoBaseViewModel, IExecutionViewModel
    {
        /// <summary>
        /// Placeholder text compared against each delivery's TimeString. A delivery whose
        /// TimeString equals it counts as having no time chosen: it blocks CanAdvance and is left
        /// out when the manifest is created.
        /// </summary>
        private const String EMPTY_DATE_STRING = "HH:mm";
        private String _barcodeNumber = String.Empty;
        /// <summary>
        /// Result of the most recent ValidateBarcodeAsync call. Typed-input validation and
        /// AddDelivery both write it, so it reflects whichever barcode was checked last.
        /// </summary>
        private Boolean _barcodeValid;
        private String _errorMessage;
        private ObservableCollection<String> _usualSentences = new ObservableCollection<String>();
        private DateTime _date;
        private String _notes;
        /// <summary>
        /// Path of the single manifest photo. An empty value means no photo, which drives
        /// HasPhotoStream, CanTakePhoto and CanAdvance.
        /// </summary>
        private String _photoPath = String.Empty;
        /// <summary>
        /// Both services are resolved from the MvvmCross IoC container on first use, through the
        /// ManifestPhotoService and ManifestManager properties.
        /// </summary>
        private IManifestPhotoService _manifestPhotoService;
        private IManifestManager _manifestManager;
        private readonly ICommand _acceptBarcodeCommand;
        private readonly ICommand _deletePhotoCommand;
        private readonly ICommand _previewCaptureCommand;

        #region GETTER/SETTER

        public override string PageTitle => TextSource.GetText("Label_Page_title_ManifestDeliveries");

        public bool SingleSelection => false;
        public string BarcodeNumber
        {
            get => _barcodeNumber;
            set
            {
                if (_barcodeNumber != value)
                {
                    _barcodeNumber = value;
                    RaisePropertyChanged(() => BarcodeNumber);
                }
            }
        }

        public Boolean BarcodeValid
        {
            get => _barcodeValid;
            set
            {
                if (_barcodeValid != value)
                {
                    _barcodeValid = value;
                    RaisePropertyChanged(() => BarcodeValid);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises a change notification on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public String ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                // DateError is computed from Date, so it is notified together with Date for the
                // validation message to refresh.
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged(() => Date);
                    RaisePropertyChanged(() => DateError);
                }
            }
        }

        /// <summary>
        /// DateTime.MinValue, the default for an unset Date, maps to null, so DateError and
        /// CanAdvance treat the date as missing. Any other value is formatted day first, then
        /// month, then four-digit year.
        /// </summary>
        [DependsOn(nameof(Date))]
        public String DateString => Date == DateTime.MinValue ? null : Date.ToString("dd/MM/yyyy");

        /// <summary>
        /// Returns null while a date is set, and the shared obligatory-field message while
        /// DateString is null.
        /// </summary>
        public String DateError => !String.IsNullOrEmpty(DateString) ? null : TextSource.GetText("Message_Error_Obligatory");

        public String Notes
        {
            get => _notes;
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }

        public ObservableCollection<String> UsualSentences
        {
            get => _usualSentences;
            set
            {
                if (_usualSentences != value)
                {
                    _usualSentences = value;
                    RaisePropertyChanged(() => UsualSentences);
                }
            }
        }

        public String PhotoPath
        {
            get => _photoPath;
            set
            {
                if (_photoPath != value)
                {
                    _photoPath = value;
                    RaisePropertyChanged(() => PhotoPath);
                }
            }
        }

        /// <summary>
        /// True once PhotoPath holds any non-empty path, so an empty string and null both count as
        /// no photo.
        /// </summary>
        [DependsOn(nameof(PhotoPath))]
        public Boolean HasPhotoStream => !String.IsNullOrEmpty(PhotoPath);

        /// <summary>
        /// Returns the obligatory-field text whatever PhotoPath holds. It carries the PhotoPath
        /// dependency so bindings re-read it when the photo changes.
        /// </summary>
        [DependsOn(nameof(PhotoPath))]
        public String PhotoErrorMessage => TextSource.GetText("Message_Error_Obligatory");

        /// <summary>
        /// Only one photo is kept. Taking another is allowed only while no photo path is set, so
        /// the current photo must be deleted first.
        /// </summary>
        [DependsOn(nameof(PhotoPath))]
        public Boolean CanTakePhoto => !HasPhotoStream;

        /// <summary>
        /// Joins two localized lines with a newline into one label.
        /// </summary>
        public String ClickToPreviewText => $"{TextSource.GetText("Label_Item_ManifestDelivery_CaptureCompleted")}\n{TextSource.GetText("Label_Item_Click_To_Preview")}";

        #region OTRAS COSAS
        /// <summary>
        /// Ordered list of scanned deliveries. AddDelivery appends at the end and uses the last
        /// entry's time to seed each new one.
        /// </summary>
        private ObservableCollection<ManifestDelivery> _deliveries = new ObservableCollection<ManifestDelivery>();
        public ObservableCollection<ManifestDelivery> Deliveries
        {
            get => _deliveries;
            set
            {
                if (_deliveries != value)
                {
                    _deliveries = value;
                    RaisePropertyChanged(() => Deliveries);
                }
            }
        }

        ObservableCollection<ManifestDelivery> _selectedDeliveries = new ObservableCollection<ManifestDelivery>();
        /// <summary>
        /// Holds the rows the user has selected. DeleteSelectedDeliveriesAsync reads it, and the
        /// delete option is active only while it holds at least one item.
        /// </summary>
        [PropagateCollectionChange]
        public ObservableCollection<ManifestDelivery> SelectedDeliveries
        {
            get => _selectedDeliveries;
            set
            {
                if (_selectedDeliveries != value)
                {
                    _selectedDeliveries = value;
                    RaisePropertyChanged(() => SelectedDeliveries);
                }
            }
        }

        protected override bool MustCancelExecution => true;

        public ObservableCollection<ManifestUser> Users
        {
            get => _users;
            set
            {
                if (_users != value)
                {
                    _users = value;
                    RaisePropertyChanged(() => Users);
                }
            }
        }

        public ManifestUser SelectedUser
        {
            get => _selectedUser;
            set
            {
                if (_selectedUser != value)
                {
                    // EmptyUserError is derived from SelectedUser, so it is notified in the same
                    // step.
                    _selectedUser = value;
                    RaisePropertyChanged(() => SelectedUser);
                    RaisePropertyChanged(() => EmptyUserError);
                }
            }
        }

        /// <summary>
        /// A user counts as chosen only when it is non-null and its Description differs from the
        /// localized prompt text. Selecting an entry whose Description equals that text still
        /// yields the obligatory message.
        /// </summary>
        public string EmptyUserError
        {
            get
            {
                var messageString = TextSource.GetText("Label_item_ChooseMessenger");
                if (SelectedUser != null && SelectedUser.Description != messageString)
                {
                    return null;
                }
                return TextSource.GetText("Message_Error_Obligatory");
            }
        }

        /// <summary>
        /// The same localized text that EmptyUserError and CanAdvance use to recognise an unchosen
        /// messenger.
        /// </summary>
        public string HintValue => TextSource.GetText("Label_item_ChooseMessenger");

        private ObservableCollection<ManifestUser> _users = new ObservableCollection<ManifestUser>();

        /// <summary>
        /// Starts as a default ManifestUser rather than null, so SelectedUser is non-null before
        /// any choice is made. CanAdvance and FinalizeDeliveriesAsync dereference it directly.
        /// </summary>
        private ManifestUser _selectedUser = new ManifestUser();

        /// <summary>
        /// The ??= operator resolves the service once and stores it in the backing field, so later
        /// reads reuse that instance.
        /// </summary>
        public IManifestPhotoService ManifestPhotoService =>
            _manifestPhotoService ??= Mvx.IoCProvider.Resolve<IManifestPhotoService>();
        public IManifestManager ManifestManager =>
            _manifestManager ??= Mvx.IoCProvider.Resolve<IManifestManager>();

        #endregion

        #endregion

        #region Constructor

        public ManifestDeliveriesViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // The commands are created once here and kept in readonly fields, which the command
            // properties below expose to bindings.
            _acceptBarcodeCommand = new MvxCommand(OnAcceptBarcode);
            _deletePhotoCommand = new MvxCommand(OnPhotoDelete);
            _previewCaptureCommand = new MvxCommand(OnShowPhotoPreview);
        }

        #endregion

        #region OVERRIDED PHOTOS

        public ICommand AcceptBarcodeCommand => _acceptBarcodeCommand;
        public ICommand DeletePhotoCommand => _deletePhotoCommand;
        public ICommand PreviewCaptureCommand => _previewCaptureCommand;

        #endregion

        #region Private Methods

        /// <summary>
        /// Extends the base menu with barcode toggle, confirm, read-type, delete-deliveries and
        /// add-photos options. The delete option is built here, with its localized text and
        /// ProcessOptionCommand as its handler; the others are added as existing option instances.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();

            options.Add(OPTION_BARCODE);
            options.Add(OPTION_CONFIRM);
            options.Add(OPTION_BARCODEREADTYPE);
            options.Add(new Presentation.Logic.Common.OptionExtended(OPTION.OPTIONBASE_DELETEMANIFESTDELIVERIES, TextSource.GetText(OPTION.OPTIONBASE_DELETEMANIFESTDELIVERIES.ResourceKey), ProcessOptionCommand));
            options.Add(OPTION_ADDPHOTOS);

            return options;
        }

        /// <summary>
        /// Runs the base refresh, then adjusts three options by menu id: the read-type label, the
        /// delete option's active state and the confirm option's active state.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
            {
                // The label offers the opposite mode: while reading is Continuous it offers normal
                // read, otherwise it offers continuous read.
                o.Text = BarcodeReadType == BarcodeReadTypeEnum.Continuous ? TextSource.GetText("Common_NormalRead") : TextSource.GetText("Common_ContinuousRead");
            });

            AvailableContextCommands.SafeUpdateOption(
                "MENUITEMID_DELETEMANIFESTDELIVERIES",
                o => o.IsActive = SelectedDeliveries?.Count() > 0);

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o =>
            {
                o.IsActive = CanAdvance();
            });
        }

        /// <summary>
        /// Handles this screen's menu ids and returns true once one is handled. Any other id falls
        /// through to the base handler.
        /// </summary>
        public override async Task<Boolean> ProcessOptionAsync(String selectedOption)
        {
            switch (selectedOption)
            {
                case "MENUITEMID_DELETEMANIFESTDELIVERIES":
                    await DeleteSelectedDeliveriesAsync();
                    return true;

                case "MENUITEMID_BARCODEREADTYPE":
                    await ToggleBarcodeReadTypeAsync(true);
                    return true;

                case "MENUITEMID_ADDPHOTOS":
                    // Opens free photo capture in the manifest photo context and passes the
                    // current Mode along.
                    await NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>
                        (new PhotoFreeCaptureParameters { Mode = Mode, PhotosContext = PhotosContextEnum.Manifest });
                    return true;

                case "MENUITEMID_CONFIRM":
                    await FinalizeDeliveriesAsync();
                    return true;

                case "MENUITEMID_BARCODE":
                    // Executes the inherited barcode toggle command synchronously, with a null
                    // parameter.
                    BarcodeToggleCommand.Execute(null);
                    return true;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        /// <summary>
        /// Deliveries still showing the placeholder time are filtered out before the manifest is
        /// created. The Where is lazy, so it is evaluated when the manager enumerates it. The photo
        /// service is cleared and navigation to main happens only after CreateManifestAsync
        /// completes; if that call throws, neither step runs.
        /// </summary>
        private async Task FinalizeDeliveriesAsync()
        {
            IEnumerable<ManifestDelivery> deliveriesValid = Deliveries.Where(a => a.TimeString != EMPTY_DATE_STRING);
            await ManifestManager.CreateManifestAsync(deliveriesValid, Notes, Date, PhotoPath, SelectedUser.UserId);
            await ManifestPhotoService.ClearAsync();
            OnGoToMain();
        }

        /// <summary>
        /// After base initialization, loads the manifest-context usual sentences and the
        /// credentials for the logged user's store. Each credential is wrapped as a ManifestUser
        /// for the messenger picker.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            //obtenemos las frases usuales de manifiestos
            var sentences = (await UsualExpressionsFactory.LoadAndGetInstanceAsync()).GetUsualExpressionsByContext(UsualExpressionContextEnum.ManifestDelivery.GetStringVal());
            UsualSentences = new ObservableCollection<string>(sentences);

            // Each Credentials entry becomes one ManifestUser, in the same order as returned.
            var users = new ObservableCollection<Credentials>(await CredentialsListFactory.GetFrachiseCredentialsAsync(LoggedUser.User.StoreID));
            var usersList = new List<ManifestUser>();
            users.ForEach(a =>
            {
                usersList.Add(new ManifestUser(a));
            });

            // Users is replaced as a whole, so one change notification is raised instead of one
            // per added user.
            Users = new ObservableCollection<ManifestUser>(usersList);
        }

        protected override async Task OnViewShownAsync()
        {
            // Subscribes before the base show logic runs, so configuration changes to the barcode
            // read type update the mode and the menu while the screen is shown.
            SubscribeEvent<NotificationConfigurationBarcodeTypeChangedMessage>(OnConfigurationBarcodeTypeChanged);
            
            await base.OnViewShownAsync();
        }

        /// <summary>
        /// With no deliveries, back leaves at once. Otherwise the user must answer Yes to the
        /// lose-changes question; the || short-circuits, so the question is published only when the
        /// list is non-empty. On leaving, the photo service is cleared, the cancellation is
        /// reported to analytics and a cancel message is published.
        /// </summary>
        protected override async void OnBack()
        {
            if ((Deliveries.Count() == 0) || ((NotificationQuestionAnswerResult)await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(null, TextSource.GetText("Message_Question_ConfirmLooseChanges")), "DEFAULT")).Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                await ManifestPhotoService.ClearAsync();
                await AnalyticsManager.ScreenCancelledAsync(this, await GetHintForAnalyticsAsync());
                await NotificationManager.PublishAsync(new NotificationCancelMessage(this, true), "DEFAULT");
            }
        }

        /// <summary>
        /// Adds one scanned or typed barcode as a delivery. showNotification is passed to
        /// validation. manualRead is stored on the new ManifestDelivery and later decides the pick
        /// type reported if that delivery is deleted: 2 for manual, 1 for a reader scan.
        /// </summary>
        private void AddDelivery(string barcode, bool showNotification, bool manualRead)
        {
            // The work runs in the background, so the caller returns before validation and
            // insertion finish. Validity is decided for this barcode itself rather than read
            // back from the shared BarcodeValid flag.
            Task.Run(async () =>
            {
                // Runs first for its side effects: it sets BarcodeValid and, when showNotification
                // is true, plays the error sound and shows the invalid-code message.
                await ValidateBarcodeAsync(barcode, showNotification);

                if (!string.IsNullOrEmpty(barcode) && ServiceBarcodeLogic.Instance.ValidateManifestDelivery(barcode))
                {
                    // The service number becomes the delivery's identity for duplicate checks,
                    // time updates and deletion.
                    var serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);

                    // Deliveries is a bound ObservableCollection, so it is checked and changed on
                    // the main thread, not on the Task.Run worker.
                    InvokeOnMainThread(() =>
                    {
                        //no permitimos tener en la lista 2 veces la misma barra
                        if (Deliveries.Count(a => a.ServiceNumber == serviceNumber) > 0)
                        {
                            // A repeated barcode clears BarcodeValid and plays the Ok sound
                            // instead of Tap. The repeated-barcode notice is published off the
                            // main thread, and nothing is added.
                            BarcodeValid = false;
                            Task.Run(async () =>
                            {
                                Device.PlaySound(SoundTypeEnum.Ok);
                                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_RepeatedBarcode")), "DEFAULT", true);
                            });
                            return;
                        }

                        // The Tap sound confirms that a new delivery is accepted.
                        Device.PlaySound(SoundTypeEnum.Tap);

                        if (Deliveries.Count() == 0)
                        {
                            // The first delivery gets true for the flag and the current UTC time.
                            // Each later one is constructed with the last delivery's Time: if the
                            // first was set to 09:30 through the time picker, the next scan is
                            // created with that 09:30 value. OnManifestDeliveryTimeSelectedAsync
                            // is passed as the callback for each delivery.
                            Deliveries.Add(new ManifestDelivery(OnManifestDeliveryTimeSelectedAsync, true, DateTime.UtcNow,
                                manualRead)
                            { ServiceNumber = serviceNumber });
                            return;
                        }

                        Deliveries.Add(new ManifestDelivery(OnManifestDeliveryTimeSelectedAsync, false, Deliveries.Last().Time,
                            manualRead)
                        { ServiceNumber = serviceNumber });
                    });
                }

                // Refreshes the menu after every attempt, whether or not a delivery was added.
                await UpdateAvailableContextualOptionsAsync();
            });
        }

        /// <summary>
        /// Accept command for a typed barcode: notifications are shown and the delivery is marked
        /// as manual.
        /// </summary>
        private void OnAcceptBarcode()
        {
            AddDelivery(BarcodeNumber, true, true);
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Reader scans take the same path as typed input but are marked as not manual; the
            // symbology argument is not used.
            AddDelivery(barcodeText, true, false);
        }

        /// <summary>
        /// Marked to depend on BarcodeNumber, so typed input is validated as it changes, without
        /// notifications. ErrorMessage is then set from the resulting BarcodeValid flag; for
        /// example, an empty entry yields the invalid-barcode message.
        /// </summary>
        [DependsOn(nameof(BarcodeNumber))]
        void ValidateBarcode()
        {
            Task.Run(async () =>
            {
                await ValidateBarcodeAsync(BarcodeNumber, false);

                if (BarcodeValid)
                {
                    ErrorMessage = null;
                }
                else
                {
                    ErrorMessage = TextSource.GetText("Message_Error_InvalidBarcode");
                }
            });
        }

        /// <summary>
        /// Empty or null input is invalid, with no notification. A non-empty code that fails the
        /// manifest delivery rule is invalid and, when showNotification is true, plays the error
        /// sound and publishes the invalid-code text with the code formatted into it. Only a code
        /// that passes the rule sets BarcodeValid to true.
        /// </summary>
        private async Task ValidateBarcodeAsync(string barcodeText, Boolean showNotification = true)
        {
            if (string.IsNullOrEmpty(barcodeText))
            {
                BarcodeValid = false;
                return;
            }

            if (!ServiceBarcodeLogic.Instance.ValidateManifestDelivery(barcodeText))
            {
                if (showNotification)
                {
                    Device.PlaySound(SoundTypeEnum.Error);
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this,
                        string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcodeText)), "DEFAULT", true);
                }

                BarcodeValid = false;
                return;
            }

            BarcodeValid = true;
        }

        private async Task OnConfigurationBarcodeTypeChanged(NotificationConfigurationBarcodeTypeChangedMessage msg)
        {
            // Maps the configuration flag to Continuous or Single read, then refreshes the menu so
            // the read-type label matches.
            BarcodeReadType = msg.IsAssignmentsBarcodeTypeContinous ? BarcodeReadTypeEnum.Continuous : BarcodeReadTypeEnum.Single;
            await UpdateAvailableContextualOptionsAsync();
        }

        /// <summary>
        /// Deletes the photo file only if it exists, then empties PhotoPath. HasPhotoStream and
        /// CanTakePhoto are also raised explicitly after the reset.
        /// </summary>
        private async void OnPhotoDelete()
        {
            if (await StorageManager.FileExistsAsync(PhotoPath))
            {
                await StorageManager.DeleteFileAsync(PhotoPath);
            }

            PhotoPath = "";
            await RaisePropertyChanged(() => HasPhotoStream);
            await RaisePropertyChanged(() => CanTakePhoto);
        }

        private void OnShowPhotoPreview()
        {
            // Opens the preview screen for the current photo path; the returned navigation task is
            // not awaited.
            NavigateAsync<ManifestPhotoPreviewViewModel, ManifestPhotoPreviewParameters>(new ManifestPhotoPreviewParameters { PhotoPath = PhotoPath });
        }

        /// <summary>
        /// Public entry for UI tests that starts the same capture as the take-photo action.
        /// </summary>
        public void UITestTakePhoto()
        {
            OnTakePhoto();
        }

        /// <summary>
        /// Starts the camera on a background task with a maximum of 480 wide by 640 high, full
        /// quality, saved under TempImages with no thumbnail or returned stream. The outcome
        /// arrives through OnPhotoTaken, OnCaptureCancelled or OnCaptureError. The catch covers
        /// only the Task.Run call; anything thrown inside the task body stays with that task.
        /// </summary>
        protected override void OnTakePhoto()
        {
            try
            {
                Task.Run(async () =>
                {
                    var cameraOptions = new StoreCameraOptions
                    {
                        MaxHeight = 640,
                        MaxWidth = 480,
                        PercentQuality = 100,
                        Directory = "TempImages",
                        CreateThumbnail = false,
                        ReturnImageStream = false
                    };

                    await MediaPicker.TakePhotoAsync(OnPhotoTaken, OnCaptureCancelled, OnCaptureError, cameraOptions);
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }

        }

        private void OnPhotoTaken(TakePhotoResult obj)
        {
            // Setting PhotoPath raises the photo-dependent properties, and
            // OnSelectedDeliveriesChanged is also marked to depend on it.
            PhotoPath = obj.PhotoPath;
        }

        private void OnCaptureError(Exception obj)
        {
            // Writes the error to both logs, then shows a floating error message, all on a
            // background task.
            Task.Run(async () =>
            {
                PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => $"{GetType().Name}.OnCaptureError - {obj}");
                await LoggingManager.Instance.ErrorAsync(obj, $"{GetType().Name}.OnCaptureError");
                await NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(this, TextSource.GetText("Message_Error_UnexpectedTryAgain"),
                        NotificationModeEnum.FloatingMessage, NotificationSeverityEnum.Error), "DEFAULT", true);
            });
        }

        private void OnCaptureCancelled()
        {
            // Logs the cancellation and leaves PhotoPath as it was.
            PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => GetType().Name + ".OnCaptureCancelled");
            LoggingManager.Instance.InfoAsync("Capture photo was canceled");

        }

        /// <summary>
        /// Does nothing for this screen.
        /// </summary>
        public override void UITestOnTakePhoto(byte[] iconBytes) { }

        /// <summary>
        /// Returns true at once when nothing was scanned. Otherwise it asks the lose-changes
        /// question: a Yes answer cancels the current execution and returns true, and any other
        /// answer returns false.
        /// </summary>
        public override async Task<bool> CancelExecutionAsync(Boolean gotoMain)
        {
            if (Deliveries.Count() == 0)
            {
                return true;
            }

            if (((NotificationQuestionAnswerResult)await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(null, TextSource.GetText("Message_Question_ConfirmLooseChanges")), "DEFAULT")).Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                await this.CancelCurrentExecutionAsync(gotoMain);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a picked hour and minute to the matching delivery, using today's local date with
        /// seconds fixed at 1. If that delivery is the first of several, the user is asked whether
        /// to apply the time to all. For example, picking 08:15 on the first of three and answering
        /// Yes sets all three to 08:15:01. The menu refresh then runs in the background.
        /// </summary>
        public async void SetCurrentManifestDeliveryTime(int hour, int minute, ManifestDelivery manifestDelivery)
        {
            var cDelivery = Deliveries.First(a => a.ServiceNumber == manifestDelivery.ServiceNumber);
            cDelivery.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 01);

            // The index test looks the same delivery up again by service number, so only the
            // delivery in the first position triggers the question.
            if (Deliveries.IndexOf(Deliveries.First(a => a.ServiceNumber == manifestDelivery.ServiceNumber)) == 0 && Deliveries.Count() > 1)
            {
                if (((NotificationQuestionAnswerResult)await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(null, TextSource.GetText("Label_Question_ManifestTimeApplyAll")), "DEFAULT")).Answer == NotificationTwoWayAnswersEnum.Yes)
                {
                    Deliveries.ForEach(a => a.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, 01));
                }
            }

            Task.Run(async () =>
            {
                await UpdateAvailableContextualOptionsAsync();
            });
        }

        /// <summary>
        /// Time-picker callback handed to each ManifestDelivery. It publishes a message carrying
        /// that delivery so the view can show a picker for it.
        /// </summary>
        private async Task OnManifestDeliveryTimeSelectedAsync(ManifestDelivery manifestDelivery)
        {
            var message = new NotificationShowManifestDeliveryTimePickerMessage(this);
            message.CurrentManifestDelivery = manifestDelivery;
            await NotificationManager.PublishAsync(message, "DEFAULT");
        }

        /// <summary>
        /// Collects service numbers from the selection first and maps them to Deliveries entries,
        /// so removal never iterates the selection while it changes. The selection is then cleared,
        /// its change is raised and the menu is refreshed before the refused operations are
        /// processed one by one, in order.
        /// </summary>
        private async Task DeleteSelectedDeliveriesAsync()
        {
            var deliveriesToDelete = SelectedDeliveries?.SafeSelect(a => a.ServiceNumber);
            List<ManifestDelivery> manifestDeliveriesToDelete = new List<ManifestDelivery>();
            foreach (var serviceNumber in deliveriesToDelete)
            {
                manifestDeliveriesToDelete.Add(Deliveries.FirstOrDefault(a => a.ServiceNumber == serviceNumber));
            }

            foreach (var manifestDelivery in manifestDeliveriesToDelete)
            {
                Deliveries.Remove(manifestDelivery);
            }
            SelectedDeliveries?.SafeClear();
            await RaisePropertyChanged(nameof(SelectedDeliveries));
            await UpdateAvailableContextualOptionsAsync();

            // Each removed delivery is recorded as a refused manifest service for the logged
            // user's store, with PickType 2 for a manual entry and 1 for a reader scan.
            foreach (var manifestDeliveryItem in manifestDeliveriesToDelete)
            {
                var serviceDataObj = new ServiceEntity();
                serviceDataObj.Number = manifestDeliveryItem.ServiceNumber;
                serviceDataObj.ServiceType = ServiceTypeEnum.Manifest;

                var operationObject = new MobileOperationServiceRefusedModel()
                {
                    ServiceNumber = manifestDeliveryItem.ServiceNumber,
                    PickType = manifestDeliveryItem.IsManualRead ? 2:1,
                    ServiceFranchise = LoggedUser.User.StoreID,
                    Notes = "Lectura rechazada realizada en ManifestDeliveries",
                    ServiceType = "X",
                    OperationScreen = "ManifestDeliveries"
                };

                await MobileOperationsFactory.ProcessOperationAsync(serviceDataObj
                       , OperationTypeEnum.ServiceRefused,
                       operationObject);

            }
        }

        /// <summary>
        /// Marked to depend on the selection and on PhotoPath, so a change to either refreshes the
        /// menu: delete follows the selection, and confirm follows the photo through CanAdvance.
        /// </summary>
        [DependsOn(nameof(SelectedDeliveries), nameof(PhotoPath))]
        private async Task OnSelectedDeliveriesChanged()
        {
            await UpdateAvailableContextualOptionsAsync();
        }

        /// <summary>
        /// Confirm needs all of these: a set date, a photo, at least one delivery, no delivery
        /// still showing the placeholder time, and, when any users were loaded, a selected user
        /// whose Description is not the prompt text. With an empty Users list the messenger check
        /// is skipped.
        /// </summary>
        private Boolean CanAdvance()
        {
            if (String.IsNullOrEmpty(DateString))
            {
                return false;
            }

            if (!HasPhotoStream)
            {
                return false;
            }

            if (Deliveries.Count() == 0)
            {
                return false;
            }

            if (Deliveries.Exists(a => a.TimeString == EMPTY_DATE_STRING))
            {
                return false;
            }

            var messenger = TextSource.GetText("Label_item_ChooseMessenger");
            if (Users.Count() > 0 && SelectedUser.Description == messenger)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the menu when Date or SelectedUser changes, since both feed CanAdvance.
        /// </summary>
        [DependsOn(nameof(Date), nameof(SelectedUser))]
        private async Task UpdateContextOptions()
        {
            await UpdateAvailableContextualOptionsAsync();
        }

        #endregion
    }
}
