using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Resources.Local;

// ReSharper disable MethodOverloadWithOptionalParameter [AllOperationTypes]

namespace PelviDor.Mobile.Business.Logic.Operation
{
    /// <inheritdoc />
    /// <summary>
    /// Store all the different operation types and accesses the db to manage it
    /// </summary>
    /// <seealso cref="T:PelviDor.Mobile.Business.Logic.Sync.ISyncable`1" />
    /// <seealso cref="T:PelviDor.Mobile.Libraries.Interfaces.Common.IAsyncLoadable" />
    public class AllOperationTypes : ISyncable<Business.Entities.Operation.OperationType>, IAllOperationTypes, IAsyncLoadable
    {
        /// <summary>
        /// The property list
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _propertyList;

        /// <summary>
        /// The data access
        /// </summary>
        private readonly Store _dataAccess;

        /// <summary>
        /// Gets the Operation Types.
        /// </summary>
        /// <value>
        /// The Operation Types.
        /// </value>
        public Dictionary<OperationTypeEnum, Business.Entities.Operation.OperationType> OperationTypes { get; private set; }

        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="AllOperationTypes">AllOperationTypes class</see>.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        /// <exception cref="ArgumentNullException">dataAccess</exception>
        public AllOperationTypes(Store dataAccess)
        {
            _dataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
            // Only public properties declared on the type itself are copied during updates.
            // Inherited properties keep their cached values.
            _propertyList = typeof(Business.Entities.Operation.OperationType).GetProperties(includeInherited: false, onlyPublic: true);
        }

        /// <inheritdoc />
        public async Task LoadAsync()
        {
            // The dictionary is created only here. Every other member expects LoadAsync to have
            // run first.
            OperationTypes = new Dictionary<OperationTypeEnum, Business.Entities.Operation.OperationType>();
            var types = await _dataAccess.OperationTypes.SelectAsync();
            foreach (var type in types)
            {
                // Dictionary.Add throws if storage holds two rows with the same Type, so Type must
                // be unique in storage.
                OperationTypes.Add(type.Type, type);
            }
        }

        /// <summary>
        /// Determines whether the specified type has backup.
        /// </summary>
        /// <param name="type">The operation type.</param>
        /// <returns><c>true</c> if the operation type has backup; otherwise, <c>false</c>.</returns>
        public bool HasBackup(OperationTypeEnum type) => !OperationTypes.ContainsKey(type) || OperationTypes[type].HasBackup;

        /// <summary>
        /// Gets the mobile operation G3 code for the specified operation type.
        /// </summary>
        /// <param name="type">The operation type.</param>
        /// <returns>The G3 code</returns>
        public string GetMobileOperationG3Code(OperationTypeEnum type)
        {
            if (OperationTypes.ContainsKey(type))
            {
                return OperationTypes[type].G3Code;
            }
            // An unknown type yields an empty string, never null.
            return string.Empty;
        }

        /// <summary>
        /// Adds the new entity asynchronous.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public async Task<bool> AddNewEntityAsync(Business.Entities.Operation.OperationType entity)
        {
            // The cache is keyed by Type, so adding a Type that is already cached becomes an
            // update. The record is not inserted a second time.
            if (OperationTypes.ContainsKey(entity.Type))
            {
                return await UpdateEntityAsync(entity);
            }
            // The cache is updated before the storage insert. If the insert throws, the cache
            // still holds the entity.
            OperationTypes.Add(entity.Type, entity);

            await _dataAccess.OperationTypes.InsertAsync(entity);

            return true;
        }

        /// <summary>
        /// Updates an existing entity asynchronous.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public async Task<bool> UpdateEntityAsync(Business.Entities.Operation.OperationType entity)
        {
            // Matches on Type, not RecordUID. An incoming entity with a new RecordUID but a known
            // Type updates the cached one.
            var currentEntity = OperationTypes.Values.FirstOrDefault(i => i.Type == entity.Type);
            if (currentEntity == null)
            {
                return false;
            }

            // Values are copied into the cached instance rather than replacing it, so any code
            // holding that instance sees the new values.
            foreach (var property in _propertyList)
            {
                var newValue = property.GetValue(entity, null);
                property.SetValue(currentEntity, newValue, null);
            }

            // Storage receives the incoming entity, not the cached instance.
            await _dataAccess.OperationTypes.UpdateAsync(entity);

            return true;
        }

        /// <summary>
        /// Removes an existing entity asynchronous.
        /// </summary>
        /// <param name="recordUID">The record uid.</param>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            // Lookup is by RecordUID, but removal from the dictionary is by the found entity's
            // Type.
            var entityToDelete = OperationTypes.Values.Where(i => i.RecordUID == recordUID).FirstOrDefault();
            if (entityToDelete == null)
            {
                return false;
            }
            OperationTypes.Remove(entityToDelete.Type);
            await _dataAccess.OperationTypes.DeleteAsync(entityToDelete);
            return true;
        }

        /// <summary>
        /// Removes all existing entities asynchronous.
        /// </summary>
        /// <returns>A <see cref="Task"/> with the operation result.</returns>
        public Task RemoveAllEntitiesAsync()
        {
            // The cache is emptied first, so it is cleared even if the storage delete fails.
            OperationTypes.Clear();
            return _dataAccess.OperationTypes.DeleteAsync();
        }

        /// <summary>
        /// Batches add or update entities asynchronous.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>An <see cref="AddOrUpdateEntitiesResponse"/> with the excluded id.</returns>
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<Business.Entities.Operation.OperationType> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var type in list)
            {
                if (OperationTypes.ContainsKey(type.Type))
                {
                    // Unlike UpdateEntityAsync, this replaces the cached instance. References to
                    // the old object keep the old values.
                    OperationTypes[type.Type] = type;
                }
                else
                {
                    OperationTypes.Add(type.Type, type);
                }
            }
            // Storage upserts the whole list. Nothing is ever excluded, so excludedItems stays
            // empty.
            await _dataAccess.OperationTypes.UpdateOrInsertAsync(list);

            // ToDictionary throws if the list holds two entities with the same RecordUID.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        /// <summary>
        /// Batches update entities asynchronous.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>An <see cref="AddOrUpdateEntitiesResponse"/> with the excluded id.</returns>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<Business.Entities.Operation.OperationType> list)
        {
            var excludedItems = new List<Guid>();
            var opToUpdate = new List<Business.Entities.Operation.OperationType>();

            foreach (var entity in list)
            {
                var currentEntity = OperationTypes.Values.FirstOrDefault(i => i.Type == entity.Type);
                // An entity whose Type is not cached is reported back by its RecordUID as
                // excluded, and nothing is written for it.
                if (currentEntity == null)
                {
                    excludedItems.Add(entity.RecordUID);
                }
                else
                {
                    foreach (var property in _propertyList)
                    {
                        var newValue = property.GetValue(entity, null);
                        property.SetValue(currentEntity, newValue, null);
                    }

                    // The cached instance, now holding the copied values, is what gets saved and
                    // reported.
                    opToUpdate.Add(currentEntity);
                }
            }
            // Called even when nothing matched, in which case the list passed is empty.
            await _dataAccess.OperationTypes.UpdateAsync(opToUpdate);
            return new AddOrUpdateEntitiesResponse(opToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        /// <summary>
        /// Batches remove entities asynchronous.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>A task with the excluded ids.</returns>
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // The join keeps only ids present in the cache. An id listed twice yields the entity
            // twice.
            List<Business.Entities.Operation.OperationType> operationTypesToDelete = (from opType in OperationTypes.Values join recordUid in list on opType.RecordUID equals recordUid select opType).ToList();

            // Except also removes duplicates, so each unknown id appears once in the excluded
            // list.
            List<Guid> excludedItems = list.Except(operationTypesToDelete.Select(s => s.RecordUID)).ToList();

            // Removing a Type that is already gone is a no-op, so duplicate entries are harmless
            // here.
            operationTypesToDelete.ForEach(o => OperationTypes.Remove(o.Type));
            await _dataAccess.OperationTypes.DeleteAsync(operationTypesToDelete);
            return new DeleteEntitiesResponse(operationTypesToDelete.Select(s => s.RecordUID), excludedItems);

        }
    }
}
