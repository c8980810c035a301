/*
 * Gives derived screens a Previews collection filled once in Initialize. After the base
 * initialization, the derived CreatePreviewsAsync builds the pages inside DoWorkAsync, which shows
 * a loading message. The result replaces the collection as a whole, raising a property change. On
 * disposal each preview's image is released before the base disposal runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Preview.Execution;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Base of the screens that show, one page each, pictures taken in the execution in progress.
    /// </summary>
    public abstract class ExecutionPreviewsViewModelBase : PelviDorViewModel
    {
        /// <summary>
        /// Starts empty, not null, so disposal can loop over it even if Initialize never finished.
        /// </summary>
        private ObservableCollection<ExecutionPreviewModel> _previews = new ObservableCollection<ExecutionPreviewModel>();

        public ObservableCollection<ExecutionPreviewModel> Previews
        {
            get => _previews;
            private set => SetProperty(ref _previews, value);
        }

        protected override bool HasBarcodeReader => false;

        protected ExecutionPreviewsViewModelBase(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        /// <summary>
        /// The pages to show.
        /// </summary>
        protected abstract Task<IList<ExecutionPreviewModel>> CreatePreviewsAsync();

        public override async Task Initialize()
        {
            await base.Initialize();
            // CreatePreviewsAsync must return a list, not null, because the new collection is
            // built from it.
            await DoWorkAsync(async () => Previews = new ObservableCollection<ExecutionPreviewModel>(await CreatePreviewsAsync()), TextSource.GetText("Message_Busy_Loading"));
        }

        protected override void DisposeManagedResources()
        {
            foreach (var preview in Previews)
            {
                preview.DisposeImage();
            }

            base.DisposeManagedResources();
        }
    }
}
