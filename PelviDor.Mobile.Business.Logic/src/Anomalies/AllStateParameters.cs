/*
 * Exposes the locally stored state parameters as a syncable list backed by the store's
 * StateParameters access. The base list reads through DataAccess and compares rows with the
 * RecordUID-to-RowVersion map built here.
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
    public class AllStateParameters : SyncableEntityList<StateParameters>, IStateParametersList
    {
        #region Private fields

        private readonly IResourceAccess<StateParameters> _dataAccess;

        #endregion Private fields

        #region Protected properties

        protected override IResourceAccess<StateParameters> DataAccess
        {
            get { return _dataAccess; }
        }
        #endregion Protected properties

        #region Constructors

        public AllStateParameters(Store store) : base(store)
        {
            // Throws for a null store as well as for a null StateParameters access. Either way the
            // reported parameter name is "StateParameters".
            _dataAccess = store?.StateParameters ?? throw new ArgumentNullException(nameof(store.StateParameters));
        }
        #endregion Constructors

        #region Protected methods

        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<StateParameters> list)
        {
            // Keys by RecordUID, so two records with the same RecordUID make ToDictionary throw
            // ArgumentException.
            return list.ToDictionary(s => s.RecordUID, s => s.RowVersion);
        }
        #endregion Protected methods

        #region IStateParametersList members

        public Task<IEnumerable<StateParameters>> GetStateParametersAsync()
        {
            // The select task is returned as is, so its exceptions reach the caller. The state
            // parameter values list differs here, because it returns null on failure.
            return DataAccess.SelectAsync();
        }

        #endregion IStateParametersList members
    }
}
