/*
 * Keeps an in-memory cache of service type categories, keyed by ID, and mirrors every change into
 * the ServiceTypeCategories table of the resolved Store. The only instance comes from the static
 * AsyncLazy, which builds the list and fills it from the store once; every later await gets that
 * same filled dictionary. Single-entity methods and the sync batch methods change the dictionary
 * first and then write to the store. Updates and removals find entries by RecordUID with a linear
 * scan over the values, because the dictionary key is ID. Batch methods report which RecordUIDs
 * were handled and which were skipped.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
    using global::PelviDor.Mobile.Business.Entities.Operation;
    using global::PelviDor.Mobile.Business.Logic.Sync;
    using global::PelviDor.Mobile.Libraries.Interfaces.Common;
    using global::PelviDor.Mobile.Resources.Local;
    using JalvaNex.Libraries.Utilities.Extensions;
    using MvvmCross;
    using Nito.AsyncEx;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    public class ServiceTypeCategoryList : Dictionary<string, ServiceTypeCategory>, ISyncable<ServiceTypeCategory>, IAsyncLoadable
    {
        #region Private

        /// <summary>
        /// Resolved from the MvvmCross IoC container when the object is created, so Store must be
        /// registered before Instance is first awaited.
        /// </summary>
        private readonly Store _dataAccess = Mvx.IoCProvider.Resolve<Store>();
        /// <summary>
        /// Computed once per instance and reused for every property copy in UpdateEntityAsync and
        /// UpdateListOfEntitiesAsync.
        /// </summary>
        private IEnumerable<PropertyInfo> _propertyList;

        /// <summary>
        /// Private so callers must go through Instance, which loads the data before handing the
        /// list out.
        /// </summary>
        private ServiceTypeCategoryList()
        {
            _propertyList = typeof(ServiceTypeCategory).GetProperties(false, false);
        }

        #endregion Private

        #region Interface

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so two stored rows with the same ID make
        /// loading fail.
        /// </summary>
        public async Task LoadAsync()
        {
            IEnumerable<ServiceTypeCategory> tmpServiceTypeCategories = await Mvx.IoCProvider.Resolve<Store>().ServiceTypeCategories.SelectAsync();

            foreach (var serviceTypeCat in tmpServiceTypeCategories)
            {
                Add(serviceTypeCat.ID, serviceTypeCat);
            }
        }

        /// <summary>
        /// The in-memory add runs before the insert and throws if the ID is already present, so
        /// nothing is written to the store in that case.
        /// </summary>
        public async Task<bool> AddNewEntityAsync(ServiceTypeCategory entity)
        {
            Add(entity.ID, entity);
            await _dataAccess.ServiceTypeCategories.InsertAsync(entity);

            return true;
        }

        public async Task<bool> UpdateEntityAsync(ServiceTypeCategory entity)
        {
            // Matches on RecordUID rather than the ID key, so this costs one pass over all cached
            // values.
            var foundItem = Values.Where(stc => stc.RecordUID == entity.RecordUID).FirstOrDefault();
            if (foundItem == null)
            {
                return false;
            }

            // Copies the listed property values onto the cached object, so references already
            // handed out see the new values.
            foreach (PropertyInfo prop in _propertyList)
            {
                var value = prop.GetValue(entity, null);
                prop.SetValue(foundItem, value);
            }

            await _dataAccess.ServiceTypeCategories.UpdateAsync(entity);

            return true;
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            // When nothing matches, both the dictionary and the store are left untouched and false
            // is returned.
            var foundItem = Values.Where(stc => stc.RecordUID == recordUID).FirstOrDefault();
            if (foundItem == null)
            {
                return false;
            }

            Remove(foundItem.ID);

            await _dataAccess.ServiceTypeCategories.DeleteAsync(foundItem);

            return true;
        }

        /// <summary>
        /// Empties the cache at once and returns the store's delete task without awaiting it, so
        /// the caller decides when the table is cleared.
        /// </summary>
        public Task RemoveAllEntitiesAsync()
        {
            Clear();

            return _dataAccess.ServiceTypeCategories.DeleteAsync();
        }

        #endregion Interface

        #region Async Lazy implementation

        public static readonly AsyncLazy<ServiceTypeCategoryList> Instance = new AsyncLazy<ServiceTypeCategoryList>(async () =>
        {
            var instance = new ServiceTypeCategoryList();
            await instance.LoadAsync();
            return instance;
        });

        #endregion Async Lazy implementation

        #region Sync entities

        /// <summary>
        /// Adds a list of new entities updating the sqlite table if needed
        /// </summary>
        /// <param name="list">The entities list to add</param>
        /// <returns>an AddOrUpdateEntitiesResponse</returns>
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<ServiceTypeCategory> list)
        {
            // Never filled, so the response always reports no excluded items.
            var excludedItems = new List<Guid>();

            foreach (var item in list)
            {
                // Update or add as new item
                if (ContainsKey(item.ID))
                    this[item.ID] = item;
                else
                    Add(item.ID, item);
            }

            // The whole incoming list is upserted in one call, whether each item was new or
            // replaced.
            await _dataAccess.ServiceTypeCategories.UpdateOrInsertAsync(list);

            return new AddOrUpdateEntitiesResponse(
                            list
                                .ToDictionary(s => s.RecordUID, r => r.RowVersion),
                            excludedItems
                        );
        }

        /// <summary>
        /// Method used to update properties in ServiceTypeCategoryList
        /// </summary>
        /// <param name="list">A list of entities to process</param>
        ///  <returns>Returns a list of excluded items, i.e.: items that are not updated</returns>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<ServiceTypeCategory> list)
        {
            var excludedItems = new List<Guid>();
            var stcListToUpdate = new List<ServiceTypeCategory>();

            foreach (var entity in list)
            {
                // Entities with no cached RecordUID are skipped and reported as excluded instead
                // of being inserted.
                var foundItem = Values.Where(stc => stc.RecordUID == entity.RecordUID).FirstOrDefault();
                if (foundItem == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (PropertyInfo prop in _propertyList)
                {
                    var value = prop.GetValue(entity, null);
                    prop.SetValue(foundItem, value);
                }

                stcListToUpdate.Add(foundItem);
            }

            // Persists the cached objects after the copy, and the response reads their RowVersion
            // values.
            await _dataAccess.ServiceTypeCategories.UpdateAsync(stcListToUpdate);

            return new AddOrUpdateEntitiesResponse(
                            stcListToUpdate
                                .ToDictionary(s => s.RecordUID, r => r.RowVersion),
                            excludedItems);
        }

        /// <summary>
        /// Marks as deleted a list of entities
        /// </summary>
        /// <param name="list">The entities list to delete</param>
        ///  <returns>Returns a list of excluded items, i.e.: items that are not updated</returns>
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Inner join on RecordUID keeps only the cached categories whose RecordUID appears in
            // the list.
            var serviceTypeCatToDelete = Values.Join(
                                                list,
                                                serviceTypeCat => serviceTypeCat.RecordUID,
                                                recordUid => recordUid,
                                                (serviceTypeCat, recordUid) => serviceTypeCat
                                             ).ToList();

            // For example, with list {A, B, C} and only A and C cached, A and C are deleted and B
            // is excluded.
            var excludedItems = list.Except(serviceTypeCatToDelete.Select(s => s.RecordUID)).ToList();

            serviceTypeCatToDelete.ForEach(stc => this.Remove(stc.ID));

            await _dataAccess.ServiceTypeCategories.DeleteAsync(serviceTypeCatToDelete);

            return new DeleteEntitiesResponse(
                            serviceTypeCatToDelete.Select(s => s.RecordUID)
                            , excludedItems
                        );
        }

        #endregion Sync entities
    }
}
