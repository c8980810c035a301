/*
 * Stores operation signatures and photos as encrypted image files in private storage and queues
 * each saved file for upload. Each save asks a path manager for a destination folder, which may be
 * the default, an alternative or none. Photo saves then draw the picture into a composite image
 * with title, date and services text, write it with the shared files password, and retry once on
 * an alternative folder when the first write fails. Results are combined as ImageSaveEnum flags,
 * which GetImageSaveGlobalResult reduces to a 0/1/2 severity. Every successful write registers one
 * pending FileUpload per target operation in the FileUploadList singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Plugins.Image;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Core.Services.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    /// <summary>
    /// Static entry point for image persistence; all state is the lazily resolved service cache
    /// below plus the public formatting settings.
    /// </summary>
    public static class ServiceImages
    {
        /// <summary>
        /// Backing fields for the properties below; each is filled from the MvvmCross IoC container
        /// on first access and then reused for every later call.
        /// </summary>
        private static IStorageManager _storageManager;
        private static IImageGenerator _imageGenerator;
        private static IDevice _device;
        private static ITextLanguageBinder _textSource;
        private static IAppInfo _appInfo;
        private static IAsyncLoadableFactory<IPathManager> _pathManagerFactory;
        private static IAsyncLoadableFactory<IAllOperationTypes> _allOperationTypesFactory;

        public static int BaseWidth = 640;
        public static int BaseHeight = 480;
        /// <summary>
        /// Format for the date stamp drawn on photos saved through SavePhotoStreamAsync; signatures
        /// saved by SaveExecutionImageAsync format their date through
        /// OperationExecutionExtensions.GetFormattedDate instead, so changing this does not affect
        /// them.
        /// </summary>
        public static string DateFormat = "dd/MM/yyy HH:mm";

        /// <summary>
        /// Each accessor resolves its service once and caches it, so the container must have the
        /// registration before the first save call.
        /// </summary>
        private static IStorageManager StorageManager =>
            _storageManager ?? (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        private static IImageGenerator ImageGenerator =>
            _imageGenerator ?? (_imageGenerator = Mvx.IoCProvider.Resolve<IImageGenerator>());

        private static IDevice Device =>
            _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());

        private static ITextLanguageBinder TextSource =>
            _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

        private static IAppInfo AppInfo =>
            _appInfo ?? (_appInfo = Mvx.IoCProvider.Resolve<IAppInfo>());

        private static IAsyncLoadableFactory<IPathManager> PathManagerFactory =>
            _pathManagerFactory ?? (_pathManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IPathManager>>());

        private static IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory =>
            _allOperationTypesFactory ?? (_allOperationTypesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllOperationTypes>>());

        /// <summary>
        /// Every encrypted write in this class uses this value as its key.
        /// </summary>
        private static string Password => AppInfo.FilesPassword;

        /// <summary>
        /// Builds and saves the signature image of an execution, then queues it for upload against
        /// every entry of operationIds. Unlike photo saves, there is no retry on an alternative
        /// folder when the write fails. The returned value starts as Ok and becomes
        /// UsingAlternativeSignaturePath when the path manager could only give the alternative
        /// folder.
        /// </summary>
        public static async Task<ImageSaveEnum> SaveExecutionImageAsync(OperationExecution executionInfo, Dictionary<Guid, string> operationIds, string parentServiceNumber, string parentServiceState)
        {
            await LoggingManager.Instance.LogImagesInfoAsync(">>>>> SIGNATURE IMAGES SAVE STARTED <<<<<");
            await LoggingManager.Instance.LogImagesInfoAsync($"Main service number: {parentServiceNumber}");
            await LoggingManager.Instance.LogImagesInfoAsync($"Number of services: {executionInfo.GetCompletedServices().Count + executionInfo.GetPartialServices().Count}");
            ImageSaveEnum result = ImageSaveEnum.Ok;
            await LoggingManager.Instance.LogImagesInfoAsync("Getting signature images path...");
            (PathTypeEnum pathType, string path) = await (await PathManagerFactory.LoadAndGetInstanceAsync()).GetSignatureLocationAsync();

            // No usable folder: nothing is generated, written or queued.
            if (pathType == PathTypeEnum.None)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to get a valid path (none available). Signature save interrupted...");
                return ImageSaveEnum.NoPathsAvailable;
            }

            // Plain assignment is enough here because result still holds its initial Ok value.
            if (pathType == PathTypeEnum.Alternative)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to get signatures default path...");
                result = ImageSaveEnum.UsingAlternativeSignaturePath;
            }
            await LoggingManager.Instance.LogImagesInfoAsync($"Signature path used: {path}");

            // The name comes from the service number, execution date, the execution's SignatureID
            // and the state, with no fresh Guid, so the same execution always maps to the same
            // file name.
            var signatureFilename = PathManager.GetImageFilename(parentServiceNumber, executionInfo.Date, executionInfo.SignatureID, parentServiceState);
            var signatureFileLocation = StorageManager.PathCombine(path, signatureFilename);
            await LoggingManager.Instance.LogImagesInfoAsync($"Image filename: {signatureFilename}");

            // Stays FileSaveError unless the try block runs to its end.
            AlvivoImageResultEnum partialResult = AlvivoImageResultEnum.FileSaveError;

            try
            {
                // Only Image and Drawing captures are turned to grayscale; a SignaturePad capture
                // keeps its colours.
                bool convertToGrayScale = executionInfo.SignatureType == SignatureCaptureTypeEnum.Image || executionInfo.SignatureType == SignatureCaptureTypeEnum.Drawing;
                // Also awaited inside the try, so a failure while building the title or services
                // text is caught and reported like a write error.
                ImageInfo signatureInfo = new ImageInfo
                {
                    ImageStream = executionInfo.Signature,
                    SignerName = executionInfo.AcknowledgedBy,
                    FormattedDate = OperationExecutionExtensions.GetFormattedDate(executionInfo.Date),
                    OperationTitle = await executionInfo.GetCompletedServicesTitleAsync(AllOperationTypesFactory),
                    ServicesInfo = executionInfo.GetServicesImageDescription(true, TextSource),
                    ConvertToGrayscale = convertToGrayScale
                };

                // A pad capture without a stream still produces an image; the signer line then
                // shows the localized no-signature label instead of the acknowledging person's
                // name.
                if (executionInfo.SignatureType == SignatureCaptureTypeEnum.SignaturePad && signatureInfo.ImageStream == null)
                {
                    signatureInfo.SignerName = TextSource.GetText("Label_item_NoSignature");
                }

                // The generator returns the composite image; its bytes are copied with ToArray
                // before the stream is disposed.
                using (MemoryStream completeSignature = ImageGenerator.GenerateImage(signatureInfo))
                {
                    await StorageManager.WriteEncryptedFileAsync(StorageLocation.Private, StorageMode.Write, signatureFileLocation, completeSignature.ToArray(), Password);
                }

                partialResult = AlvivoImageResultEnum.Ok;
            }
            catch (Exception e)
            {
                // Any exception from image generation or the encrypted write lands here and is
                // logged with the exception details.
                await LoggingManager.Instance.LogImagesExceptionAsync(AlvivoImageResultEnum.FileSaveError.ToString(), e);
                partialResult = AlvivoImageResultEnum.FileSaveError;
            }

            if (partialResult == AlvivoImageResultEnum.Ok)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Signature image sucessfuly saved...");
                result |= ImageSaveEnum.Ok;

                // One pending upload entry per operation id, all pointing to the same file.
                await AddNewFileUploadAsync(signatureFileLocation, operationIds, FileUploadTypeEnum.Signature);
            }
            else
            {
                // The failure is only logged: no upload entry is registered and result is left as
                // it was.
                await LoggingManager.Instance.LogImagesInfoAsync("Signature image wasn't saved...");
            }

            return result;
        }

        /// <summary>
        /// Saves all execution photos, including each service's associated detail photo, with a
        /// title that joins the completed services title and the services description.
        /// </summary>
        public static async Task<(ImageSaveEnum, List<string>)> SaveExecutionPhotosAsync(OperationExecution execution, string parentServiceNumber, string state, Dictionary<Guid, string> operationIds)
        {
            PhotosList photos = new PhotosList();

            // Only services that report HasAssociatedDetailPhoto contribute a photo.
            foreach (var service in execution.ServicesExecution)
                if (service.Value.HasAssociatedDetailPhoto)
                    photos.Add(service.Value.AssociatedDetailPhoto);

            // The detail photos are appended to execution.Photos itself, so the execution keeps
            // them afterwards and each call appends them again.
            execution.Photos.AddRange(photos);

            // The '|' separator is split again in SavePhotoStreamAsync into the title and the
            // services line of the image.
            string completedServices = await execution.GetCompletedServicesTitleAsync(AllOperationTypesFactory);
            return await SavePhotosAsync(execution.Photos, execution.Date, parentServiceNumber, completedServices + "|"
                                                                                                + execution.GetServicesImageDescription(TextSource), state, operationIds);
        }

        /// <summary>
        /// Saves an issue's photos and, when asked, the current execution's signature, both titled
        /// with the anomaly state name and the issue's services description.
        /// </summary>
        public static async Task<(ImageSaveEnum Result, List<string> FileNames)> SaveIssueImagesAsync(IssueSave issueInfo, DateTime currentDate, Dictionary<Guid, string> operationIds, bool issueHasSignature)
        {
            await LoggingManager.Instance.LogImagesInfoAsync(">>>>> ISSUE IMAGES SAVE STARTED <<<<<");
            await LoggingManager.Instance.LogImagesInfoAsync($"Main service number: {issueInfo.Issue.ParentServiceNumber}");

            // First throws InvalidOperationException when no state has a G3Code equal to the issue
            // code, so an unknown code aborts the save before any file is written.
            States anomalyState = (await Mvx.IoCProvider.Resolve<IStatesList>().GetStatesAsync()).First(s => s.G3Code == issueInfo.Issue.IssueCode);
            string anomalyStateName = anomalyState.Name;
            // Example: state name "X" and description "Y" give "X|Y", which later becomes title
            // "X" and services line "Y".
            string title = $"{anomalyStateName}|{issueInfo.GetServicesImageDescription()}";

            (ImageSaveEnum photosResult, List<string> photosFilenames) = await SavePhotosAsync(issueInfo.Issue.PhotoList, currentDate, issueInfo.Issue.ParentServiceNumber, title, anomalyState.G2Code, operationIds);

            // Default used when no signature is requested, so the combined result then equals the
            // photo result.
            ImageSaveEnum signatureResult = ImageSaveEnum.Ok;

            // Any photo result other than exactly Ok, including the alternative-path flag, stops
            // here: the signature is skipped and an empty name list is returned even if some
            // photos were written.
            if (photosResult != ImageSaveEnum.Ok)
                return (photosResult, new List<string>());
            
            // The signature comes from CurrentExecution.Instance, not from issueInfo, and is saved
            // with the issue code as its state and without grayscale; its file names are not
            // returned.
            if (issueHasSignature)
            {
                signatureResult = (await SavePhotoStreamAsync(CurrentExecution.Instance.Execution.Signature, currentDate, issueInfo.Issue.ParentServiceNumber, title, issueInfo.Issue.IssueCode, operationIds, convertToGrayScale: false)).Item1;
            }

            // Flags of both saves are combined so the caller can pass the value to
            // GetImageSaveGlobalResult.
            return (photosResult | signatureResult, photosFilenames);
        }

        /// <summary>
        /// Copies each document photo of the execution into the document folder without drawing any
        /// overlay, retrying once on the alternative document folder when the write fails. A photo
        /// that cannot be stored is skipped and the loop goes on with the next one, so the returned
        /// flags may mix outcomes of several photos.
        /// </summary>
        public static async Task<(ImageSaveEnum, List<string>)> SaveObligatoryPhotosAsync(OperationExecution execution, string parentServiceNumber, string state, Dictionary<Guid, string> operationIds)
        {
            List<string> filenames = new List<string>();
            ImageSaveEnum result = ImageSaveEnum.Ok;
            await LoggingManager.Instance.LogImagesInfoAsync("Saving document photos...");
            await LoggingManager.Instance.LogImagesInfoAsync($"Number of photos: {execution.DocumentPhotos.Count}");
            // All document photos share the execution date; uniqueness of their names comes from
            // the Guid generated per photo.
            DateTime photoDate = execution.Date;

            foreach (var photo in execution.DocumentPhotos)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Getting photo images path...");
                // The path manager is loaded again for every photo and reused below for the
                // alternative folder lookup.
                var manager = await PathManagerFactory.LoadAndGetInstanceAsync();
                (var pathType, string path) = await manager.GetDocumentPathAsync();
                // Only this photo is skipped; its name is not added to the list and the loop
                // continues.
                if (pathType == PathTypeEnum.None)
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Unable to get a valid path (none available). Photo save interrupted...");
                    result |= ImageSaveEnum.NoPathsAvailable;
                    continue;
                }
                if (pathType == PathTypeEnum.Alternative)
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Unable to use photos default path...");
                    result |= ImageSaveEnum.UsingAlternativeDestPath;
                }
                await LoggingManager.Instance.LogImagesInfoAsync($"Photos path used: {path}");

                // The name is recorded before the write, so the returned list also holds names of
                // photos whose writes later failed.
                string photoFilename = PathManager.GetDocumentPhotoFilename(parentServiceNumber, photoDate, Guid.NewGuid(), state, photo.SelectedCaptureType);
                filenames.Add(photoFilename);
                string photoFileLocation = StorageManager.PathCombine(path, photoFilename);
                await LoggingManager.Instance.LogImagesInfoAsync($"Image filename: {photoFilename}");

                // Reads the source bytes from private storage and writes them encrypted as they
                // are, without the generator.
                var partialResult = await WriteFileAsync(photoFileLocation, photo.Photo);

                if (partialResult != AlvivoImageResultEnum.Ok)
                {
                    // The first attempt already used the alternative folder, so there is no
                    // further fallback for this photo.
                    if (pathType == PathTypeEnum.Alternative)
                    {
                        await
                            LoggingManager.Instance.LogImagesInfoAsync(
                                "Unable to get the default or alternative path to save the photo. Photo save interrupted...");
                        result |= ImageSaveEnum.PhotoCompleteWriteError;
                        continue;
                    }
                    await LoggingManager.Instance.LogImagesInfoAsync("Unable to save the photo in the default path. Trying to use the alternative path...");
                    result |= ImageSaveEnum.UsingAlternativeDestPath;
                    // Reset so a failed alternative lookup below leaves this photo counted as not
                    // saved.
                    partialResult = AlvivoImageResultEnum.FileSaveError;

                    // The alternative lookup returns only a string; the none case is signalled by
                    // the string value of PathTypeEnum.None, which the next line compares against.
                    path = await manager.GetAlternativeDocumentPathAsync();
                    if (path == PathTypeEnum.None.GetStringVal())
                    {
                        await LoggingManager.Instance.LogImagesInfoAsync("Unable to get the default or alternative path to save the photo. Photo save interrupted...");
                        result |= ImageSaveEnum.PhotoCompleteWriteError;
                        continue;
                    }
                    await LoggingManager.Instance.LogImagesInfoAsync($"Photo path used: {path}");
                    photoFileLocation = StorageManager.PathCombine(path, photoFilename);

                    partialResult = await WriteFileAsync(photoFileLocation, photo.Photo);
                    // Example: a default-path failure followed by a successful retry leaves
                    // UsingAlternativeDestPath set without PhotoCompleteWriteError, which
                    // GetImageSaveGlobalResult rates 1.
                    result |= partialResult != AlvivoImageResultEnum.Ok
                        ? ImageSaveEnum.PhotoCompleteWriteError
                        : ImageSaveEnum.Ok;
                }
                if (partialResult == AlvivoImageResultEnum.Ok)
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Photo image sucessfuly saved...");
                    result |= ImageSaveEnum.Ok;

                    // Queued as DocumentPhoto, with the retry location when the fallback was used.
                    await AddNewFileUploadAsync(photoFileLocation, operationIds, FileUploadTypeEnum.DocumentPhoto);
                }
                else
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Photo image wasn't saved...");
                }
            }

            return (result, filenames);
        }

        /// <summary>
        /// Saves a single manifest photo given by full path and returns the flags with its file
        /// name.
        /// </summary>
        public static async Task<(ImageSaveEnum, string)> SaveManifestPhotoAsync(string manifestPhotoPath, string parentServiceNumber, string description, string title, string state, DateTime dateTime, Dictionary<Guid, string> operationIds)
        {
            await LoggingManager.Instance.LogImagesInfoAsync(">>>>> MANIFEST IMAGES SAVE STARTED <<<<<");
            await LoggingManager.Instance.LogImagesInfoAsync($"Main service number: {parentServiceNumber}");
            // The path is treated as a full storage path, not a private-storage relative one,
            // because photosUseFullPath is passed as true below.
            PhotosList photos = new PhotosList()
            {
                new PhotoInfo() { Path = manifestPhotoPath }
            };
            // Manifest photos go to the signature folders instead of the photo folders, are queued
            // as ManifestPhoto, and title is passed as the signer name drawn on the image, while
            // description is the title text that gets split on '|'.
            var manager = await PathManagerFactory.LoadAndGetInstanceAsync();
            (var result, List<string> filenames) = await SavePhotosAsync(photos, dateTime, parentServiceNumber, description, state, operationIds, manager.GetSignatureLocationAsync, manager.GetAlternativeSignatureLocationAsync, FileUploadTypeEnum.ManifestPhoto, true, title);
            // FirstOrDefault yields null when no file name was produced, which happens when no
            // folder was available.
            return (result, filenames.FirstOrDefault());
        }

        /// <summary>
        /// Copies a stored photo file to filePath as an encrypted file; a read failure is logged
        /// and reported as FileSaveError instead of being thrown.
        /// </summary>
        private static async Task<AlvivoImageResultEnum> WriteFileAsync(string filePath, PhotoInfo photoInfo)
        {
            try
            {
                // The source path is resolved inside private storage; the byte overload below
                // performs the write.
                var srcFile = await StorageManager.TryReadBinaryFileAsync(StorageLocation.Private, photoInfo.Path);
                return await WriteFileAsync(filePath, srcFile);
            }
            catch (Exception e)
            {
                await LoggingManager.Instance.LogImagesExceptionAsync($"Unable to read file: {filePath}", e);
                return AlvivoImageResultEnum.FileSaveError;
            }
        }

        /// <summary>
        /// Writes the bytes encrypted with the files password into private storage; any exception
        /// is logged and turned into FileSaveError.
        /// </summary>
        private static async Task<AlvivoImageResultEnum> WriteFileAsync(string filePath, byte[] fileContents)
        {
            AlvivoImageResultEnum result = AlvivoImageResultEnum.FileSaveError;

            try
            {
                await StorageManager.WriteEncryptedFileAsync(StorageLocation.Private, StorageMode.Write, filePath, fileContents, Password);
                result = AlvivoImageResultEnum.Ok;
            }
            catch (Exception e)
            {
                await LoggingManager.Instance.LogImagesExceptionAsync(AlvivoImageResultEnum.FileSaveError.ToString(), e);
                result = AlvivoImageResultEnum.FileSaveError;
            }

            return result;
        }

        /// <summary>
        /// Decrypts each photo and saves it through SavePhotoStreamAsync, OR-ing the flags of all
        /// photos and collecting every generated file name. An empty list returns Ok with no names.
        /// The optional delegates and uploadType let callers redirect the destination folders and
        /// the upload category, as SaveManifestPhotoAsync does.
        /// </summary>
        public static async Task<(ImageSaveEnum, List<string>)> SavePhotosAsync(PhotosList photos, DateTime date, string parentServiceNumber, string completedServicesTitle, string state, Dictionary<Guid, string> operationIds,
                                                                                Func<Task<Tuple<PathTypeEnum, string>>> getPhotoLocationFunc = null, Func<Task<string>> getAlternativePhotoLocationFunc = null, FileUploadTypeEnum? uploadType = null, bool photosUseFullPath = false, string signerName = "")
        {
            ImageSaveEnum result = ImageSaveEnum.Ok;
            await LoggingManager.Instance.LogImagesInfoAsync("Saving photos...");
            await LoggingManager.Instance.LogImagesInfoAsync($"Number of photos: {photos.Count}");
            List<string> filenames = new List<string>();

            foreach (var photo in photos)
            {
                // photosUseFullPath picks between the full-path and the private-storage overload
                // of the decrypting read.
                Stream image = await GetImageAsync(photo.Path, photosUseFullPath);
                // The cast requires the decrypted stream to be a MemoryStream; otherwise an
                // InvalidCastException escapes this method uncaught. The stream is disposed only
                // after both the first attempt and any retry are done.
                using (MemoryStream imageStream = (MemoryStream)image)
                {
                    (ImageSaveEnum, List<string>) partialResult = await SavePhotoStreamAsync(imageStream, date, parentServiceNumber, completedServicesTitle, state, operationIds, getPhotoLocationFunc, getAlternativePhotoLocationFunc, uploadType, photosUseFullPath, signerName);
                    // Flags accumulate across photos, so one photo's error flag remains in the
                    // result even when later photos succeed.
                    result |= partialResult.Item1;
                    filenames.AddRange(partialResult.Item2);
                }
            }

            return (result, filenames);
        }

        /// <summary>
        /// Saves one in-memory image as a composite picture, first in the folder given by
        /// getPhotoLocationFunc or the manager's photo location, then once more in the alternative
        /// folder if that write fails. Returns the flags together with a one-element name list, or
        /// an empty list when no folder was available.
        /// </summary>
        private static async Task<(ImageSaveEnum, List<string>)> SavePhotoStreamAsync(MemoryStream imageStream, DateTime date, string parentServiceNumber, string completedServicesTitle, string state, Dictionary<Guid, string> operationIds,
                                                                                      Func<Task<Tuple<PathTypeEnum, string>>> getPhotoLocationFunc = null, Func<Task<string>> getAlternativePhotoLocationFunc = null, FileUploadTypeEnum? uploadType = null, bool photosUseFullPath = false, string signerName = "", bool convertToGrayScale = true, bool overlapWatermark = true)
        {
            ImageSaveEnum result = ImageSaveEnum.Ok;
            List<string> filenames = new List<string>();

            await LoggingManager.Instance.LogImagesInfoAsync("Getting photo images path...");
            // The manager is loaded even when delegates are supplied because it also serves as the
            // fallback for whichever delegate is null.
            var manager = await PathManagerFactory.LoadAndGetInstanceAsync();
            (var pathType, string path) = getPhotoLocationFunc != null ? await getPhotoLocationFunc() : await manager.GetPhotoLocationAsync();

            // Returning early leaves the name list empty, so callers such as
            // SaveManifestPhotoAsync receive no file name.
            if (pathType == PathTypeEnum.None)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to get a valid path (none available). Photo save interrupted...");
                result |= ImageSaveEnum.NoPathsAvailable;

                return (result, filenames);
            }
            // An alternative first folder is only flagged; the write still goes ahead there.
            if (pathType == PathTypeEnum.Alternative)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to use photos default path...");
                result |= ImageSaveEnum.UsingAlternativeDestPath;
            }
            await LoggingManager.Instance.LogImagesInfoAsync($"Photos path used: {path}");

            // A new Guid per call keeps names unique for photos sharing a service, date and state;
            // the same name is reused for the retry, so the recorded name is valid whichever
            // folder ends up holding the file.
            string fileName = PathManager.GetImageFilename(parentServiceNumber, date, Guid.NewGuid(), state);
            filenames.Add(fileName);
            string photoLocation = StorageManager.PathCombine(path, fileName);
            await LoggingManager.Instance.LogImagesInfoAsync($"Image filename: {fileName}");

            AlvivoImageResultEnum partialResult = AlvivoImageResultEnum.FileSaveError;

            var title = completedServicesTitle;
            var servicesInfo = "";
            // Splits "title|services" into two parts; only the first two pieces are used, so
            // "A|B|C" gives title "A" and services line "B". Without a '|' the whole text is the
            // title and the services line is empty.
            if (title.Contains("|"))
            { 
                var splitTitle = title.Split('|');
                title = splitTitle[0];
                servicesInfo = splitTitle[1];
            }

            // First attempt, in the folder chosen above.
            partialResult = await SavePhotoAsync(imageStream,
                date.ToString(DateFormat), title,
                servicesInfo,
                photoLocation, signerName, convertToGrayScale, overlapWatermark);

            if (partialResult != AlvivoImageResultEnum.Ok)
            {
                // There is no second fallback when the first folder was already the alternative
                // one.
                if (pathType == PathTypeEnum.Alternative)
                {
                    await
                        LoggingManager.Instance.LogImagesInfoAsync(
                            "Unable to get the default or alternative path to save the photo. Photo save interrupted...");
                    result |= ImageSaveEnum.PhotoCompleteWriteError;
                    return (result, filenames);
                }
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to save the photo in the default path. Trying to use the alternative path...");
                result |= ImageSaveEnum.UsingAlternativeDestPath;
                partialResult = AlvivoImageResultEnum.FileSaveError;

                // A caller-supplied delegate takes precedence; otherwise the manager's alternative
                // photo location is used.
                path = getAlternativePhotoLocationFunc != null ? await getAlternativePhotoLocationFunc(): await manager.GetAlternativePhotoLocationAsync();
                // The alternative lookup signals no folder with the string value of
                // PathTypeEnum.None instead of a path type.
                if (path == PathTypeEnum.None.GetStringVal())
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Unable to get the default or alternative path to save the photo. Photo save interrupted...");
                    result |= ImageSaveEnum.PhotoCompleteWriteError;
                    return (result, filenames);
                }
                await LoggingManager.Instance.LogImagesInfoAsync($"Photo path used: {path}");
                photoLocation = StorageManager.PathCombine(path, fileName);

                // The retry draws from the same image stream as the first attempt.
                partialResult = await SavePhotoAsync(imageStream, 
                    date.ToString(DateFormat), title,
                    servicesInfo,
                    photoLocation, signerName, convertToGrayScale, overlapWatermark);

                // Only a failed retry adds PhotoCompleteWriteError; on success the
                // UsingAlternativeDestPath flag set above remains.
                result |= partialResult != AlvivoImageResultEnum.Ok ? ImageSaveEnum.PhotoCompleteWriteError : ImageSaveEnum.Ok;
            }

            if (partialResult == AlvivoImageResultEnum.Ok)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Photo image sucessfuly saved...");
                result |= ImageSaveEnum.Ok;

                // Uploads default to the Photo category when no uploadType is given.
                var type = uploadType ?? FileUploadTypeEnum.Photo;
                await AddNewFileUploadAsync(photoLocation, operationIds, type);
            }
            else
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Photo image wasn't saved...");
            }

            return (result, filenames);
        }

        /// <summary>
        /// Composes the final image through the image generator and writes it encrypted; any
        /// exception is logged and reported as FileSaveError, never thrown to the caller.
        /// </summary>
        private static async Task<AlvivoImageResultEnum> SavePhotoAsync(MemoryStream stream, string formattedDate, string title, string servicesInfo, string photoLocation, string signerName, bool convertToGrayScale, bool overlapWatermark)
        {
            AlvivoImageResultEnum result = AlvivoImageResultEnum.FileSaveError;

            try
            {
                ImageInfo photoInfo = new ImageInfo
                {
                    ImageStream = stream, SignerName = signerName, FormattedDate = formattedDate, OperationTitle = title,
                    ServicesInfo = servicesInfo, ConvertToGrayscale = convertToGrayScale
                };

                // The generated stream is disposed once its bytes are copied for the write.
                using (MemoryStream completeImage = ImageGenerator.GenerateImage(photoInfo))
                {
                    await StorageManager.WriteEncryptedFileAsync(StorageLocation.Private, StorageMode.Write, photoLocation,
                        completeImage.ToArray(), Password);
                }

                result = AlvivoImageResultEnum.Ok;
            }
            catch (Exception e)
            {
                await LoggingManager.Instance.LogImagesExceptionAsync(AlvivoImageResultEnum.FileSaveError.ToString(), e);
            }

            return result;
        }

        /// <summary>
        /// Returns the decrypted content of a stored image, keyed with the device id; isFullPath
        /// selects whether path is an absolute storage path or relative to private storage.
        /// </summary>
        public static Task<Stream> GetImageAsync(string path, bool isFullPath = false)
        {
            return isFullPath ? StorageManager.DecryptFileToStreamAsync(path, Device.DeviceId) : StorageManager.DecryptFileToStreamAsync(StorageLocation.Private, path, Device.DeviceId);
        }

        /// <summary>
        /// Registers one pending upload for the file per entry of operationsIds, with the key as
        /// operation id and the value as auxiliary info; an empty dictionary registers nothing and
        /// leaves the file only on disk.
        /// </summary>
        private static async Task AddNewFileUploadAsync(string fileLocation, Dictionary<Guid, string> operationsIds, FileUploadTypeEnum uploadType)
        {
            // FileUploadList.Instance is awaited, so the shared list is obtained asynchronously
            // before entries are added.
            FileUploadList fileUploadList = await FileUploadList.Instance;

            foreach (KeyValuePair<Guid, string> pair in operationsIds)
            {
                await fileUploadList.AddAsync(fileLocation,
                    new FileUpload
                    {
                        FileName = fileLocation,
                        State = FileUploadStateEnum.Pending,
                        CreationDate = DateTime.Now.GetCurrentDateTime(),
                        StateDate = DateTime.Now.GetCurrentDateTime(),
                        FileUploadType = uploadType,
                        AuxInfo = pair.Value,
                        OperationId = pair.Key,
                }
                );
            }
        }

        /// <summary>
        /// Single-operation variant used by the notification saves; the entry carries an empty
        /// AuxInfo.
        /// </summary>
        private static async Task AddNewFileUploadAsync(string fileLocation, FileUploadTypeEnum uploadType, Guid operationGuid)
        {
            FileUploadList fileUploadList = await FileUploadList.Instance;
            await fileUploadList.AddAsync(fileLocation,
                new FileUpload
                {
                    FileName = fileLocation,
                    State = FileUploadStateEnum.Pending,
                    CreationDate = DateTime.Now.GetCurrentDateTime(),
                    StateDate = DateTime.Now.GetCurrentDateTime(),
                    FileUploadType = uploadType,
                    AuxInfo = "",
                    OperationId = operationGuid,
                }
            );
        }

        /// <summary>
        /// Reduces one or two save results to a severity level: 2 when either carries
        /// PhotoCompleteWriteError, else 1 when either carries UsingAlternativeDestPath, else 0.
        /// Flags such as NoPathsAvailable or UsingAlternativeSignaturePath alone do not raise the
        /// level.
        /// </summary>
        public static int GetImageSaveGlobalResult(this ImageSaveEnum photoSaveResult, ImageSaveEnum signatureSaveResult = ImageSaveEnum.Ok)
        {
            // Example: photo result UsingAlternativeDestPath with signature result
            // PhotoCompleteWriteError returns 2, because the write-error check runs first.
            if (photoSaveResult.Has(ImageSaveEnum.PhotoCompleteWriteError) || signatureSaveResult.Has(ImageSaveEnum.PhotoCompleteWriteError))
            {
                return 2;
            }

            if (photoSaveResult.Has(ImageSaveEnum.UsingAlternativeDestPath) || signatureSaveResult.Has(ImageSaveEnum.UsingAlternativeDestPath))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Stores an already rendered notification signature as it is, under the caller's file name
        /// in the signature folder, and queues it as a NotificationSignature upload for one
        /// operation.
        /// </summary>
        public static async Task<ImageSaveEnum> SaveNotificationSignatureImageAsync(string imageName, MemoryStream signatureContent, Guid operationGuid)
        {
            await LoggingManager.Instance.LogImagesInfoAsync(">>>>> SIGNATURE IMAGE SAVE STARTED <<<<<");
            var result = ImageSaveEnum.Ok;

            await LoggingManager.Instance.LogImagesInfoAsync("Getting signature images path...");
            (var pathType, string path) = await (await PathManagerFactory.LoadAndGetInstanceAsync()).GetSignatureLocationAsync();
            if (pathType == PathTypeEnum.None)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to get a valid path (none available). Signature save interrupted...");
                // Assigns and returns in one step; nothing is written or queued.
                return result = ImageSaveEnum.NoPathsAvailable;
            }
            if (pathType == PathTypeEnum.Alternative)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Unable to get signatures default path...");
                result = ImageSaveEnum.UsingAlternativeSignaturePath;
            }
            await LoggingManager.Instance.LogImagesInfoAsync($"Signature path used: {path}");

            // The caller's name is used unchanged, so callers are responsible for its uniqueness
            // in the signature folder.
            var signatureFileLocation = StorageManager.PathCombine(path, imageName);
            await LoggingManager.Instance.LogImagesInfoAsync($"Image filename: {imageName}");

            var partialResult = AlvivoImageResultEnum.FileSaveError;

            try
            {
                // The bytes are written without passing through the image generator.
                await StorageManager.WriteEncryptedFileAsync(StorageLocation.Private, StorageMode.Write, signatureFileLocation, signatureContent.ToArray(), Password);
                partialResult = AlvivoImageResultEnum.Ok;
            }
            catch (Exception e)
            {
                await LoggingManager.Instance.LogImagesExceptionAsync(AlvivoImageResultEnum.FileSaveError.ToString(), e);
                partialResult = AlvivoImageResultEnum.FileSaveError;
            }

            if (partialResult == AlvivoImageResultEnum.Ok)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Signature image sucessfuly saved...");
                result |= ImageSaveEnum.Ok;

                await AddNewFileUploadAsync(signatureFileLocation, FileUploadTypeEnum.NotificationSignature, operationGuid);
            }
            else
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Signature image wasn't saved...");
            }
            return result;
        }
        /// <summary>
        /// Stores a notification photo stream unchanged under the caller's file name in the photo
        /// folder and queues it as a Photo upload for one operation.
        /// </summary>
        public static async Task<ImageSaveEnum> SaveNotificationPhotoImageAsync(string filename,Stream content, Guid operationGuid, bool gray) 
        {
            string photoLocation = "";
            var result = ImageSaveEnum.Ok;
            var partialResult = AlvivoImageResultEnum.FileSaveError;
            // The path lookup is inside the try, so a failing path manager is logged as a save
            // error instead of being thrown.
            try
            {
                (var pathType, string path) = await (await PathManagerFactory.LoadAndGetInstanceAsync()).GetPhotoLocationAsync();
                if (pathType == PathTypeEnum.None)
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Unable to get a valid path (none available). Photo save interrupted...");
                    // Returns at once; nothing is written or queued.
                    return result |= ImageSaveEnum.NoPathsAvailable;
                }
                if (pathType == PathTypeEnum.Alternative)
                {
                    await LoggingManager.Instance.LogImagesInfoAsync("Unable to use photos default path...");
                    result |= ImageSaveEnum.UsingAlternativeDestPath;
                }
                await LoggingManager.Instance.LogImagesInfoAsync($"Photos path used: {path}");

                photoLocation = StorageManager.PathCombine(path, filename);

                using (MemoryStream ms = new MemoryStream())
                {
                    // CopyTo reads from the stream's current position, so the caller must rewind
                    // content beforehand if it has already been read.
                    content.CopyTo(ms);
                    await StorageManager.WriteEncryptedFileAsync(StorageLocation.Private, StorageMode.Write, photoLocation,
                    ms.ToArray(), Password);
                    partialResult = AlvivoImageResultEnum.Ok;
                }
                
            }
            catch (Exception e)
            {
                await LoggingManager.Instance.LogImagesExceptionAsync(AlvivoImageResultEnum.FileSaveError.ToString(), e);
                partialResult = AlvivoImageResultEnum.FileSaveError;
            }

            if (partialResult == AlvivoImageResultEnum.Ok)
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Signature image sucessfuly saved...");
                result |= ImageSaveEnum.Ok;

                // Reached only when the write completed; the queued entry points to the location
                // built from the photo folder and the given file name.
                await AddNewFileUploadAsync(photoLocation, FileUploadTypeEnum.Photo, operationGuid);
            }
            else
            {
                await LoggingManager.Instance.LogImagesInfoAsync("Signature image wasn't saved...");
            }
            return result;
        }
    }
}
