using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Preview.Execution;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// The document photos of one capture of the execution in progress, one page each.
    /// </summary>
    public class ExecutionDocumentPreviewsViewModel : ExecutionPreviewsViewModelBase, IMvxViewModel<ExecutionDocumentPreviewsParameters>
    {
        public AssistantCaptureEnum Capture { get; private set; }

        public ExecutionDocumentPreviewsViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public void Prepare(ExecutionDocumentPreviewsParameters parameter)
        {
            Capture = parameter.Capture;
        }

        /// <summary>
        /// Each photo of the capture is read from storage (decrypted when it was stored encrypted;
        /// a relative path is in the app's data folder) and titled "n/total".
        /// </summary>
        protected override async Task<IList<ExecutionPreviewModel>> CreatePreviewsAsync()
        {
            var photos = (CurrentExecution.Instance.Execution?.DocumentPhotos ?? new List<CapturePhoto>())
                .Where(p => p.Capture == Capture && !string.IsNullOrEmpty(p.Photo?.Path))
                .ToList();

            var previews = new List<ExecutionPreviewModel>();
            for (int i = 0; i < photos.Count; i++)
            {
                using (var content = await ServiceImages.GetImageAsync(photos[i].Photo.Path))
                {
                    previews.Add(await ExecutionPreviewModel.GetInstanceAsync(content, $"{i + 1}/{photos.Count}"));
                }
            }

            return previews;
        }
    }
}
