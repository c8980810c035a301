/*
 * Drives photo capture for an assistant: DoCaptureAsync opens the camera through the media picker
 * and routes its photo, cancel and error callbacks to the base engine's capture events.
 * UITestDoCapture instead fakes a capture from the bytes it is given, storing them once as a file
 * and reporting that file with an in-memory thumbnail stream. Storage and resource services are
 * resolved lazily and cached in their fields.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Base;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Storage.Core;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines
{
    internal class PhotoCaptureEngine : BaseCaptureEngine
    {
        private Stream _stream;
        private const string UITestFile = "alvivo_logo_transp2.png";
        private const string UITestImageFolder = "TempImages";
        private IMvxResourceLoader _resourceLoader;
        private IStorageManager _storageManager;

        public override Mobile.Business.Entities.Operation.Assistants.AssistantCaptureAppEnum AssistantCaptureApp => Mobile.Business.Entities.Operation.Assistants.AssistantCaptureAppEnum.Camera;

        protected override async Task DoCaptureAsync()
        {
            try
            {
                // Photos are limited to 640 pixels high and 480 wide, are stored in the folder
                // named by UITestImageFolder, and come with a thumbnail.
                var streamCamera = new StoreCameraOptions
                {
                    MaxHeight = 640,
                    MaxWidth = 480,
                    Directory = UITestImageFolder,
                    CreateThumbnail = true
                };

                // Outcomes arrive only through the three callbacks, not as a return value.
                await MediaPicker.TakePhotoAsync(OnPhotoStream, OnPhotoCanceled, OnPhotoError, streamCamera);
            }
            catch (Exception ex)
            {
                // The logging task is not awaited; a failed start is logged and then raised
                // through the error callback.
                LoggingManager.Instance.ErrorAsync(ex);
                OnCaptureError(ex);
            }
        }

        private void OnPhotoStream(TakePhotoResult obj)
        {
            // Copies every picker field unchanged and tags the result with this engine's Camera
            // app before raising it.
            CaptureEngineResult result =
                new CaptureEngineResult
                {
                    HasPhotoStream = obj.HasPhotoStream,
                    HasThumbnailPath = obj.HasThumbnailPath,
                    HasThumbnailStream = obj.HasThumbnailStream,
                    PhotoPath = obj.PhotoPath,
                    PhotoStream = obj.PhotoStream,
                    ThumbnailPath = obj.ThumbnailPath,
                    ThumbnailStream = obj.ThumbnailStream,
                    App = this.AssistantCaptureApp
                };

            OnCaptureAction(result);
        }

        private void OnPhotoError(Exception ex)
        {
            OnCaptureError(ex);
        }

        private void OnPhotoCanceled()
        {
            OnCaptureCancelled();
        }

        /// <summary>
        /// Resolved from the IoC container on first use and then cached, so later reads skip the
        /// lookup.
        /// </summary>
        protected IMvxResourceLoader ResourceLoader => _resourceLoader ??
            (_resourceLoader = Mvx.IoCProvider.Resolve<IMvxResourceLoader>());

        protected IStorageManager StorageManager => _storageManager ??
            (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        /// <summary>
        /// Because this method is async void, the caller returns at the first await, before the
        /// file check and write finish, and it cannot await the outcome.
        /// </summary>
        protected override async void UITestDoCapture(byte[] iconBytes)
        {
            try
            {
                _stream = new MemoryStream(iconBytes);

                // The file is written only when it is missing, so an existing file keeps the bytes
                // from an earlier run, while ThumbnailStream below always wraps the current
                // iconBytes.
                if (!await StorageManager.FileExistsAsync(StorageLocation.PrivateUnencrypted, StorageManager.PathCombine(UITestImageFolder, UITestFile)))
                {
                    var stream2 = new MemoryStream(iconBytes);

                    await StorageManager.WriteFileAsync(
                        StorageLocation.PrivateUnencrypted,
                        StorageMode.Write,
                        StorageManager.PathCombine(UITestImageFolder, UITestFile),
                        stream2);
                }

                _stream = new MemoryStream(iconBytes);
                // PhotoPath and ThumbnailPath both point at the stored file, and PhotoStream is
                // null with HasPhotoStream false, so receivers get the image through the thumbnail
                // stream or the path.
                var result = new CaptureEngineResult
                {
                    HasPhotoStream = false,
                    HasThumbnailPath = true,
                    HasThumbnailStream = true,
                    PhotoPath = StorageManager.PathCombine(UITestImageFolder, UITestFile),
                    PhotoStream = null,
                    ThumbnailPath = StorageManager.PathCombine(UITestImageFolder, UITestFile),
                    ThumbnailStream = _stream,
                    App = this.AssistantCaptureApp
                };

                OnCaptureAction(result);
            }
            catch (Exception ex)
            {
                // Failures are only logged here; no capture error is raised, so receivers get
                // neither a result nor an error.
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }
    }
}
