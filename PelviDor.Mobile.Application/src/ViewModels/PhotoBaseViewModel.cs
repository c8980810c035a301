using MvvmCross.Commands;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Base of the screens that take photos: the take-photo command, the count of photos taken,
    /// the check that a capture holds a picture, and the fixed image the UI tests hand in instead
    /// of the camera's.
    /// </summary>
    public abstract class PhotoBaseViewModel : PelviDorViewModel
    {
        private int _totalTakenPhotos;

        private int _currentPageIndex;

        /// <summary>
        /// The photo page shown.
        /// </summary>
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set => SetProperty(ref _currentPageIndex, value);
        }

        public int TotalTakenPhotos
        {
            get => _totalTakenPhotos;
            set => SetProperty(ref _totalTakenPhotos, value);
        }

        public IMvxCommand TakePhotoCommand { get; }

        protected PhotoBaseViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            TakePhotoCommand = new MvxCommand(OnTakePhoto);
        }

        /// <summary>
        /// Opens the camera and keeps what it returns.
        /// </summary>
        protected abstract void OnTakePhoto();

        /// <summary>
        /// Takes the given image as if the camera had returned it.
        /// </summary>
        public abstract void UITestOnTakePhoto(byte[] iconBytes);
    }
}
