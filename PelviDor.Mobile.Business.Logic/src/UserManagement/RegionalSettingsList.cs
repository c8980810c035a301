/*
 * Keeps an in-memory cache of regional settings keyed by ID, filled once from the local store
 * through the shared Instance and kept in step with it by the sync methods. Each add, update or
 * remove changes the dictionary first and then sends the same change to the store. Franchise
 * lookups treat each setting as an inclusive string range from MinFranchise to MaxFranchise.
 * LangTerms holds semicolon-separated language codes: the first gives the country code, and each
 * one picks a contract terms text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.UserManagement
{
    public class RegionalSettingsList : Dictionary<int, RegionalSetting>, ISyncable<RegionalSetting>, ISyncable, IAsyncLoadable
    {
        #region Variables

        /// <summary>
        /// Franchise used as the fallback when no setting's range holds the requested franchise.
        /// </summary>
        private const string DefaultFranchise = "0";
        private Dictionary<string, string> _langTermsTitles;
        private Dictionary<string, string> _langTerms;

        /// <summary>
        /// Resolved on first use and kept in a static field, so every instance shares the first
        /// resolved user.
        /// </summary>
        protected ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());

        /// <summary>
        /// Read once per instance and used to copy values onto cached objects, so references
        /// already held to those objects see the update.
        /// </summary>
        private IEnumerable<PropertyInfo> _propertyList = typeof(RegionalSetting).GetProperties(false, false);
        private static ILoggedUser _loggedUser;
        private readonly Resources.Local.Store _dataAccess = Mvx.IoCProvider.Resolve<Resources.Local.Store>();

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances come only from Instance. Both tables share the keys es, ca and pt,
        /// which GetContractTerms relies on.
        /// </summary>
        private RegionalSettingsList()
        {
            _langTermsTitles = new Dictionary<string, string>();
            _langTermsTitles.Add("es", "Castellano");
            _langTermsTitles.Add("ca", "Català");
            _langTermsTitles.Add("pt", "Português");

            _langTerms = new Dictionary<string, string>();
            _langTerms.Add("es", Properties.Resources.ContractTerms_es);
            _langTerms.Add("ca", Properties.Resources.ContractTerms_ca);
            _langTerms.Add("pt", Properties.Resources.ContractTerms_pt);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The factory runs once, and every awaiter receives the same loaded list.
        /// </summary>
        public static readonly AsyncLazy<RegionalSettingsList> Instance = new AsyncLazy<RegionalSettingsList>(async () =>
        {
            var instance = new RegionalSettingsList();
            await instance.LoadAsync();
            return instance;
        });

        /// <summary>
        /// Add throws if the store returns a repeated ID, or if this runs again on a list that is
        /// already loaded.
        /// </summary>
        public async Task LoadAsync()
        {
            var list = await _dataAccess.RegionalSettings.SelectAsync();
            foreach (var entity in list)
                Add(entity.ID, entity);
        }

        /// <summary>
        /// Takes the first matching setting in Values order, then the one covering "0", else
        /// returns "". For example, LangTerms "ca;es" gives "ca".
        /// </summary>
        public String GetCountryCodeForFranchise(string franchiseId)
        {
            var regSetting = this.Values.FirstOrDefault((r) => CompareFranchise(franchiseId, r));
            if (regSetting == null)
                regSetting = this.Values.FirstOrDefault((r) => CompareFranchise(DefaultFranchise, r));

            if (regSetting == null || string.IsNullOrEmpty(regSetting.LangTerms))
                return "";

            return regSetting.LangTerms.Split(';')[0];
        }

        /// <summary>
        /// Unlike GetCountryCodeForFranchise, there is no default-franchise fallback here. With no
        /// match, null is passed and the default pair is returned.
        /// </summary>
        public Dictionary<string, string> GetContractTerms()
        {
            var currentFranchiseID = this.LoggedUser.User.StoreID;
            var regSetting = this.Values.FirstOrDefault((r) => CompareFranchise(currentFranchiseID, r));

            return GetContractTerms(regSetting?.LangTerms);
        }

        private Dictionary<string, string> GetContractTerms(string langTerms)
        {
            var contractTerms = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(langTerms))
            {
                foreach (var langTerm in langTerms.Split(';'))
                {
                    // Each code must be a key of both tables: a code other than es, ca or pt
                    // throws KeyNotFoundException, and a repeated code throws ArgumentException.
                    // For example, "pt;es" yields Português and Castellano.
                    contractTerms.Add(_langTermsTitles[langTerm], _langTerms[langTerm]);
                }
            }

            // Used when langTerms is null or empty.
            if (contractTerms.Count == 0)
            {
                contractTerms.Add(_langTermsTitles["es"], Properties.Resources.ContractTerms_es);
                contractTerms.Add(_langTermsTitles["ca"], Properties.Resources.ContractTerms_ca);
            }

            return contractTerms;
        }

        private bool CompareFranchise(string franchiseId, RegionalSetting regSetting)
        {
            // Bounds are inclusive and compared as strings, not numbers. With min "10" and max
            // "19", "15" matches, and so does "100", because it sorts before "19".
            return franchiseId.CompareTo(regSetting.MinFranchise) >= 0 &&
                   franchiseId.CompareTo(regSetting.MaxFranchise) <= 0;
        }

        public async Task<bool> AddNewEntityAsync(RegionalSetting entity)
        {
            // Throws if the ID is already cached, before anything reaches the store.
            Add(entity.ID, entity);

            await _dataAccess.RegionalSettings.InsertAsync(entity);

            return true;
        }

        public async Task<bool> UpdateEntityAsync(RegionalSetting entity)
        {
            // Matched by RecordUID, not by the dictionary key. The cached object keeps its place,
            // and the store receives the incoming entity.
            var currentValue = Values.FirstOrDefault((stc) => stc.RecordUID == entity.RecordUID);
            if (currentValue == null)
                return false;

            foreach (var prop in _propertyList)
            {
                var value = prop.GetValue(entity, null);
                prop.SetValue(currentValue, value, null);
            }

            await _dataAccess.RegionalSettings.UpdateAsync(entity);

            return true;
        }

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<RegionalSetting> list)
        {
            var excludedItems = new List<Guid>();

            foreach (var regSetting in list)
            {
                // Every item is reported as accepted, so excludedItems stays empty. A repeated
                // RecordUID in the list makes ToDictionary throw only after the cache and the
                // store have changed.
                if (ContainsKey(regSetting.ID))
                    this[regSetting.ID] = regSetting;
                else
                    Add(regSetting.ID, regSetting);
            }

            await _dataAccess.RegionalSettings.UpdateOrInsertAsync(list);

            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID,r => r.RowVersion), excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<RegionalSetting> list)
        {
            var excludedItems = new List<Guid>();
            var regSettingsToUpdate = new List<RegionalSetting>();

            foreach (var entity in list)
            {
                var currentValue = Values.FirstOrDefault((stc) => stc.RecordUID == entity.RecordUID);
                // Unknown records are reported as excluded and are not inserted.
                if (currentValue == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var prop in _propertyList)
                {
                    var value = prop.GetValue(entity, null);
                    prop.SetValue(currentValue, value, null);
                }

                regSettingsToUpdate.Add(currentValue);
            }

            await _dataAccess.RegionalSettings.UpdateOrInsertAsync(regSettingsToUpdate);

            return new AddOrUpdateEntitiesResponse(regSettingsToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                excludedItems);
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            // The entity is looked up by RecordUID, and its ID is then used to remove the
            // dictionary entry.
            var entity = Values.Where((stc) => stc.RecordUID == recordUID).FirstOrDefault();
            if (entity == null)
                return false;

            this.Remove(entity.ID);

            await _dataAccess.RegionalSettings.DeleteAsync(entity);

            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            // Empties the cache, then returns the store's delete-all task without awaiting it.
            Clear();

            return _dataAccess.RegionalSettings.DeleteAsync();
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Keeps only the cached settings whose RecordUID appears in the list. Requested IDs
            // without a match become the excluded items.
            var regSettingToDelete = Values
                .Join(list, retType => retType.RecordUID, recordUid => recordUid, (retType, recordUid) => retType)
                .ToList();

            var excludedItems = list.Except(regSettingToDelete.Select(s => s.RecordUID)).ToList();

            regSettingToDelete.ForEach(r => Remove(r.ID));

            await _dataAccess.RegionalSettings.DeleteAsync(regSettingToDelete);

            return new DeleteEntitiesResponse(
                regSettingToDelete.Select(s => s.RecordUID), excludedItems);
        }

        #endregion
    }
}
