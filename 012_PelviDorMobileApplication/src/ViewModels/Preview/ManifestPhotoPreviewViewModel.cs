using System.IO;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;

namespace PelviDor.Mobile.Application.ViewModels.Preview
{
    /// <summary>
    /// Shows the photo of the manifest deliveries, read from its file.
    /// </summary>
    public class ManifestPhotoPreviewViewModel : PhotoPreviewViewModel, IMvxViewModel<ManifestPhotoPreviewParameters>
    {
        private string _photoPath;

        public ManifestPhotoPreviewViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public void Prepare(ManifestPhotoPreviewParameters parameter)
        {
            _photoPath = parameter.PhotoPath;
        }

        protected override Stream GetPhotoContent() => null;

        protected override string GetPhotoPath() => _photoPath;
    }
}
