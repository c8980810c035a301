/*
 * Local list of vehicle types, synced through SyncableEntityList and read straight from the
 * store's VehicleTypes access, with a filter for types flagged IsExtra.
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
    public class AllVehiclesTypes : SyncableEntityList<VehicleType>, IVehicleTypesList
    {
        private readonly IResourceAccess<VehicleType> _dataAccess;

        protected override IResourceAccess<VehicleType> DataAccess => _dataAccess;

        public AllVehiclesTypes(Store store) : base(store)
        {
            // Throws when the store or its VehicleTypes access is null.
            _dataAccess = store?.VehicleTypes ?? throw new ArgumentNullException(nameof(store.VehicleTypes));
        }

        /// <summary>
        /// Maps each RecordUID to its RowVersion; duplicate RecordUIDs make ToDictionary throw.
        /// </summary>
        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<VehicleType> list)
            => list.ToDictionary(s => s.RecordUID, s => s.RowVersion);

        public Task<IEnumerable<VehicleType>> GetVehicleTypesAsync()
            =>  DataAccess.SelectAsync();

        public async Task<IEnumerable<VehicleType>> GetExtraVehicleTypesAsync()
        {
            var vehicleTypes = await GetVehicleTypesAsync();
            // Returns null when the store returns null. Otherwise the filter is lazy and runs each
            // time the result is enumerated.
            return vehicleTypes?.Where(v => v.IsExtra);
        }
    }
}
