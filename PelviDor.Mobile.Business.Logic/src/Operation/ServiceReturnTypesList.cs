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
    /// <summary>
    /// Cache of return types keyed by ID, kept in step with the Store; sync matches records by
    /// RecordUID.
    /// </summary>
    public class ServiceReturnTypesList : Dictionary<string, ServiceReturnType>, ISyncable<ServiceReturnType>, IServiceReturnTypes
    {
        #region [+] Fields...

        /// <summary>
        /// Instance of <see cref="Store"/> for this context.
        /// </summary>
        private readonly Store _dataAccess;

        /// <summary>
        /// A collection of all possible property names for the <see cref="ServiceReturnType"/> class.
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _propertyList = typeof(ServiceReturnType).GetProperties(false, false);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceReturnTypesList"/> class.
        /// </summary>
        public ServiceReturnTypesList(Store dataAccess)
        {
            _dataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
        }

        #region [+] Methods...

        /// <summary>
		/// Adds a new return type to both DB and memory.
		/// </summary>
		/// <returns>Always <c>true</c>.</returns>
		/// <param name="entity">Return type.</param>
		public async Task<bool> AddNewEntityAsync(ServiceReturnType entity)
        {
            // Add throws on a duplicate ID before the database insert runs; a failed insert leaves
            // the entity cached but not stored.
            Add(entity.ID, entity);
            await _dataAccess.ServiceReturnTypes.InsertAsync(entity);
            return true;
        }

        /// <summary>
        /// Updates a return type in both DB and memory.
        /// </summary>
        /// <returns><c>true</c>, if the return type was found and updated, <c>false</c> otherwise.</returns>
        /// <param name="entity">Return type.</param>
        public async Task<bool> UpdateEntityAsync(ServiceReturnType entity)
        {
            var serviceReturnType = Values.FirstOrDefault(stc => stc.RecordUID == entity.RecordUID);
            // Unknown RecordUID leaves both cache and database untouched.
            if (serviceReturnType == null)
            { return false; }

            // Updates local cache...
            foreach (var property in _propertyList)
            {
                // Values are copied onto the cached instance rather than replacing it, so holders
                // of the old reference see the update.
                var propertyValue = property.GetValue(entity, null);
                property.SetValue(serviceReturnType, propertyValue, null);
            }

            // Updates database...
            await _dataAccess.ServiceReturnTypes.UpdateAsync(entity);
            return true;
        }

	    /// <summary>
	    /// Batch update method for sync process
	    /// </summary>
		/// <returns>The row versions of the stored return types.</returns>
		/// <param name="list">List service return types .</param>
		public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<ServiceReturnType> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var returnType in list)
            {
                // Overwriting existing IDs keeps a repeated batch from throwing, unlike Add.
                if (ContainsKey(returnType.ID))
                    this[returnType.ID] = returnType;
                else
                    Add(returnType.ID, returnType);
            }
            await _dataAccess.ServiceReturnTypes.UpdateOrInsertAsync(list);
            // Excluded list is always empty here; a duplicate RecordUID in the batch makes
            // ToDictionary throw after the database write.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s=>s.RecordUID, r => r.RowVersion), excludedItems);
        }

        /// <summary>
        /// Updates all list of return types in memory and database.
        /// </summary>
        /// <param name="list">List of return types.</param>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<ServiceReturnType> list)
        {
            var excludedItems = new List<Guid>();
            var returnTypesToUpdate = new List<ServiceReturnType>();
            foreach (var entity in list)
            {
                // Updates in cache...
                var oldEntity = Values.FirstOrDefault(stc => stc.RecordUID == entity.RecordUID);

                if (oldEntity == null)
                {
                    // Records missing from the cache are excluded and not written, even though the
                    // database call below could insert them.
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var property in _propertyList)
                {
                    var propertyValue = property.GetValue(entity, null);
                    property.SetValue(oldEntity, propertyValue, null);
                }
                returnTypesToUpdate.Add(oldEntity);
            }

            // Updates in database...
            await _dataAccess.ServiceReturnTypes.UpdateOrInsertAsync(returnTypesToUpdate); // Will create new entities if database entities don't exist...
            return new AddOrUpdateEntitiesResponse(returnTypesToUpdate.ToDictionary(s=>s.RecordUID, r => r.RowVersion), excludedItems);
        }

	    /// <summary>
        /// Removes the entity.
        /// </summary>
        /// <returns><c>true</c>, if entity was removed, <c>false</c> otherwise.</returns>
        /// <param name="recordUID">Entity guid.</param>
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var entityFound = Values.FirstOrDefault(stc => stc.RecordUID == recordUID);
            if (entityFound == null)
            { return false; }
            // Cache entry is removed before the database delete, so a failed delete leaves the row
            // stored but no longer cached.
            Remove(entityFound.ID);
            await _dataAccess.ServiceReturnTypes.DeleteAsync(entityFound);
            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            Clear();
            return _dataAccess.ServiceReturnTypes.DeleteAsync();
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Remove cache and database entities...
            var returnTypeToDelete = Values.Join(list, retType => retType.RecordUID, recordUid => recordUid, (retType, recordUid) => retType).ToList();
            // Any requested UID without a cached record is returned as excluded rather than
            // treated as an error.
            var excludedItems = list.Except(returnTypeToDelete.Select(s => s.RecordUID)).ToList();
            returnTypeToDelete.ForEach(r => Remove(r.ID));
            await _dataAccess.ServiceReturnTypes.DeleteAsync(returnTypeToDelete);
            return new DeleteEntitiesResponse(returnTypeToDelete.Select(s => s.RecordUID), excludedItems);
        }

        /// <summary>
        /// Loads the specified data and adds it to the previously stored values in memory.
        /// </summary>
        public async Task LoadAsync()
        {
            var entities = await _dataAccess.ServiceReturnTypes.SelectAsync();

            foreach (var item in entities)
            {
                // Add throws on a duplicate ID, so reloading without clearing first fails.
                Add(item.ID, item);
            }
        }

        #region Return Types Methods

        /// <summary>
        /// Matching ignores case and surrounding spaces; a null or unknown ID returns false. A
        /// cached entry with a null ID would throw in the comparison.
        /// </summary>
        public bool MustAskReturn(string returnTypeID)
        {
            string safeReturnTypeId = returnTypeID ?? "";
            var returnType = Values.Where(s => s.ID.Trim().ToLower() == safeReturnTypeId.Trim().ToLower()).FirstOrDefault();
            if (returnType == null)
            {
                return false;
            }
            return returnType.AskReturn;
        }

        /// <summary>
        /// Same matching as MustAskReturn; returns an empty string when no return type matches.
        /// </summary>
        public string GetDescription(string returnTypeID)
        {
            string safeReturnTypeId = returnTypeID ?? "";
            var returnType = Values.Where(s => s.ID.Trim().ToLower() == safeReturnTypeId.Trim().ToLower()).FirstOrDefault();
            if (returnType == null)
            {
                return "";
            }
            return returnType.Description;
        }

        #endregion

        #endregion
    }
}
