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

        /// <summary>
        /// The title the manifest's photo is saved with, which its preview's page shows.
        /// </summary>
        public override string PageTitle => TextSource.GetText("Photo_Manifest_Title");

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
