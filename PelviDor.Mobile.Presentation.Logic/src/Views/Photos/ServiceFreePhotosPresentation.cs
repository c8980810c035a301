/*
 * Manages a free-form photo collection keyed by strings, on top of the PhotosList that the base
 * class resolves for a chosen context. InitializeAsync(PhotosContextEnum) must run first, because
 * it stores the context and builds Photos. The parameterless override does nothing. Adding a photo
 * moves the files, records the returned paths in the logic list, updates or creates the matching
 * PhotoPresentation and persists. Removing and accepting change only the logic list, then persist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using System;

namespace PelviDor.Mobile.Presentation.Logic.Views.Photos
{
    public class ServiceFreePhotosPresentation : ServicePhotosPresentation
    {
        private PhotosContextEnum _photosContext;

        public ServiceFreePhotosPresentation(string context) : base(context)
        {

        }

        /// <summary>
        /// Each call replaces Photos with a new list, so PhotoPresentation objects from an earlier
        /// call are dropped.
        /// </summary>
        public Task InitializeAsync(PhotosContextEnum photosContext)
        {
            _photosContext = photosContext;

            Photos = new List<PhotoPresentation>();
            foreach (var photoPair in GetLogicPhotos(photosContext).GetIndexedPhotos())
            {
                Photos.Add(new PhotoPresentation(this)
                {
                    Key = photoPair.Key,
                    SubTitle = "",
                    Path = photoPair.Value.Path,
                    ThumbnailPath = photoPair.Value.ThumbnailPath
                });
            }

            return Task.FromResult(true);
        }

        public override Task InitializeAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Accepting clears every indexed photo of the stored context before persisting. The
        /// parameters are not read.
        /// </summary>
        public override async Task AcceptChangesAsync(params object[] parameters)
        {
            GetLogicPhotos(_photosContext).ClearIndexedPhotos();

            await PersistExecutionAsync();
        }

        public async Task<string> AddPhotoAsync(string photoPath, string thumbnailPath)
        {
            // A new GUID string becomes the key, so each call adds an entry instead of replacing
            // one, and the caller gets the key back.
            var key = Guid.NewGuid().ToString();
            await AddPhotoAsync(key, photoPath, thumbnailPath);

            return key;
        }

        public async Task AddPhotoAsync(string key, string photoPath, string thumbnailPath)
        {
            // The paths returned by TryMovePhotoAsync, not the paths passed in, are what get
            // stored and shown.
            var relativePhotoPath = await TryMovePhotoAsync(photoPath);
            var relativeThumbnailPath = await TryMovePhotoAsync(thumbnailPath);
            
            GetLogicPhotos(_photosContext).AddIndexedPhoto(key, new PhotoInfo { Path = relativePhotoPath, ThumbnailPath = relativeThumbnailPath });
            
            // An existing key is updated in place, so Photos keeps one PhotoPresentation per key.
            var photo = Photos.FirstOrDefault(p => p.Key == key);
            if (photo == null)
            {
                photo = new PhotoPresentation(this)
                {
                    Key = key,
                    SubTitle = ""
                };
                Photos.Add(photo);
            }
            photo.Path = relativePhotoPath;
            photo.ThumbnailPath = relativeThumbnailPath;

            await PersistExecutionAsync();
        }

        /// <summary>
        /// Only the logic list loses the entry. The matching item remains in Photos until
        /// InitializeAsync rebuilds the list.
        /// </summary>
        public override Task RemovePhotoAsync(string key)
        {
            GetLogicPhotos(_photosContext).RemoveIndexedPhoto(key);
            var task = PersistExecutionAsync();

            return task;
        }
    }
}
