/*
 * Contract for an asynchronous source that returns the full set of state parameter value records.
 */
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Libraries.Interfaces.Anomalies
{
    public interface IStateParameterValuesList
    {
        Task<IEnumerable<StateParameterValues>> GetStateParameterValuesAsync();
    }
}
