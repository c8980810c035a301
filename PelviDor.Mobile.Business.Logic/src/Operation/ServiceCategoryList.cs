/*
 * Keeps an in-memory dictionary of service categories keyed by ID, mirrored in a local store, and
 * applies sync changes to both. LoadAsync fills the dictionary from the store and can only run on
 * an empty instance, since Add throws on a key already present. Single and batch sync methods
 * change the dictionary first, then await the matching store call. The batch methods report the
 * row versions of what they stored and the record UIDs they could not match. Update and delete
 * match entities by RecordUID rather than by the ID key, so those lookups scan every value.
 */
#region [+] Using...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Resources.Local;

#endregion

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class ServiceCategoryList : Dictionary<string, ServiceCategory>, ISyncable<ServiceCategory>, IServiceCategoryList
    {
        #region [+] Fields...

        /// <summary>
        /// A collection of all possible property names for the <see cref="ServiceCategoryList"/> class.
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _propertyList;

        /// <summary>
        /// Instance of <see cref="Store"/> for this context.
        /// </summary>
        private readonly Store _dataAccess;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceCategoryList"/> class.
        /// </summary>
        public ServiceCategoryList(Store dataAccess)
        {
            // These are the properties that the update methods copy from an incoming entity onto
            // the cached one.
            this._propertyList = typeof(ServiceCategory).GetProperties(false, false);
            _dataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
        }

		#region [+] Methods...

		/// <summary>
        /// Loads every entity in DB into memory.
        /// </summary>
        public async Task LoadAsync()
        {
            var entities = await _dataAccess.ServiceCategories.SelectAsync();
            foreach (var item in entities)
            {
                // Add throws if two stored rows share an ID or if LoadAsync has already run.
                Add(item.ID, item);
            }
        }

        public string GetReturnServiceName(string returnServiceCode)
        {
            // An empty dictionary or an empty code returns "" without scanning.
            if (Count == 0 || string.IsNullOrEmpty(returnServiceCode))
            {
                return "";
            }
            // Both sides are trimmed, so a code of " A1 " matches the key "A1".
            var anKeyValuePair = this.FirstOrDefault(category => !string.IsNullOrEmpty(category.Key) && category.Key.Trim() == returnServiceCode.Trim());

            // KeyValuePair is a struct, so FirstOrDefault gives a pair with a null key and value
            // when nothing matches, and comparing it to default detects that case.
            if (anKeyValuePair.Equals(default(KeyValuePair<string, ServiceCategory>)))
            {
                return "";
            }
            else
            {
                return anKeyValuePair.Value.Name;
            }
        }

        #region ISyncable Methods...

        public async Task<bool> AddNewEntityAsync(ServiceCategory entity)
        {
            // A duplicate ID throws here, before the store insert, so the store is left untouched.
            Add(entity.ID, entity);
            await _dataAccess.ServiceCategories.InsertAsync(entity);
            return true;
        }

        public async Task<bool> UpdateEntityAsync(ServiceCategory entity)
        {
            var oldEntity = Values.FirstOrDefault(sc => sc.RecordUID == entity.RecordUID);

            if (oldEntity == null)
            { return false; }

            // Updates local cache...
            foreach (var property in _propertyList)
            {
                var propertyValue = property.GetValue(entity, null);
                // Values are copied into the existing cached instance, so other references to it
                // see the change, while its dictionary key stays as it was.
                property.SetValue(oldEntity, propertyValue, null);
            }

            // Updates database...
            await _dataAccess.ServiceCategories.UpdateAsync(entity);
            return true;
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var serviceCat = Values.FirstOrDefault(sc => sc.RecordUID == recordUID);

            if (serviceCat == null)
            { return false; }

            // The entry is found by RecordUID but removed by its ID key.
            Remove(serviceCat.ID);
            await _dataAccess.ServiceCategories.DeleteAsync(serviceCat);
            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            Clear();
            return _dataAccess.ServiceCategories.DeleteAsync();
        }

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<ServiceCategory> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var serviceCat in list)
            {
                // This is an upsert by ID: an existing entry is replaced by the incoming instance.
                if (ContainsKey(serviceCat.ID))
                    this[serviceCat.ID] = serviceCat;
                else
                    Add(serviceCat.ID, serviceCat);
            }
            await _dataAccess.ServiceCategories.UpdateOrInsertAsync(list);
            // ToDictionary throws if two items share a RecordUID, and excludedItems is always
            // empty here.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<ServiceCategory> list)
        {
            var excludedItems = new List<Guid>();
            var categoriesToUpdate = new List<ServiceCategory>();
            foreach (var entity in list)
            {
                // Update cache...
                var oldEntity = Values.FirstOrDefault(sc => sc.RecordUID == entity.RecordUID);

                // Unknown record UIDs are reported as excluded rather than inserted.
                if (oldEntity == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var property in _propertyList)
                {
                    var propertyValue = property.GetValue(entity, null);
                    property.SetValue(oldEntity, propertyValue, null);
                }
                // The store update receives the cached instances after copying, not the incoming
                // ones.
                categoriesToUpdate.Add(oldEntity);
            }

            // Update database...
            await _dataAccess.ServiceCategories.UpdateAsync(categoriesToUpdate);
            return new AddOrUpdateEntitiesResponse(categoriesToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Remove cache and database entities...
            var serviceCatToDelete = Values.Join(list, serviceCat => serviceCat.RecordUID, recordUid => recordUid, (serviceCat, recordUid) => serviceCat).ToList();
            // Except yields distinct UIDs that are absent from the cache. For example, a list of
            // [a, b, b] with only a cached gives [b].
            var excludedItems = list.Except(serviceCatToDelete.Select(s => s.RecordUID)).ToList();
            // Update cache...
            serviceCatToDelete.ForEach(s => Remove(s.ID));
            // Update database...
            await _dataAccess.ServiceCategories.DeleteAsync(serviceCatToDelete);
            // The deleted UIDs come from the join, so a UID given twice in the list appears twice
            // here.
            return new DeleteEntitiesResponse(serviceCatToDelete.Select(s => s.RecordUID), excludedItems);
        }

		#endregion

		#endregion
	}
}
