/*
 * Keeps the parameters handed to Prepare and answers the base preview class's two content hooks
 * from them, the photo stream and its path. Until Prepare has run, or if Prepare got null, both
 * hooks return null.
 */
using System.IO;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;

namespace PelviDor.Mobile.Application.ViewModels.Preview
{
    /// <summary>
    /// Shows the photo taken for a notification (its thumbnail, handed over as a stream).
    /// </summary>
    public class NotificationPhotoPreviewViewModel : PhotoPreviewViewModel, IMvxViewModel<NotificationPhotoPreviewParameters>
    {
        private NotificationPhotoPreviewParameters _parameters;

        public NotificationPhotoPreviewViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public void Prepare(NotificationPhotoPreviewParameters parameter)
        {
            _parameters = parameter;
        }

        /// <summary>
        /// The stream is passed on as given, not opened or copied here.
        /// </summary>
        protected override Stream GetPhotoContent() => _parameters?.PhotoContent;

        protected override string GetPhotoPath() => _parameters?.PhotoPath;
    }
}
