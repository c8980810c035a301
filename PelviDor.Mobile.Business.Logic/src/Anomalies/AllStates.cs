/*
 * Exposes the locally stored states as a syncable list backed by the store's States access. It
 * adds a lookup by G3Code on top of the plain select, and gives the base list a
 * RecordUID-to-RowVersion map for sync comparison.
 */
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Resources.Local;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Anomalies
{
    public class AllStates : SyncableEntityList<States>, IStatesList
    {
        #region Private fields

        private readonly IResourceAccess<States> _dataAccess;

        #endregion Private fields

        #region Protected properties

        protected override IResourceAccess<States> DataAccess
        {
            get { return _dataAccess; }
        }

        #endregion Protected properties

        #region Constructors

        public AllStates(Store store) : base(store)
        {
            // Throws for a null store or a null States access, reporting "States" as the parameter
            // name in both cases.
            _dataAccess = store?.States ?? throw new ArgumentNullException(nameof(store.States));
        }
        #endregion Constructors

        #region Protected methods

        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<States> list)
        {
            // A duplicate RecordUID in the list makes ToDictionary throw ArgumentException.
            return list.ToDictionary(s => s.RecordUID, s => s.RowVersion);
        }
        #endregion Protected methods

        #region IStatesList members

        public Task<IEnumerable<States>> GetStatesAsync()
        {
            return DataAccess.SelectAsync();
        }

        public async Task<States> GetStateByG3CodeAsync(string g3Code)
        {
            // Reloads every state on each call and returns the first whose G3Code equals g3Code by
            // ordinal comparison, or null when none matches. A null g3Code matches only states
            // whose G3Code is null.
            return (await GetStatesAsync()).FirstOrDefault(s => s.G3Code == g3Code);

        }
        #endregion IStatesList members
    }
}
