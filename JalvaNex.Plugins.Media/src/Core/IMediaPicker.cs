using JalvaNex.Plugins.Media.Core.Model;
using System;
using System.IO;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Media.Core
{
    /// <summary>
    /// Each call reports through exactly one of its callbacks, except when the user cancels the
    /// camera or the library pick. An unsupported device throws instead of calling onError.
    /// </summary>
    public interface IMediaPicker
    {
        /// <summary>
        /// Gets a value indicating whether the active Media Picker supports taking pictures by calling the <see cref="TakePhotoAsync"/> methods.
        /// </summary>
        /// <value><c>true</c> if this instance is camera available; otherwise, <c>false</c>.</value>
        bool IsCameraAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the active Media Picker supports taking pictures by calling the <see cref="TakePhotoAsync"/> methods.
        /// </summary>
        /// <value><c>true</c> if this instance is taking photos supported; otherwise, <c>false</c>.</value>
        bool PhotosSupported { get; }

        /// <summary>
        /// Gets a value indicating whether the active Media Picker supports taking videos.
        /// </summary>
        /// <value><c>true</c> if this instance is taking videos supported; otherwise, <c>false</c>.</value>
        bool VideosSupported { get; }

        /// <summary>
        /// Uses default StoreCameraOptions: rotation on, stream returned, no resize, no thumbnail.
        /// </summary>
        Task TakePhotoAsync(Action<TakePhotoResult> onPictureAvailable, Action onCancel, Action<Exception> onError);
        Task TakePhotoAsync(Action<TakePhotoResult> onPictureAvailable, Action onCancel, Action<Exception> onError, StoreCameraOptions options);

        /// <summary>
        /// The callback receives the file path and the stream, and the stream is null if
        /// ReturnImageStream is off. Cancelling the pick calls no callback.
        /// </summary>
        Task GetPictureFromLibraryAsync(Action<string, Stream> onPictureAvailable, Action onCancel, Action<Exception> onError);
        Task GetPictureFromLibraryAsync(Action<string, Stream> onPictureAvailable, Action onCancel, Action<Exception> onError, StoreCameraOptions options);
    }
}
