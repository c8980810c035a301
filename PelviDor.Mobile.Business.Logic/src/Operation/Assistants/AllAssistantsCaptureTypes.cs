/*
 * Keeps an in-memory cache of assistant capture types in step with a store-backed resource, and
 * applies add, update and delete requests to both. LoadAsync fills the cache, and
 * GetCaptureTypeAsync loads it on demand, finds an entry by Capture ignoring case, and attaches a
 * capture engine chosen from App. Updates find cached items by RecordUID and copy every reflected
 * property onto them before writing to storage. Batch methods report which RecordUIDs were applied
 * and which were excluded. Apart from the lookup and Count, the methods use the cache without a
 * null check, so LoadAsync must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants
{
    public class AllAssistantsCaptureTypes : IAssistantsCaptureTypesList, IAsyncLoadable, ISyncable<AssistantCaptureType>, ISyncable
    {
        /// <summary>
        /// Stays null until LoadAsync runs; each load replaces the whole list instead of merging
        /// into it.
        /// </summary>
        private List<AssistantCaptureType> _allAssistantsCaptureTypes;
        /// <summary>
        /// Worked out once in the constructor and reused by both update paths to copy values from
        /// an incoming entity onto the cached one.
        /// </summary>
        private readonly IEnumerable<System.Reflection.PropertyInfo> _propertyList;
        private readonly IResourceAccess<AssistantCaptureType> _dataAccess;

        public AllAssistantsCaptureTypes(Store store)
        {
            // Throws ArgumentNullException when either the store or its AssistantsCaptureTypes
            // resource is null.
            _dataAccess = store?.AssistantsCaptureTypes ?? throw new ArgumentNullException(nameof(store));
            _propertyList = typeof(AssistantCaptureType).GetProperties(false, false);
        }

        public async Task LoadAsync()
        {
            try
            {
                // Assigned before the query so that, if SelectAsync throws, the cache is an empty
                // list rather than null; the error is only logged and not rethrown.
                _allAssistantsCaptureTypes = new List<AssistantCaptureType>();
                _allAssistantsCaptureTypes = (await this._dataAccess.SelectAsync()).ToList();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, "AllAssistantsCaptureTypes.LoadAsync");
            }
        }

        public async Task<AssistantCaptureType> GetCaptureTypeAsync(string id)
        {
            // An empty cache also triggers a reload, so a store with no rows is queried again on
            // every lookup.
            if (this._allAssistantsCaptureTypes == null || this._allAssistantsCaptureTypes.Count == 0)
            {
                await LoadAsync();
            }

            // Both sides are lower-cased, so id "PHOTO" matches Capture "Photo"; id must not be
            // null.
            var captureType = this._allAssistantsCaptureTypes?.FirstOrDefault(c => c.Capture.ToLower() == id.ToLower());
            if (captureType == null)
                return captureType;

            // Sets the engine on the cached instance itself, so every successful lookup overwrites
            // it from App.
            captureType.CaptureEngine = CaptureEngineFactory.GetCaptureEngine(captureType.App);

            return captureType;
        }

        public int Count() => _allAssistantsCaptureTypes?.Count ?? 0;

        public async Task<bool> AddNewEntityAsync(AssistantCaptureType entity)
        {
            // The cache changes before the store insert, and the method returns true whenever no
            // exception is raised.
            this._allAssistantsCaptureTypes.Add(entity);

            await this._dataAccess.InsertAsync(entity);

            return true;
        }
        public async Task<bool> UpdateEntityAsync(AssistantCaptureType entity)
        {
            AssistantCaptureType item = _allAssistantsCaptureTypes.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
            if (item is null)
            {
                return false;
            }

            // The values are copied into the existing cached object, so other holders of that
            // reference see the new values; the store is then given the incoming entity.
            foreach (var property in _propertyList)
            {
                var value = property.GetValue(entity);

                property.SetValue(item, value);
            }

            await this._dataAccess.UpdateAsync(entity);

            return true;
        }
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<AssistantCaptureType> list)
        {
            List<Guid> excludedItems = new List<Guid>();

            foreach(AssistantCaptureType captureType in list)
            {
                // Unlike the other methods, this one matches on Capture ignoring case, not on
                // RecordUID, and a match is replaced by the incoming object.
                if (this._allAssistantsCaptureTypes.Exists(it => it.Capture.ToLower() == captureType.Capture.ToLower()))
                {
                    AssistantCaptureType entityItem = this._allAssistantsCaptureTypes.First(it => it.Capture.ToLower() == captureType.Capture.ToLower());
                    int indexToUpdate = this._allAssistantsCaptureTypes.IndexOf(entityItem);

                    this._allAssistantsCaptureTypes[indexToUpdate] = captureType;
                }
                else
                {
                    this._allAssistantsCaptureTypes.Add(captureType);
                }
            }


            await this._dataAccess.UpdateOrInsertAsync(list);
            
            // excludedItems is always empty here; ToDictionary throws if two items in the list
            // share a RecordUID.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<AssistantCaptureType> list)
        {
            List<Guid> excludedItems = new List<Guid>();
            List<AssistantCaptureType> captureTypesToUpdate = new List<AssistantCaptureType>();
            foreach (AssistantCaptureType entity in list)
            {
                AssistantCaptureType item = _allAssistantsCaptureTypes.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
                if (item is null)
                {
                    // RecordUIDs not in the cache are reported as excluded; for example, 3
                    // entities with 1 unknown gives 2 updated and 1 excluded.
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var property in _propertyList)
                {
                    var value = property.GetValue(entity);

                    property.SetValue(item, value);
                }
                captureTypesToUpdate.Add(item);
            }
            await this._dataAccess.UpdateAsync(captureTypesToUpdate);

            return new AddOrUpdateEntitiesResponse(captureTypesToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var captureType = _allAssistantsCaptureTypes.FirstOrDefault(i => i.RecordUID == recordUID);
            if (captureType is null)
            {
                return false;
            }

            _allAssistantsCaptureTypes.Remove(captureType);
            await this._dataAccess.DeleteAsync(captureType);

            return true;
        }
        public Task RemoveAllEntitiesAsync()
        {
            // Clears the cache before deleting every stored row.
            this._allAssistantsCaptureTypes.Clear();

            return this._dataAccess.DeleteAsync();
        }
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            List<AssistantCaptureType> captureTypesToDelete = _allAssistantsCaptureTypes.Join(list, captureType => captureType.RecordUID, recordUid => recordUid,
                (captureType, recordUid) => captureType).ToList();
            List<Guid> excludedItems = list.Except(captureTypesToDelete.Select(s => s.RecordUID)).ToList();
            this._allAssistantsCaptureTypes.RemoveAll(it => list.Contains(it.RecordUID));
            
            await this._dataAccess.DeleteAsync(captureTypesToDelete);
            return new DeleteEntitiesResponse(captureTypesToDelete.Select(s => s.RecordUID), excludedItems);
        }
    }
}
