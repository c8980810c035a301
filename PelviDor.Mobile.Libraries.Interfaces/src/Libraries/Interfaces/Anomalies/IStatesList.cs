/*
 * Contract for reading state records asynchronously, either all at once or as a single record
 * looked up by its G3 code.
 */
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Libraries.Interfaces.Anomalies
{
    public interface IStatesList
    {
        Task<IEnumerable<States>> GetStatesAsync();

        Task<States> GetStateByG3CodeAsync(string g3Code);
    }
}
