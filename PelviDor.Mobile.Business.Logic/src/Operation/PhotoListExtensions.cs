/*
 * Deletes photo files from private storage. DeletePhotosAsync deletes each entry's main file and
 * thumbnail one after another through DeleteAsync, then empties the list.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using JalvaNex.Plugins.Storage.Core;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public static class PhotoListExtensions
    {
        public static async Task DeletePhotosAsync(this PhotosList photosList, IStorageManager storageManager)
        {
            foreach (var photoPath in photosList)
            {
                await photoPath.DeleteAsync(storageManager);
            }

            // The list is cleared only after every delete has finished. If a delete throws, the
            // list keeps all of its entries.
            photosList.Clear();
        }

        public static async Task DeleteAsync(this PhotoInfo photo, IStorageManager storageManager)
        {
            // Null entries are skipped, and each path is deleted only when it is set.
            if (photo == null) return;

            if (!string.IsNullOrEmpty(photo.Path))
            {
                await storageManager.DeleteFileAsync(StorageLocation.Private, photo.Path);
            }


            if (!string.IsNullOrEmpty(photo.ThumbnailPath))
            {
                await storageManager.DeleteFileAsync(StorageLocation.Private, photo.ThumbnailPath);
            }

        }
    }
}
