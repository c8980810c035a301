/*
 * Local list of service types, synced through SyncableEntityList and read straight from the
 * store's ServiceTypes access, with a filter for types flagged IsExtra.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement
{
    public class AllServiceTypes : SyncableEntityList<ServiceType>, IServicesTypesList
    {
        private readonly IResourceAccess<ServiceType> _dataAccess;

        protected override IResourceAccess<ServiceType> DataAccess => _dataAccess;

        public AllServiceTypes(Store store) : base(store)
        {
            // Throws when the store or its ServiceTypes access is null.
            _dataAccess = store?.ServiceTypes ?? throw new ArgumentNullException(nameof(store.ServiceTypes));
        }

        /// <summary>
        /// Maps each RecordUID to its RowVersion; duplicate RecordUIDs make ToDictionary throw.
        /// </summary>
        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<ServiceType> list)
            => list.ToDictionary(s => s.RecordUID, s => s.RowVersion);

        public Task<IEnumerable<ServiceType>> GetServiceTypesAsync()
            =>  DataAccess.SelectAsync();

        public async Task<IEnumerable<ServiceType>> GetExtraServiceTypesAsync()
        {
            var serviceTypes = await GetServiceTypesAsync();
            // Returns null when the store returns null. Otherwise the filter is lazy and runs each
            // time the result is enumerated.
            return serviceTypes?.Where(s => s.IsExtra);
        }

    }
}
