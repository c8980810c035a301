/*
 * Exposes the locally stored state parameter values as a syncable list. The constructor takes the
 * data access from the store. The base list works through DataAccess and the RowVersion map built
 * here, and GetStateParameterValuesAsync reads rows through that same access.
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
    public class AllStateParameterValues : SyncableEntityList<StateParameterValues>, IStateParameterValuesList
    {
        #region Private fields

        private readonly IResourceAccess<StateParameterValues> _dataAccess;

        #endregion Private fields

        #region Protected properties

        protected override IResourceAccess<StateParameterValues> DataAccess
        {
            get { return _dataAccess; }
        }

        #endregion Protected properties

        #region Constructors

        public AllStateParameterValues(Store store) : base(store)
        {
            // Throws when the store or its StateParameterValues access is null. In both cases the
            // reported parameter name is "StateParameterValues", because nameof keeps only the
            // last member name.
            _dataAccess = store?.StateParameterValues ?? throw new ArgumentNullException(nameof(store.StateParameterValues));
        }

        #endregion Constructors

        #region Protected methods

        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<StateParameterValues> list)
        {
            // Maps each record's RecordUID to its RowVersion. ToDictionary throws
            // ArgumentException if two records share a RecordUID.
            return list.ToDictionary(s => s.RecordUID, s => s.RowVersion);
        }
        #endregion Protected methods

        #region IStateParameterValuesList members

        public async Task<IEnumerable<StateParameterValues>> GetStateParameterValuesAsync()
        {
            try
            {
                // Any exception from the select is caught below and turned into a null result, not
                // only the no-data case. Callers must check for null rather than catch.
                return await DataAccess.SelectAsync();
            }
            catch (Exception)
            {
                //Sin datos: retorna null
                return null;
            }
        }
        #endregion IStateParameterValuesList members
    }
}
