/*
 * Shows the details of one service inside a services detail parent, exposes commands for item
 * clicks, photo capture and selection of a non-documented service, and swaps in new detail
 * presentations on request. Item clicks are honored only while the parent allows payment data
 * changes, and each click is dispatched by category to photo capture or to volume toggling. A
 * captured photo passes through picker callbacks: OnPhotoStream stores it on the service, removes
 * the temporary files and keeps the thumbnail as the displayed photo. The media picker and storage
 * manager are resolved lazily from the IoC container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using GeoJSON.Net;
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Details;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using MvvmCross.Commands;

namespace PelviDor.Mobile.Application.ViewModels.Details
{
    public class ServiceDetailViewModel : PelviDorChildViewModel<ServicesDetailViewModel>
    {
        #region Members

        private IDetailsPresentation _details;

        private IMediaPicker _mediaPicker;

        private IStorageManager _storageManager;

        private readonly ICommand _itemClick;
        private readonly ICommand _takePhotoCommand;
        private readonly ICommand _nonDocumentedServiceSelectedCommand;

        #endregion

        #region Properties

        protected ServiceDetailsPresentation TypedPresentation => PresentationContainer.ServiceDetails;

        /// <summary>
        /// Follows the current details, so any change of Details needs a separate change notice for
        /// this title.
        /// </summary>
        public override string PageTitle => Details.Title;

        /// <summary>
        /// The setter raises a change only when a different instance is assigned.
        /// </summary>
        [DependsOn("Parent.ServiceDetail")]
        public IDetailsPresentation Details
        {
            get => _details;
            private set
            {
                if (_details != value)
                {
                    _details = value;
                    RaisePropertyChanged(() => Details);
                }
            }
        }

        public IMediaPicker MediaPicker => _mediaPicker ?? (_mediaPicker = Mvx.IoCProvider.Resolve<IMediaPicker>());

        public IStorageManager StorageManager => _storageManager ?? (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        /// <summary>
        /// Read from the parent on every access and not cached here.
        /// </summary>
        public bool IsOnline => Parent.IsOnline;

        public ICommand ItemClick => _itemClick;

        public ICommand TakePhotoCommand => _takePhotoCommand;

        public ICommand NonDocumentedServiceSelectedCommand =>  _nonDocumentedServiceSelectedCommand;

        #endregion

        #region Constructors

        public ServiceDetailViewModel(ServicesDetailViewModel parent, IDetailsPresentation details) : base(parent)
        {
            // Details must be present because the title and the click and photo handlers read from
            // it.
            if (details == null)
            {
                throw new ArgumentNullException(nameof(details));
            }

            Details = details;


            // Commands are created once and kept in readonly fields, so bindings always see the
            // same instances.
            _itemClick = new MvxCommand<IServicePresentation>(OnItemClick);
            _takePhotoCommand = new MvxCommand(OnTakePhoto);
            _nonDocumentedServiceSelectedCommand = new MvxCommand(OnNonDocumentedServiceSelected);

        }

        #endregion

        #region Privates Methods

        private void OnItemClick(IServicePresentation itemClicked)
        {
            // Clicks do nothing while the parent disallows payment data changes, and a null item
            // is ignored.
            if (Parent.AllowPaymentDataChange)
            {
                if (itemClicked == null) return;
                this.DoWorkAsync(() =>
                {
                    switch (itemClicked.Category)
                    {
                        // Category '15' starts photo capture without awaiting it and completes at
                        // once. Category '2' toggles the volume whose id is parsed as an integer,
                        // so id '7' toggles volume 7. Any other category completes with true.
                        case "15":
                            OnTakePhoto();
                            break;
                        case "2":
                            return Details.ToggleVolumeAsync(Convert.ToInt32(itemClicked.Id));
                    }
                    return Task.FromResult(true);
                }, TextSource.GetText("Message_Busy_Processing"),false);
             
            }
        }

        /// <summary>
        /// This is async void, so failures are caught and logged here; the picker reports its
        /// outcome through the three callbacks rather than a return value.
        /// </summary>
        private async void OnTakePhoto()
        {
            try
            {
                // Photos are limited to 640 high by 480 wide and written under TempImages, with a
                // thumbnail requested.
                var options = new StoreCameraOptions()
                {
                    MaxHeight = 640,
                    MaxWidth = 480,
                    Directory = "TempImages",
                    CreateThumbnail = true
                };

                await MediaPicker.TakePhotoAsync(OnPhotoStream, OnPhotoCanceled, OnPhotoError, options);

            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        private async void OnPhotoStream(TakePhotoResult result)
        {

            await LoggingManager.Instance.InfoAsync("Photo captured to '{0}'", result.PhotoPath);

            try
            {
                // A result without a photo stream is ignored after its path is logged.
                if (result.PhotoStream != null)
                {

                    // The previous photo stream is released before it is replaced at the end of
                    // this block.
                    if (Details.Photo != null)
                        Details.Photo.Dispose();

                    // The photo is stored against the current service number before the temporary
                    // files on disk are removed.
                    await PresentationContainer.ServiceDetails.AddPhotoAsync(Details.Service.Number, result);

                    await StorageManager.DeleteFileAsync(result.PhotoPath);

                    if (result.HasThumbnailStream)
                    {
                        await StorageManager.DeleteFileAsync(result.ThumbnailPath);
                    }

                    // The full-size stream is released and only the thumbnail stays on screen; the
                    // photo becomes null if the thumbnail is not a memory stream.
                    result.PhotoStream.Dispose();
                    Details.Photo = result.ThumbnailStream as System.IO.MemoryStream;

                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
            
        }

        /// <summary>
        /// Logs the failure and shows the user a persistent, generic retry message.
        /// </summary>
        private void OnPhotoError(Exception ex)
        {
            LoggingManager.Instance.ErrorAsync(ex);
            PublishErrorNotificationAsync(TextSource.GetText("Message_Error_UnexpectedTryAgain"), NotificationModeEnum.Persistent, "DEFAULT");
        }

        private void OnPhotoCanceled()
        {
            LoggingManager.Instance.InfoAsync("Capture photo was canceled");
        }

        /// <summary>
        /// Asks the parent to refresh its contextual commands after the selection.
        /// </summary>
        private void OnNonDocumentedServiceSelected()
        {
            Parent.UpdateAvailableContextCommandsAsync();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Raises Details again and PageTitle, since the title is derived from Details and would
        /// otherwise stay stale in bindings.
        /// </summary>
        public void ReplaceDetails(IDetailsPresentation detailsPresentation)
        {
            Details = detailsPresentation;
            RaisePropertyChanged(()=>Details);
            RaisePropertyChanged(()=>PageTitle);
        }

        #endregion

    }

}
