using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Preview.Execution;
using PelviDor.Mobile.Business.Logic.Operation;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// The signature (or the stamp or mailbox photo taken instead) of the execution in progress.
    /// </summary>
    public class ExecutionSignaturesPreviewsViewModel : ExecutionPreviewsViewModelBase
    {
        public ExecutionSignaturesPreviewsViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        protected override async Task<IList<ExecutionPreviewModel>> CreatePreviewsAsync()
        {
            var previews = new List<ExecutionPreviewModel>();
            MemoryStream signature = CurrentExecution.Instance.Execution?.Signature;
            if (signature != null && signature.Length > 0)
            {
                // A copy is read, so the execution's stream keeps its position.
                using (var copy = new MemoryStream(signature.ToArray()))
                {
                    previews.Add(await ExecutionPreviewModel.GetInstanceAsync(copy, PageTitle));
                }
            }

            return previews;
        }

        /// <summary>
        /// The analytics name follows the kind of signature shown.
        /// </summary>
        protected override Task<string> GetHintForAnalyticsAsync()
            => Task.FromResult(CurrentExecution.Instance.Execution?.SignatureType.ToString());
    }
}
