/*
 * Declares one asynchronous termination step that returns a bare Task.
 */
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public interface ITerminateLogic
    {
        Task TerminateAsync();
    }
}
