/*
 * Shows the pictures of one operation from the history as pages, switching between its signatures
 * and its photos. Prepare must run first to store OperationId. Initialize then loads the details
 * and shows the signatures, or the photos when the operation has none. Both context options call
 * ShowImagesAsync, which builds the new pages, releases the old images, swaps the collection and
 * refreshes the options. Only the option that leads to the other set is ever active. The page
 * title and the analytics hint follow the current details and side.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.OperationsHistory;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// The signatures and photos kept for the service of an operation of the history, one page a
    /// picture; the options switch between the signatures and the photos.
    /// </summary>
    public class OperationDetailViewModel : PelviDorViewModel, IMvxViewModel<OperationDetailParameters>
    {
        #region Attributes

        /// <summary>
        /// Null until Initialize has loaded it, and it stays null if the lookup finds nothing, so
        /// members read it through ?. or ??.
        /// </summary>
        private OperationDetailsPresentation _details;

        /// <summary>
        /// Starts true, the side Initialize also picks when there are no details.
        /// </summary>
        private bool _showSignatures = true;

        private ObservableCollection<OperationDetailModel> _images = new ObservableCollection<OperationDetailModel>();

        #endregion

        #region Properties

        public System.Guid OperationId { get; private set; }

        public OperationDetailsPresentation Details
        {
            get => _details;
            private set => SetProperty(ref _details, value);
        }

        /// <summary>
        /// Whether the signatures (rather than the photos) are shown.
        /// </summary>
        public bool ShowSignatures
        {
            get => _showSignatures;
            private set => SetProperty(ref _showSignatures, value);
        }

        /// <summary>
        /// The pictures shown, one page each.
        /// </summary>
        public ObservableCollection<OperationDetailModel> Images
        {
            get => _images;
            private set => SetProperty(ref _images, value);
        }

        /// <summary>
        /// Falls back to the base title while the details are not loaded.
        /// </summary>
        public override string PageTitle => Details?.OperationDescription ?? base.PageTitle;

        protected override bool HasBarcodeReader => false;

        #endregion

        public OperationDetailViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public void Prepare(OperationDetailParameters parameter)
        {
            // Only the id is kept here; nothing is loaded until Initialize.
            OperationId = parameter.OperationId;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await DoWorkAsync(async () =>
            {
                // When no details come back, ShowImagesAsync(true) finds no paths, so the
                // signatures side is chosen with an empty Images.
                Details = await PresentationContainer.OperationsHistory.GetDetailsAsync(OperationId);
                // Without signatures the photos are shown first.
                await ShowImagesAsync(Details == null || Details.HasSignatures);
            }, TextSource.GetText("Message_Busy_Loading"));
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // The two switch options are appended after whatever the base provides.
            var options = base.CreateProvidedContextCommands();
            options.Add(new OptionExtended(Constants.OPTIONBASE_SHOW_OPERATION_SIGNATURES, TextSource.GetText(Constants.OPTIONBASE_SHOW_OPERATION_SIGNATURES.ResourceKey), ProcessOptionCommand));
            options.Add(new OptionExtended(Constants.OPTIONBASE_SHOW_OPERATION_PHOTOS, TextSource.GetText(Constants.OPTIONBASE_SHOW_OPERATION_PHOTOS.ResourceKey), ProcessOptionCommand));
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // An option is active only when it leads to the other side and that side has pictures.
            // For example, with signatures showing and photos present, only the photos option is
            // active. When the other side is empty, both options stay inactive.
            AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_SHOW_OPERATION_SIGNATURES, o => o.IsActive = !ShowSignatures && (Details?.HasSignatures ?? false));
            AvailableContextCommands.SafeUpdateOption(Constants.MENUITEMID_SHOW_OPERATION_PHOTOS, o => o.IsActive = ShowSignatures && (Details?.HasPhotos ?? false));
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                // After either switch the base handler also runs for the same id, and its result
                // is returned.
                case Constants.MENUITEMID_SHOW_OPERATION_SIGNATURES:
                    await DoWorkAsync(() => ShowImagesAsync(true), TextSource.GetText("Message_Busy_Loading"));
                    break;
                case Constants.MENUITEMID_SHOW_OPERATION_PHOTOS:
                    await DoWorkAsync(() => ShowImagesAsync(false), TextSource.GetText("Message_Busy_Loading"));
                    break;
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

        /// <summary>
        /// Loads the signatures or the photos of the operation's service; each page is titled
        /// "service n/total".
        /// </summary>
        private async Task ShowImagesAsync(bool signatures)
        {
            // A missing Details or a null list becomes an empty list, giving zero pages.
            IList<string> paths = (signatures ? Details?.Signatures : Details?.Photos) ?? new List<string>();
            var images = new List<OperationDetailModel>();
            for (int i = 0; i < paths.Count; i++)
            {
                // Details is non-null here, because without it the list is empty and the loop
                // never runs. Titles read ServiceNumber, then position/total: three signatures of
                // service 1200 give "1200 1/3", "1200 2/3" and "1200 3/3".
                images.Add(await OperationDetailModel.GetInstanceAsync(paths[i], $"{Details.ServiceNumber} {i + 1}/{paths.Count}"));
            }

            // The old images are released only after every new one has loaded, so if a load
            // throws, the current pages stay as they were.
            DisposeImages();
            // ShowSignatures is set before the options are refreshed, so their active state is
            // worked out from the new side.
            ShowSignatures = signatures;
            Images = new ObservableCollection<OperationDetailModel>(images);
            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Releases each image but leaves the collection in place; the callers either replace it
        /// right after or are disposing.
        /// </summary>
        private void DisposeImages()
        {
            foreach (var image in Images)
            {
                image.DisposeImage();
            }
        }

        /// <summary>
        /// The hint names whichever side is showing when it is asked for.
        /// </summary>
        protected override Task<string> GetHintForAnalyticsAsync()
            => Task.FromResult(ShowSignatures ? Core.Services.Analytics.AnalyticsManager.OperationDetailSignaturesHint : Core.Services.Analytics.AnalyticsManager.OperationDetailPhotosHint);

        protected override void DisposeManagedResources()
        {
            // The images still shown when the view model is disposed are released before the base
            // disposal.
            DisposeImages();
            base.DisposeManagedResources();
        }
    }
}
