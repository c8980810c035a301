/*
 * Looks up assistant capture types by string id from a source loaded through IAsyncLoadable, and
 * its Count is synchronous.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants
{
    using PelviDor.Mobile.Business.Entities.Operation.Assistants;
    using PelviDor.Mobile.Libraries.Interfaces.Common;
    using System.Threading.Tasks;

    public interface IAssistantsCaptureTypesList : IAsyncLoadable
    {
        Task<AssistantCaptureType> GetCaptureTypeAsync(string id);
        int Count();
    }
}
