/*
 * Keeps a list of photos together with a dictionary that maps string keys to those same photo
 * objects. Photos added or removed through the indexed methods update both structures.
 * GetIndexedPhotos rebuilds the dictionary with fresh GUID keys whenever its size no longer
 * matches the list.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Common
{
    public class PhotosList : List<PhotoInfo>
    {
        /// <summary>
        /// Its keys are only stable while the counts stay in step; after any rebuild, keys handed
        /// out earlier no longer exist.
        /// </summary>
        Dictionary<string, PhotoInfo> _indexedPhotosList = new Dictionary<string,PhotoInfo>();

        public IDictionary<string, PhotoInfo> GetIndexedPhotos()
        {
            // Only the counts are compared. With 3 photos in the list and 2 entries here, all
            // three get new keys. With equal counts but different photos, the dictionary is
            // returned unchanged.
            if (_indexedPhotosList.Count != this.Count)
            {
                _indexedPhotosList = new Dictionary<string, PhotoInfo>();

                foreach (var photo in this)
                    _indexedPhotosList.Add(System.Guid.NewGuid().ToString(), photo);
            }

            return _indexedPhotosList;
        }

        /// <summary>
        /// An existing key first drops its old photo from both the list and the dictionary, so each
        /// key maps to one photo. The new photo is then appended to the list.
        /// </summary>
        public void AddIndexedPhoto(string key, PhotoInfo photo)
        { 
            if(_indexedPhotosList.ContainsKey(key))
                RemoveIndexedPhoto(key);
            _indexedPhotosList.Add(key, photo);
            this.Add(photo);
        }
        /// <summary>
        /// An unknown key is ignored. List.Remove deletes only the first occurrence equal to the
        /// mapped photo.
        /// </summary>
        public void RemoveIndexedPhoto(string key) 
        { 
            if (_indexedPhotosList.ContainsKey(key))
            {
                this.Remove(_indexedPhotosList[key]);
                _indexedPhotosList.Remove(key);
            }
        }
        /// <summary>
        /// Clears only the dictionary; the list keeps its photos. The next GetIndexedPhotos call on
        /// a non-empty list therefore rebuilds every key.
        /// </summary>
        public void ClearIndexedPhotos() { _indexedPhotosList.Clear(); }
    }
}
