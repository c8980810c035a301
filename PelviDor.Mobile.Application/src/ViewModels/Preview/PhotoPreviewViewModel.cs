using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Plugins.BitmapCreator;

namespace PelviDor.Mobile.Application.ViewModels.Preview
{
    /// <summary>
    /// Base of the screens that show one photo at full size: the photo is read from the stream
    /// handed over or from its file, and kept as the bitmap the view draws.
    /// </summary>
    public abstract class PhotoPreviewViewModel : PelviDorViewModel
    {
        private IBitmap _image;

        protected IBitmapCreator BitmapCreator => Mvx.IoCProvider.Resolve<IBitmapCreator>();

        protected override bool HasBarcodeReader => false;

        public IBitmap Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>
        /// The pages the preview screens' pager shows: the photo, as an image preview of its own
        /// copy of the content.
        /// </summary>
        public ObservableCollection<ImagePreviewModel> Previews { get; } = new ObservableCollection<ImagePreviewModel>();

        protected PhotoPreviewViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        /// <summary>
        /// The photo's content (at its start), or null to read it from <see cref="GetPhotoPath"/>.
        /// </summary>
        protected abstract Stream GetPhotoContent();

        protected abstract string GetPhotoPath();

        public override async Task Initialize()
        {
            await base.Initialize();

            Stream content = GetPhotoContent();
            if (content == null && !string.IsNullOrEmpty(GetPhotoPath()))
            {
                byte[] bytes = await StorageManager.TryReadBinaryFileAsync(JalvaNex.Plugins.Storage.Core.StorageLocation.Root, GetPhotoPath());
                content = bytes != null ? new MemoryStream(bytes) : null;
            }

            if (content != null)
            {
                content.Seek(0, SeekOrigin.Begin);
                Image = await BitmapCreator.CreateBitmapAsync(content);

                var page = new MemoryStream();
                content.Seek(0, SeekOrigin.Begin);
                await content.CopyToAsync(page);
                Previews.Add(new ImagePreviewModel(PageTitle, page));
            }
        }

        protected override void DisposeManagedResources()
        {
            Image?.Dispose();
            Image = null;
            foreach (var preview in Previews)
            {
                preview.Dispose();
            }
            base.DisposeManagedResources();
        }
    }
}
