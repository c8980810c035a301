using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Sync;

// ReSharper disable MethodOverloadWithOptionalParameter [AllReceiverTypes] 

namespace PelviDor.Mobile.Business.Logic.Operation
{
    /// <summary>
    /// Store all the different receivers types and accesses the db to manage it
    /// </summary>
    /// <seealso cref="T:PelviDor.Mobile.Business.Logic.Sync.ISyncable`1" />
    /// <seealso cref="T:PelviDor.Mobile.Libraries.Interfaces.Common.IAsyncLoadable" />
    public class AllReceiverTypes : ISyncable<ReceiverType>, IReceiverTypes, IAsyncLoadable
    {
        /// <summary>
        /// The property list
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _propertyList;

        /// <summary>
        /// The receiver types _ receiver types
        /// </summary>
        private List<ReceiverType> _receiverTypes;

        /// <summary>
        /// The data access
        /// </summary>
        private readonly Store _dataAccess;



        /// <summary>
        /// Initializes a new instance of the <see cref="AllReceiverTypes">AllReceiverTypes class</see>.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        /// <exception cref="ArgumentNullException">dataAccess</exception>
        public AllReceiverTypes(Store dataAccess)
        {
            // Only public properties declared on ReceiverType itself are copied during updates.
            _propertyList = typeof(ReceiverType).GetProperties(includeInherited: false, onlyPublic: true);
            _dataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
        }

        /// <summary>
        /// Loads all information this instance.
        /// </summary>
        /// 
        /// <returns>
        /// A task.
        /// </returns>
        public async Task LoadAsync()
        {
            // A failure while loading is logged and swallowed, so callers of LoadAsync never see
            // it.
            try
            {
                // The empty list is assigned before the select, so if loading fails the cache is
                // empty rather than null and later calls still work.
                _receiverTypes = new List<ReceiverType>();
                _receiverTypes = (await _dataAccess.ReceiverTypes.SelectAsync()).ToList();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// Returns the Receiver Types depending of the parameter.
        /// </summary>
        /// <param name="forDeliveryType">If it is a delivery type, returns all the types but the emisor, if not, only the emisor.</param>
        /// <returns>The receiver types.</returns>
        public IEnumerable<ReceiverType> GetReceiverTypes(bool forDeliveryType) => _receiverTypes.Where(rt => forDeliveryType ? rt.ExecutionMode != ReceiverTypeExecutionModeEnum.Orig : rt.ExecutionMode != ReceiverTypeExecutionModeEnum.Dest);

        /// <summary>
        /// Gets the default receiver type.
        /// </summary>
        /// <param name="forDeliveryType">If is for a delivery operation type.</param>
        /// <returns>The receiver type.</returns>
        public ReceiverType GetDefaultReceiverType(bool forDeliveryType)
        {
            // The default receiver type is built fresh on each call and never stored in the cache
            // or in storage. It has an empty Id and Guid.Empty as its RecordUID.
            var description = forDeliveryType ? "Receptor" : "Emisor";

            return new ReceiverType
            {
                AllowReceiverSelectionFromCombo = true,
                Description = description,
                ExecutionMode = ReceiverTypeExecutionModeEnum.AllowManualSelectionOnDestination,
                Id = "",
                RecordUID = Guid.Empty,
                RowVersion = default
            };
        }

        /// <summary>
        /// Adds the new entity asynchronous.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public async Task<bool> AddNewEntityAsync(ReceiverType entity)
        {
            // No duplicate check is made. Adding an entity that is already cached leaves two
            // copies in the list.
            _receiverTypes.Add(entity);
            await _dataAccess.ReceiverTypes.InsertAsync(entity);
            return true;
        }

        /// <summary>
        /// Updates an existing entity asynchronous.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public async Task<bool> UpdateEntityAsync(ReceiverType entity)
        {
            // Unlike AddListOfEntitiesAsync, which matches on Id, this matches on RecordUID.
            var currentItem = _receiverTypes.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
            if (currentItem == null)
            {
                return false;
            }

            // Values are copied into the cached object so existing references see the change.
            // Storage receives the incoming entity.
            foreach (var property in _propertyList)
            {
                var newValue = property.GetValue(entity, null);
                property.SetValue(currentItem, newValue, null);
            }

            await _dataAccess.ReceiverTypes.UpdateAsync(entity);
            return true;
        }

        /// <summary>
        /// Batches add or update entities asynchronous.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>An <see cref="AddOrUpdateEntitiesResponse" /> with the list of the excluded entities not added or updated.</returns>
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<ReceiverType> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var issueTp in list)
            {
                // Matches on Id. A match is replaced in place at the same index, so list order is
                // kept.
                if (_receiverTypes.Exists(it => it.Id == issueTp.Id))
                {
                    var item = _receiverTypes.First(it => it.Id == issueTp.Id);
                    var idx = _receiverTypes.IndexOf(item);
                    _receiverTypes[idx] = issueTp;
                }
                else
                {
                    _receiverTypes.Add(issueTp);
                }
            }

            // Storage upserts every item. Nothing is ever excluded, so excludedItems stays empty.
            await _dataAccess.ReceiverTypes.UpdateOrInsertAsync(list);
            // ToDictionary throws on duplicate RecordUIDs in the list.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        /// <summary>
        /// Batches update entities asynchronous.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>An <see cref="AddOrUpdateEntitiesResponse" /> with the list of the excluded entities not added or updated.</returns>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<ReceiverType> list)
        {
            var excludedItems = new List<Guid>();
            var receiverTypesToUpdate = new List<ReceiverType>();
            foreach (var entity in list)
            {

                // An entity whose RecordUID is not cached is reported back as excluded and is not
                // written.
                var currentItem = _receiverTypes.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
                if (currentItem == null)
                {
                    excludedItems.Add(entity.RecordUID);
                }
                else
                {
                    foreach (var property in _propertyList)
                    {
                        var newValue = property.GetValue(entity, null);
                        property.SetValue(currentItem, newValue, null);
                    }

                    receiverTypesToUpdate.Add(currentItem);
                }
            }

            // Called even when nothing matched, with an empty list.
            await _dataAccess.ReceiverTypes.UpdateAsync(receiverTypesToUpdate);
            return new AddOrUpdateEntitiesResponse(receiverTypesToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        /// <summary>
        /// Removes an existing entity asynchronous.
        /// </summary>
        /// <param name="recordUID">The record uid.</param>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var entityToDelete = _receiverTypes.Where(i => i.RecordUID == recordUID).FirstOrDefault();
            if (entityToDelete == null)
            {
                return false;
            }
            // The cache is changed before storage. If the delete throws, the entity is already
            // gone from the cache but still present in storage.
            _receiverTypes.Remove(entityToDelete);
            await _dataAccess.ReceiverTypes.DeleteAsync(entityToDelete);
            return true;
        }

        /// <summary>
        /// Removes all existing entities asynchronous.
        /// </summary>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public Task RemoveAllEntitiesAsync()
        {
            // The cache is emptied first, so it is cleared even if the storage delete fails.
            _receiverTypes.Clear();
            return _dataAccess.ReceiverTypes.DeleteAsync();
        }

        /// <summary>
        /// Batches remove entities asynchronous.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>A <see cref="DeleteEntitiesResponse" /> with the deleted and the excluded ids.</returns>
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Get the receiver types in the list to delete
            List<ReceiverType> receiverTypesToDelete = (from issueType in _receiverTypes join recordUid in list on issueType.RecordUID equals recordUid select issueType).ToList();

            // Except removes duplicates, so each id not found in the cache appears once.
            List<Guid> excludedItems = list.Except(receiverTypesToDelete.Select(s => s.RecordUID)).ToList();
            
            // Delete from the global list
            _receiverTypes.RemoveAll(it => list.Contains(it.RecordUID));
            // Storage deletes only entities that were found in the cache. An id listed twice is
            // passed to storage twice.
            await _dataAccess.ReceiverTypes.DeleteAsync((receiverTypesToDelete));
            return new DeleteEntitiesResponse(receiverTypesToDelete.Select(s => s.RecordUID), excludedItems);
        }
    }
}
