/*
 * Drives a free-form photo capture screen. It loads existing thumbnails from temp storage, lets
 * the user take new photos through a capture engine, deletes the photo at the current page and
 * submits the set. Prepare takes the mode and photo context from navigation parameters. Initialize
 * then loads Photos once, guarded by a flag that is also saved to and restored from the state
 * bundle. Capture callbacks rebuild Photos on the main thread and refresh menu options, while
 * deletion and submission go through the typed presentation. A successful submit disposes the
 * thumbnail streams, closes the view model and publishes a delayed refresh of the photo list
 * detail item.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Photos;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// View model for the photo capture page; it receives its mode and photo context through
    /// navigation parameters.
    /// </summary>
    public class PhotoFreeCaptureViewModel : PhotoBaseViewModel, IMvxViewModel<PhotoFreeCaptureParameters>
    {
        /// <summary>
        /// Guards Initialize so thumbnails load only once; Prepare clears it and a bundle restore
        /// sets it from saved state.
        /// </summary>
        private bool _isInitialized;
        
        /// <summary>
        /// Passed to the presentation's InitializeAsync to choose which photos are loaded.
        /// </summary>
        private PhotosContextEnum _photoContextEnum;

        /// <summary>
        /// Bound to the UI; capture replaces it with a new collection so the Photos setter raises a
        /// change notification.
        /// </summary>
        private ObservableCollection<PhotoCaptured> _photos = new ObservableCollection<PhotoCaptured>();
        private PhotoCaptured _selectedPhoto;
        private bool _hasChanges;
        private ICommand _deletePhotoCommand;

        protected override PresentationBase Presentation => PresentationContainer.FreePhotos;
        /// <summary>
        /// Uses an as cast, so it yields null when the FreePhotos presentation is of another type.
        /// </summary>
        protected ServiceFreePhotosPresentation TypedPresentation => Presentation as ServiceFreePhotosPresentation;

        public override string PageTitle => TextSource.GetText("Label_Page_Title_PhotoCapture");

        /// <summary>
        /// Recomputed when SelectedPhoto changes; falls back to an empty string when nothing is
        /// selected.
        /// </summary>
        [DependsOn(nameof(SelectedPhoto))]
        public string PageSubTitle => SelectedPhoto?.PageTitle ?? "";

        public ObservableCollection<PhotoCaptured> Photos
        {
            get => _photos;
            private set
            {
                // Reference comparison: assigning the same collection raises nothing, while a new
                // collection with equal content does.
                if (_photos != value)
                {
                    _photos = value;
                    RaisePropertyChanged(() => Photos);
                }
            }
        }

        public PhotoCaptured SelectedPhoto
        {
            get => _selectedPhoto;
            set
            {
                if (_selectedPhoto != value)
                {
                    _selectedPhoto = value;
                    RaisePropertyChanged(() => SelectedPhoto);
                }
            }
        }

        /// <summary>
        /// True only for a non-null, non-empty collection; removal from the collection keeps the
        /// same reference, so OnDeletePhoto raises this explicitly.
        /// </summary>
        [DependsOn(nameof(Photos))]
        public bool HasPhotos => (Photos != null) && (Photos.Count > 0);

        public ICommand DeletePhotoCommand => _deletePhotoCommand;

        public PhotoFreeCaptureViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // Created once here; the clean menu option also runs it.
            _deletePhotoCommand = new MvxCommand(OnDeletePhoto);
        }

        public void Prepare(PhotoFreeCaptureParameters parameter)
        {
            // Fresh navigation resets the flag so Initialize loads photos again.
            _isInitialized = false;
            Mode = parameter.Mode;
            _photoContextEnum = parameter.PhotosContext;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // All values are stored as strings; ReloadFromBundle parses them back with Enum.Parse
            // and the bundle's typed getter.
            bundle.Data.Add(nameof(Mode), Mode.ToString());
            bundle.Data.Add("IsInitialized", _isInitialized.ToString());
			bundle.Data.Add("PhotoContextEnum", _photoContextEnum.ToString());

            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // Base state is restored first, then this class's own fields.
            base.ReloadFromBundle(state);

            Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue<string>(nameof(Mode), ""));
			_photoContextEnum = (PhotosContextEnum)Enum.Parse(typeof(PhotosContextEnum), state.GetValue<string>("PhotoContextEnum", ""));

			// Defaults to true when the key is absent, so such a restored instance skips loading
			// in Initialize.
			_isInitialized = state.GetValue("IsInitialized", true);
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            // The flag is set before the next await, so a second call arriving during loading
            // returns here.
            if (_isInitialized) return;

            _isInitialized = true;

            await TypedPresentation.InitializeAsync(_photoContextEnum);

            if (TypedPresentation.Photos != null)
            {
                // Counts every photo the presentation holds, including ones whose thumbnail can't
                // be read below.
                TotalTakenPhotos = TypedPresentation.Photos.Count;

                var photosList = new List<PhotoCaptured>();
                foreach (var photo in TypedPresentation.Photos)
                {
                    // A thumbnail that yields no bytes is skipped, so Photos can be shorter than
                    // TotalTakenPhotos: with 3 photos and one unreadable thumbnail, the total is 3
                    // and Photos holds 2.
                    byte[] photoStream = await StorageManager.TryReadBinaryFileAsync(JalvaNex.Plugins.Storage.Core.StorageLocation.TempFolder, photo.ThumbnailPath);
                    if (photoStream.SafeCount() > 0)
                    {
                        photosList.Add(new PhotoCaptured(this, new System.IO.MemoryStream(photoStream), photo.Key));
                    }
                }
                
                // Collection and selection are bound to the UI, so they are replaced on the main
                // thread; the first photo is selected and CurrentPageIndex is re-raised so the
                // pager follows.
                InvokeOnMainThread(() =>
                {
                    Photos = new ObservableCollection<PhotoCaptured>(photosList);
                    SelectedPhoto = Photos.SafeFirstOrDefault();
                    RaisePropertyChanged(() => CurrentPageIndex);
                });

                // Runs only when the presentation returned a photo list.
                await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.PhotosActionsMenu);
            }
        }

        #region Context Commands

        /// <summary>
        /// Adds the clean, take-photo and advance options to the base set; clean and take-photo are
        /// routed through ProcessOptionCommand.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> options = base.CreateProvidedContextCommands();
            options.Add(new OptionExtended(Constants.OPTIONBASE_CLEAN, TextSource.GetText(Constants.OPTIONBASE_CLEAN.ResourceKey), ProcessOptionCommand));
            options.Add(new OptionExtended(Constants.OPTIONBASE_TAKEPHOTO, TextSource.GetText(Constants.OPTIONBASE_TAKEPHOTO.ResourceKey), ProcessOptionCommand));
            options.Add(OPTION_ADVANCE);
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // Clean is enabled only while there are photos and the options menu is not visible.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CLEAN", o => o.IsActive = !IsMenuOptionsVisible && HasPhotos);
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                // Advance submits through the presentation; the outcome is handled in
                // OnSubmitResultAsync.
                case "MENUITEMID_ADVANCE":
                    await TrySubmitAsync(TypedPresentation.Context, () => TypedPresentation.TrySubmitAsync());
                    return true;

                case "MENUITEMID_CLEAN":
                    // Clean deletes only the photo at the current page, not the whole set.
                    DeletePhotoCommand.Execute(null);
                    return true;

                case "MENUITEMID_TAKEPHOTO":
                    TakePhotoCommand.Execute(null);
                    return true;

                // Unknown ids fall through to the base handling.
                default: return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        #endregion Context Commands

        /// <summary>
        /// Public entry point into the same capture path as the inherited take-photo handling.
        /// </summary>
        public void TakePhoto()
        {
            OnTakePhoto();
        }
        
        /// <summary>
        /// Declared async void, so exceptions from the engine lookup or CaptureAsync are caught
        /// here, where no caller can await them; the result arrives in OnCapture.
        /// </summary>
        protected async override void OnTakePhoto()
        {
            try
            {
                await CaptureEngineFactory.GetCaptureEngine(AssistantCaptureAppEnum.Other)
                    .CaptureAsync(OnCapture);
            }
            catch (Exception exc)
            {
                LoggingManager.Instance.ErrorAsync(exc);
            }
        }

        private void OnCapture(CaptureEngineResult result)
        {
            // Runs under a busy message; errors are logged and shown as a try-again notification
            // instead of propagating.
            DoWorkAsync(async () =>
            {
                try
                {
                    Trace(this.GetType().Name + ".OnCapture - " + result.PhotoPath);

                    await LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

                    // Works on a copy so the bound collection is only touched on the main thread.
                    List<PhotoCaptured> photosList = new List<PhotoCaptured>(Photos);

                    // A photo judged empty is not added, but the unchanged list is still
                    // republished below.
                    if (!await CheckPhotoIsEmptyAsync(result.PhotoStream as System.IO.MemoryStream, result.PhotoPath))
                    {
                        if (result.PhotoStream != null)
                        {
                            _hasChanges = true;
                            TotalTakenPhotos = TotalTakenPhotos + 1;
                            // The presentation registers both paths and returns the key stored on
                            // the new PhotoCaptured; RemovePhotoAsync later uses that key.
                            string photoName = await TypedPresentation.AddPhotoAsync(result.PhotoPath, result.ThumbnailPath);
                            photosList.Add(new PhotoCaptured(this, result.ThumbnailStream, photoName));
                        }

                        // The full-size stream is disposed once registered; the PhotoCaptured
                        // keeps only the thumbnail stream.
                        if (result.PhotoStream != null)                    
                            result.PhotoStream.Dispose();
                    }

                    InvokeOnMainThread(() =>
                    {
                        // The old collection is cleared before being replaced; the newest, last
                        // photo becomes selected.
                        Photos.Clear();
                        Photos = new ObservableCollection<PhotoCaptured>(photosList);
                        SelectedPhoto = Photos.SafeLastOrDefault();
                        RaisePropertyChanged(() => HasPhotos);                        
                    });

                    // Refreshes menu state, for example enabling clean once a photo exists.
                    await UpdateAvailableContextCommandsAsync();
                }
                catch (Exception exc)
                {
                    Trace(this.GetType().Name + ".OnCapture error: " + exc.Message);
                    await LoggingManager.Instance.ErrorAsync(exc);
                    await this.PublishErrorNotificationAsync(this.TextSource.GetText("Message_Error_UnexpectedTryAgain"));
                }
            },
            TextSource.GetText("Message_Busy_Processing"), false);
        }

        private async void OnDeletePhoto()
        {
            // The page index must fall inside Photos; otherwise nothing is removed, but the
            // notifications and menu refresh below still run.
            if (CurrentPageIndex >= 0 && CurrentPageIndex < Photos.Count)
            {
                _hasChanges = true;
                // Example: with 3 photos on page 1, the middle photo is removed, TotalTakenPhotos
                // drops to 2 and selection moves to the first photo.
                TotalTakenPhotos = TotalTakenPhotos - 1;
                PhotoCaptured photoToRemove = Photos[CurrentPageIndex];
                // Removed from the presentation first, then from the local collection, and finally
                // its resources are disposed.
                await TypedPresentation.RemovePhotoAsync(photoToRemove.PhotoKey);
                Photos.Remove(photoToRemove);
                photoToRemove.Dispose();
                SelectedPhoto = Photos.SafeFirstOrDefault();
            }
            // Raised explicitly because Remove mutates the collection without changing the Photos
            // reference.
            await RaisePropertyChanged(() => HasPhotos);
			await RaisePropertyChanged(() => PageSubTitle);
			await UpdateAvailableContextCommandsAsync();
		}

        protected async override Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);
            // On error the page stays open with a notification; any other result closes it.
            if (submitMessage.Result == SubmitResultEnum.Error)
            {
                await this.PublishErrorNotificationAsync(submitMessage.Message);
            }
            else
            {
                CloseViewModel();
                // Published after closing so the photo list detail item reloads.
                await NotificationManager.DelayedPublishAsync(new NotificationDetailItemRefreshMessage(this, ALVIVODetailItemTypeEnum.PhotoList), "DEFAULT", true);
            }
        }

        private void CloseViewModel()
        {
            // Releases each photo's stream before clearing, then closes and removes this view
            // model's context.
            foreach (PhotoCaptured photo in Photos)
            {
                if (photo.PhotoStream != null)
                    photo.PhotoStream.Dispose();
            }
            Photos.SafeClear();
            CloseAndRemoveContext(this);
        }

        /// <summary>
        /// Test variant that hands the given bytes to the engine's UITestCapture instead of taking
        /// a real photo.
        /// </summary>
        public override void UITestOnTakePhoto(byte[] iconBytes)
        {
            try
            {
                CaptureEngineFactory.GetCaptureEngine(AssistantCaptureAppEnum.Other)
                                    .UITestCapture(UITestOnCapture, iconBytes);
            }
            catch (Exception exc)
            {
                LoggingManager.Instance.ErrorAsync(exc);
            }
        }

        /// <summary>
        /// Mirrors OnCapture, but it checks ThumbnailStream instead of running the empty-photo
        /// check.
        /// </summary>
        private void UITestOnCapture(CaptureEngineResult result)
        {
            DoWorkAsync(async () =>
            {
                try
                {
                    Trace(this.GetType().Name + ".OnCapture - " + result.PhotoPath);

                    LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

                    List<PhotoCaptured> photosList = new List<PhotoCaptured>(Photos);

                    // Only a result with a thumbnail adds a photo; otherwise the current list is
                    // republished unchanged.
                    if (result.ThumbnailStream != null)
                    {
                        _hasChanges = true;
                        TotalTakenPhotos = TotalTakenPhotos + 1;
                        string photoName = await TypedPresentation.AddPhotoAsync(result.PhotoPath, result.ThumbnailPath);
                        photosList.Add(new PhotoCaptured(this, result.ThumbnailStream, photoName));
                    }                    

                    InvokeOnMainThread(() =>
                    {
                        Photos.Clear();
                        Photos = new ObservableCollection<PhotoCaptured>(photosList);
                        SelectedPhoto = Photos.SafeLastOrDefault();
                        RaisePropertyChanged(() => HasPhotos);
                    });

                    await UpdateAvailableContextCommandsAsync();
                }
                catch (Exception exc)
                {
                    Trace(this.GetType().Name + ".OnCapture error: " + exc.Message);
                    LoggingManager.Instance.ErrorAsync(exc);
                    await this.PublishErrorNotificationAsync(this.TextSource.GetText("Message_Error_UnexpectedTryAgain"));
                }
            },
            TextSource.GetText("Message_Busy_Processing"), false);
        }
	}
}
