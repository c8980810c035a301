/*
 * Runs a paged capture step with one photo slot per page. Initialize builds one
 * PhotoCaptureViewModel for each photo slot in the sequential-photos presentation, counts the
 * slots that already hold a photo, and publishes the pages as Photos, which CurrentPageIndex
 * indexes. A capture goes from the take-photo option through OnTakePhoto to the selected capture
 * engine. The engine's callback, OnCapture, stores the thumbnail on the current page and registers
 * the files with the presentation. The advance option submits only when every page can advance;
 * otherwise it moves to the first page that cannot. The _isInitialized flag, kept in the state
 * bundle together with Mode, stops Initialize from rebuilding pages that already exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;

using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.ViewModels.Photos;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;

using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class PhotoSequencialCaptureViewModel : PhotoBaseViewModel, IExecutionViewModel,
        IMvxViewModel<PhotoSequencialCaptureParameters>
    {
        #region Attributes

        /// <summary>
        /// Guards Initialize so the page list is built once per navigation. Prepare clears it for a
        /// fresh navigation, and the state bundle carries it across view model recreation.
        /// </summary>
        private bool _isInitialized = false;

        private int _totalPhotosToTake = 0;

        private readonly ICommand _pageSelectedCommand;

        /// <summary>
        /// Starts as an empty collection rather than null, so ClearPhotos and the Count checks work
        /// before Initialize replaces it.
        /// </summary>
        private ObservableCollection<PhotoCaptureViewModel> _photos = new ObservableCollection<PhotoCaptureViewModel>();
        #endregion

        #region Properties

        #region Attributtes

        protected override PresentationBase Presentation { get { return PresentationContainer.SequentialPhotos; } }
        /// <summary>
        /// The as cast yields null if the presentation is not a
        /// ServiceSequentialPhotosPresentation. The members below dereference it without a null
        /// check.
        /// </summary>
        protected ServiceSequentialPhotosPresentation TypedPresentation { get { return Presentation as ServiceSequentialPhotosPresentation; } }

        #endregion

        #region PageTitle
        [DependsOn(nameof(TotalPhotosToTake), false)]
        [DependsOn(nameof(CurrentPageIndex), false)]
        public override string PageTitle
        {
            get
            {
                // Shows the page number one-based. With CurrentPageIndex 0 and three slots, the
                // title ends in "1/3".
                return string.Format("{0} {1}/{2}", this.TextSource.GetText("Label_Page_Title_PhotoSequentialCapture"), this.CurrentPageIndex + 1, TotalPhotosToTake);
            }
        }
        #endregion

        #region TotalPhotosToTake

        /// <summary>
        /// Gets or sets the total photos to take.
        /// </summary>
        /// <value>The total photos to take.</value>
        public int TotalPhotosToTake
        {
            get
            {
                return this._totalPhotosToTake;
            }
            set
            {
                // Raises a change notification only on a real change. PageTitle is declared
                // dependent on this value.
                if (this._totalPhotosToTake != value)
                {
                    this._totalPhotosToTake = value;
                    this.RaisePropertyChanged(() => this.TotalPhotosToTake);
                }
            }
        }
        #endregion

        #region CurrentItemViewModel

        /// <summary>
        /// Gets the capture view model of the current page.
        /// </summary>
        /// <value>The capture view model of the current page.</value>
        public PhotoCaptureViewModel CurrentCaptureViewModel
        {
            get
            {
                // Returns null for an empty list, a negative index or an index past the end, for
                // example index 3 with three pages. Every caller in this class checks for null
                // before using the result.
                if (CurrentPageIndex >= 0 && this.Photos != null && this.Photos.Count > 0 && CurrentPageIndex < this.Photos.Count)
                {
                    return this.Photos[CurrentPageIndex];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region Photos

        /// <summary>
        /// Gets or sets the photos.
        /// </summary>
        /// <value>The photos.</value>
        public ObservableCollection<PhotoCaptureViewModel> Photos
        {
            get
            {
                return _photos;
            }
            set
            {
                // ObservableCollection does not override Equals, so this compares references.
                // Assigning a new collection with the same items still raises the notification.
                if (!Equals(_photos, value))
                {
                    _photos = value;

                    this.RaisePropertyChanged(() => this.Photos);
                }
            }
        }

        #endregion
        #endregion

        #region PageSelectedCommand

        public ICommand PageSelectedCommand
        {
            get
            {
                return this._pageSelectedCommand;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Application.ViewModels.PhotoSequencialCaptureViewModel"/> class.
        /// </summary>
        /// <param name="servicesFacade">Services facade.</param>
        public PhotoSequencialCaptureViewModel(Core.Services.IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            // The view passes the selected page index, which OnPageSelected handles.
            this._pageSelectedCommand = new MvxCommand<int>(this.OnPageSelected);
        }
        #endregion

        #region Prepare

        /// <summary>
        /// Prepare the specified parameter.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        public void Prepare(PhotoSequencialCaptureParameters parameter)
        {
            // Clearing the flag makes the next Initialize rebuild the pages for this navigation. A
            // recreated instance instead takes the flag from ReloadFromBundle.
            this._isInitialized = false;
                
            this.Mode = parameter.Mode;
        }

        #endregion

        #region MvvmCross Overrides
        #region State Management

        /// <summary>
        /// Saves the state to bundle.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add("Mode", this.Mode.ToString());
            // bool.ToString writes "True" or "False", which ReloadFromBundle reads back as a bool.
            bundle.Data.Add("IsInitialized", this._isInitialized.ToString());

            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// Reloads from bundle.
        /// </summary>
        /// <param name="state">State.</param>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // The base state is restored before this class reads its own keys.
            base.ReloadFromBundle(state);

            // Rebuilds Mode from the enum member name that SaveStateToBundle wrote.
            this.Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue("Mode", ""));
            // If the key is absent, the default true applies, and Initialize then skips rebuilding
            // the pages.
            this._isInitialized = state.GetValue("IsInitialized", true);
        }

        #endregion

        #region Lifecycle

        /// <summary>Initializes this instance.</summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            // The base initialization above runs on every call; only the page building below is
            // skipped on re-entry.
            if (this._isInitialized) {
                return;
            }

            // The flag is set before any await. A second Initialize call made while this one is
            // suspended returns early instead of building a second list.
            this._isInitialized = true;

            // The presentation is initialized outside the try, so its exceptions are not logged by
            // the handler below.
            await this.TypedPresentation.InitializeAsync();

            try
            {
                // Disposes the thumbnail streams held by pages from an earlier list before the
                // pages are replaced.
                this.ClearPhotos();

                // Pages are gathered in a plain list and published as one new collection, so the
                // view sees a single Photos change.
                List<PhotoCaptureViewModel> backgroundList = new List<PhotoCaptureViewModel>();

                // When the presentation has no photo list, TotalPhotosToTake, TotalTakenPhotos and
                // Photos keep their earlier values.
                if (this.TypedPresentation.Photos != null) {
                    this.TotalTakenPhotos = 0;
                    this.TotalPhotosToTake = this.TypedPresentation.Photos.Count;

                    int index = 0;
                    foreach (var photo in this.TypedPresentation.Photos)
                    {
                        if (photo.HasPhoto)
                        {
                            this.TotalTakenPhotos++;
                        }

                        // index++ == 0 compares before incrementing, so only the first slot gets
                        // true for the last argument. Pages are awaited one at a time in
                        // presentation order, so page index matches slot order.
                        backgroundList.Add(await PhotoCaptureViewModel.GetInstanceAsync(this, photo, this.TypedPresentation, (index++ == 0)));
                    }

                    this.Photos = new ObservableCollection<PhotoCaptureViewModel>(backgroundList);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown to the caller. _isInitialized stays true,
                // so a later Initialize call does not retry the build.
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }
        #endregion

        #endregion

        #region IApplicationContextViewModel
        #region Available Menu Options

        /// <summary>
        /// Create the view model contextual commands provided by the view model to the application context service.
        /// </summary>
        /// <returns>The list of created contextual commands.</returns>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> ret = base.CreateProvidedContextCommands();

            // Adds a take-photo option labelled from its resource key, which ProcessOptionCommand
            // handles, and then the shared advance option.
            ret.Add(new OptionExtended(Constants.OPTIONBASE_TAKEPHOTO, this.TextSource.GetText(Constants.OPTIONBASE_TAKEPHOTO.ResourceKey), this.ProcessOptionCommand, true, false));
            ret.Add(OPTION_ADVANCE);

            return ret;
        }

        /// <summary>
        /// Updates the teh available contextual commands.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Both options are inactive while the menu is open or when no current page exists.
            // Otherwise they follow the current page's CanAdvance and CanTakePhoto values.
            this.AvailableContextCommands.SafeUpdateOption(MENUITEMID_ADVANCE,
                o => {
                    o.IsActive = !this.IsMenuOptionsVisible && (this.CurrentCaptureViewModel == null? false : this.CurrentCaptureViewModel.CanAdvance);
                });

            this.AvailableContextCommands.SafeUpdateOption(MENUITEMID_TAKEPHOTO,
                o => {
                    o.IsActive = !this.IsMenuOptionsVisible && (this.CurrentCaptureViewModel == null? false : this.CurrentCaptureViewModel.CanTakePhoto);
                });
        }
            
        #endregion

        #region ProcessOption

        /// <summary>
        /// Processes the selected option.
        /// </summary>
        /// <returns>A value indicating whether or not the option has been processed.</returns>
        /// <param name="selectedOptionId">The selected option's id.</param>
        public async override Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch(selectedOptionId)
            {
                case MENUITEMID_ADVANCE:
                    #region Validate
                    // Validation covers every page, not only the current one, and picks the first
                    // page that cannot advance.
                    PhotoCaptureViewModel captureVMInvalid = this.Photos.FirstOrDefault(p => !p.CanAdvance);

                    if (captureVMInvalid == null) {
                        // Submission happens only when no page blocks advancing.
                        await this.TrySubmitAsync(this.TypedPresentation.Context, () => this.TypedPresentation.TrySubmitAsync());
                    } else {
                        // Nothing is submitted; the pager moves to the blocking page instead.
                        this.SetInvalidPhotoAsCurrentPage(captureVMInvalid);
                    }
                    #endregion

                    return true;

                case MENUITEMID_TAKEPHOTO:
                    TakePhotoCommand.Execute();
                    return true;

                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        #endregion
        #endregion

        #region Events

        /// <summary>
        /// Raises the take photo event.
        /// </summary>
        public void TakePhoto()
        {
            this.OnTakePhoto();
        }

        /// <summary>
        /// Called when [take photo].
        /// </summary>
        protected override void OnTakePhoto()
        {
            // Returns without capturing when there is no current page or no capture type, because
            // the capture engine comes from the selected type.
            if (this.CurrentCaptureViewModel == null || !this.CurrentCaptureViewModel.HasSelectedCaptureType)
            {
                return;
            }

            this.TakePhoto(this.CurrentCaptureViewModel.SelectedCaptureType.CaptureEngine);
        }

        /// <summary>
        /// Takes the photo.
        /// </summary>
        /// <param name="captureEngine">Capture engine.</param>
        private async void TakePhoto(ICaptureEngine captureEngine)
        {
            try
            {
                // The captured result is handled by OnCapture through this callback.
                await captureEngine.CaptureAsync((result) => this.OnCapture(result));
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);

                //If Assistant camera app isn't installed in the mobile device.
                if (captureEngine.AssistantCaptureApp != Business.Entities.Operation.Assistants.AssistantCaptureAppEnum.None)
                {
                    // If an assistant capture app fails, the capture is retried with the engine
                    // for AssistantCaptureAppEnum.None. Retries continue only while the failing
                    // engine reports an app other than None; otherwise the error is only logged.
                    ICaptureEngine nativeCaptureEngine = CaptureEngineFactory.GetCaptureEngine(Business.Entities.Operation.Assistants.AssistantCaptureAppEnum.None);
                    this.TakePhoto(nativeCaptureEngine);
                }
            }
        }

        /// <summary>
        /// Raises the capture event.
        /// </summary>
        private async void OnCapture(CaptureEngineResult result)
        {
            await LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

            try
            {
                // Passes the stream only if it is a MemoryStream; a stream of any other type
                // arrives as null. A capture judged empty leaves the page and the count unchanged,
                // but its stream is still disposed below.
                bool isEmpty = await this.CheckPhotoIsEmptyAsync(result.PhotoStream as System.IO.MemoryStream, result.PhotoPath);
                
                if (!isEmpty && this.CurrentCaptureViewModel != null)
                {
                    // Retaking a photo resets the page without counting it again. Only a page's
                    // first photo increments TotalTakenPhotos, so the count stays at most one per
                    // page.
                    if (this.CurrentCaptureViewModel.HasPhotoStream)
                    {
                        this.CurrentCaptureViewModel.ResetPhoto();
                    }
                    else
                    {
                        this.TotalTakenPhotos++;
                    }

                    // The page keeps the thumbnail stream for display. The full-size stream is
                    // disposed further down.
                    this.CurrentCaptureViewModel.PhotoStream = result.ThumbnailStream;

                    // Registers the photo and thumbnail paths under the page's key and capture
                    // type, together with the app that took them.
                    await this.TypedPresentation.AddPhotoAsync(this.CurrentCaptureViewModel.PhotoKey,
                        this.CurrentCaptureViewModel.SelectedCaptureType.Capture, result.App,
                        result.PhotoPath, result.ThumbnailPath);                    
                }                

                if (result.PhotoStream != null) result.PhotoStream.Dispose();
                // Refreshes the options so advance and take-photo reflect the page's new state.
                await this.UpdateAvailableContextCommandsAsync();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// Called when [page selected].
        /// </summary>
        /// <param name="pageIndex">Page index.</param>
        public void OnPageSelected(int pageIndex)
        {
            // An out-of-range index skips the page update, but the options are still refreshed.
            if (pageIndex >= 0 && pageIndex < this.Photos.Count)
            {
                // Runs the newly shown page's photo-stream change handling.
                this.Photos[pageIndex].OnPhotoStreamChanged();
            }

            this.UpdateAvailableContextCommandsAsync();
        }
        #endregion

        #region OnSubmitResultAsync

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            if (submitMessage.Result == SubmitResultEnum.Successful)
            {
                if (this.Photos.All(p => p.CanAdvance))
                {
                    await this.PublishErrorNotificationAsync(submitMessage.Message);
                }
                else
                {
                    this.SetInvalidPhotoAsCurrentPage();
                }                    
            }
            else
            {
                // Any result other than Successful navigates to the signature step with the
                // current Mode.
                SignatureParameters parameter = new SignatureParameters();
                parameter.SignatureViewNavigation = new SignatureViewModelNavigation(this.Mode, false, "");

                await this.NavigateAsync<SignatureViewModel, SignatureParameters>(parameter);
            }
        }

        /// <summary>
        /// Without an argument, finds the first page whose CanAdvance is false. When every page can
        /// advance, the current page stays unchanged.
        /// </summary>
        private void SetInvalidPhotoAsCurrentPage(PhotoCaptureViewModel invalidPhoto = null)
        {
            if(invalidPhoto == null)
            {
                invalidPhoto = this.Photos.FirstOrDefault(p => !p.CanAdvance);
            }

            if (invalidPhoto != null)
            {
                this.CurrentPageIndex = this.Photos.IndexOf(invalidPhoto);
            }
        }
        #endregion
        #region CancelExecutionAsync

        public override Task<bool> CancelExecutionAsync(bool gotoMain)
        {
            return this.TypedPresentation.TryCancelAsync(true);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the photos.
        /// </summary>
        private void ClearPhotos()
        {
            // Returns early when the collection is null or empty.
            if (this.Photos.IsNullOrEmpty())
            {
                return;
            }

            foreach (PhotoCaptureViewModel photoViewModel in this.Photos)
            {
                if (photoViewModel.HasPhotoStream)
                {
                    // The stream is disposed and the reference cleared, so later code does not use
                    // a disposed stream.
                    photoViewModel.PhotoStream.Dispose();
                    photoViewModel.PhotoStream = null;
                }
            }
        }
        #endregion

        #region Analytics

        public async void LogClearPhotoCommand()
        {
            // Records the clear-photo toolbar action under "MENUITEMID_CLEAN", with this view's
            // analytics name and hint.
            await this.AnalyticsManager.ToolbarItemAsync(this, "MENUITEMID_CLEAN", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());
        }
        #endregion

        #region UI Test Mode

        /// <summary>
        /// The UI-test capture applies the same guard as OnTakePhoto. It always uses the engine for
        /// AssistantCaptureAppEnum.None, passing the given icon bytes to UITestCapture.
        /// </summary>
        public override void UITestOnTakePhoto(byte[] iconBytes)
        {
            try
            {
                if (this.CurrentCaptureViewModel == null || !this.CurrentCaptureViewModel.HasSelectedCaptureType)
                {
                    return;
                }

                // The test result is handled by UITestOnCapture, not OnCapture.
                CaptureEngineFactory.GetCaptureEngine(Business.Entities.Operation.Assistants.AssistantCaptureAppEnum.None).UITestCapture((result) => this.UITestOnCapture(result), iconBytes);
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// Follows OnCapture but has no empty-photo check, so every test capture is stored on the
        /// current page and counted when it is the page's first photo.
        /// </summary>
        private async void UITestOnCapture(CaptureEngineResult result)
        {
            await LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

            try
            {
                if (this.CurrentCaptureViewModel != null)
                {
                    if (this.CurrentCaptureViewModel.HasPhotoStream)
                    {
                        this.CurrentCaptureViewModel.ResetPhoto();
                    }
                    else
                    {
                        this.TotalTakenPhotos++;
                    }

                    this.CurrentCaptureViewModel.PhotoStream = result.ThumbnailStream;

                    await this.TypedPresentation.AddPhotoAsync(this.CurrentCaptureViewModel.PhotoKey,
                        this.CurrentCaptureViewModel.SelectedCaptureType.Capture, result.App,
                        result.PhotoPath, result.ThumbnailPath);
                }

                if (result.PhotoStream != null) result.PhotoStream.Dispose();
                await this.UpdateAvailableContextCommandsAsync();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
        }
        #endregion
    }
}
