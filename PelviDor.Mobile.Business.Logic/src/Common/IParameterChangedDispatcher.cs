/*
 * Contract for handling a batch of parameter list changes, given the parameters manager they
 * belong to.
 */
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public interface IParameterChangedDispatcher
    {
        Task DispatchChangesAsync(IParametersManager parametersManager, IEnumerable<ListItemChange> itemChanges);
    }
}
