/*
 * Reads platform records from the store's Platforms resource and finds the one matching the
 * logged-in user. The constructor requires both dependencies, and DataAccess hands the same
 * resource to the base syncable list. GetCurrentUserPlatformAsync loads every platform and picks
 * the first whose Code equals the user's StoreID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement
{
    /// <summary>
    /// Class for business storing and obtaining all platforms
    /// </summary>
    public class AllPlatforms : SyncableEntityList<Platform>, IPlatformsList
    {
        private readonly IResourceAccess<Platform> _dataAccess;

        protected override IResourceAccess<Platform> DataAccess => _dataAccess;
        protected ILoggedUser LoggedUser { get; }

        /// <summary>
        /// The the constructor
        /// </summary>
        /// <param name="store">Current store</param>
        /// <param name="loggedUser">Logged user</param>
        public AllPlatforms(Store store, ILoggedUser loggedUser) : base(store)
        {
            var platformsResultStore = store?.Platforms;
            // A null store makes the null-conditional yield null, so it also ends in an
            // ArgumentNullException named after Platforms instead of a NullReferenceException.
            _dataAccess = platformsResultStore ?? throw new ArgumentNullException(nameof(store.Platforms));
            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
        }

        protected override IDictionary<Guid, byte[]> GetRowversionDictionary(List<Platform> list)
        {
            // ToDictionary throws if two platforms share the same RecordUID.
            return list.ToDictionary(s => s.RecordUID, s => s.RowVersion);
        }

        /// <summary>
        /// Get all platforms
        /// </summary>
        /// <returns>All platforms</returns>
        public Task<IEnumerable<Platform>> GetPlatformsAsync()
        {
            return DataAccess.SelectAsync();
        }
        /// <summary>
        /// Gets the platform of the current user.
        /// </summary>
        /// <returns>Current user platform</returns>
        public async Task<Platform> GetCurrentUserPlatformAsync()
        {
            var platforms = await GetPlatformsAsync();
            string userPlatform = LoggedUser.User.StoreID;
            // Yields null when no platform code matches the user's StoreID, including when the
            // store holds no platforms.
            return platforms.FirstOrDefault(p => p.Code == userPlatform);
        }
    }
}
