using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    /// <summary>
    /// Class for manage the manifest photo list.
    /// </summary>
    public class ManifestPhotoService : IManifestPhotoService
    {
        /// <summary>
        /// Photo's List
        /// </summary>
        private PhotosList _photos = new PhotosList();

        /// <summary>
        /// Gets or sets the Photos list.
        /// </summary>
        /// <value>
        /// The Photos list.
        /// </value>
        public PhotosList Photos
        {
            get => _photos;
            set
            {
                // Only assigns when the new list is a different reference. Setting the same
                // instance again does nothing.
                if (_photos != value)
                {
                    _photos = value;
                }
            }
        }

        /// <summary>
        /// Clears the photo list.
        /// </summary>
        /// <returns>A Task with this operation.</returns>
        public Task ClearAsync()
        {
            // clear photo list
            Photos.Clear();
            // The indexed photos are cleared as well as the list itself, so neither is left
            // holding photos from the previous manifest.
            Photos.ClearIndexedPhotos();
            // All of the work is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }
    }
}
