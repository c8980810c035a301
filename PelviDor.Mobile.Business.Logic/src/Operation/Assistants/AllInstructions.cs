/*
 * Keeps an in-memory list of StepType-like Instruction records mirrored to a local store resolved
 * from the MvvmCross container, and applies sync changes to both. The shared Instance is built
 * once through AsyncLazy, which loads the list before any caller receives it; later reads reload
 * only when the list is empty. Each add, update and remove changes the cached list first and then
 * awaits the matching store call, and the batch methods report which record UIDs were applied and
 * which were skipped.
 */
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Entities;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants
{
    public class AllInstructions : ISyncable<Instruction>, IAsyncLoadable
    {
        /// <summary>
        /// The factory runs only once; every await of Instance yields the same object, already
        /// loaded from the store.
        /// </summary>
        public static readonly AsyncLazy<AllInstructions> Instance = new AsyncLazy<AllInstructions>(async () =>
        {
            var instance = new AllInstructions();
            await instance.LoadAsync();
            return instance;
        });

        /// <summary>
        /// Cache shared by all methods; it is null only before the first LoadAsync and is replaced
        /// as a whole on each load.
        /// </summary>
        private List<Instruction> _allInstructions;
        /// <summary>
        /// Properties of Instruction, read once in the constructor and copied by reflection from an
        /// incoming entity onto the cached one in the update methods.
        /// </summary>
        private IEnumerable<PropertyInfo> _propertyList;

        private IResourceAccess<Instruction> _dataAccess = Mvx.IoCProvider.Resolve<Store>().AssistantsInstructions;

        private AllInstructions()
        {
            _propertyList = typeof(Instruction).GetProperties(false, false);
        }

        public async Task LoadAsync()
        {
            try
            {
                // Assigned first so that if SelectAsync throws, the cache is an empty list rather
                // than null and later Add, Clear or lookups still work; the error is only logged,
                // not rethrown.
                _allInstructions = new List<Instruction>();
                _allInstructions = (await _dataAccess.SelectAsync()).ToList();
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception, "AllInstructions.Load");
            }
        }

        public async Task<IEnumerable<Instruction>> GetAsync(IEnumerable<int> ids)
        {
            // An empty cache triggers a store reload, so when the table really is empty the store
            // is queried again on each call.
            if (_allInstructions == null || _allInstructions.Count == 0)
            {
                await LoadAsync();
            }

            // The result is a deferred query over the live cache, evaluated only when enumerated,
            // and it follows cache order rather than the order of ids.
            return _allInstructions.Where(instruction => ids.Contains(instruction.Id));
        }

        public async Task<bool> AddNewEntityAsync(Instruction entity)
        {
            _allInstructions.Add(entity);

            await _dataAccess.InsertAsync(entity);
            return true;
        }

        public async Task<bool> UpdateEntityAsync(Instruction entity)
        {
            // Matched by RecordUID; when nothing matches, no value is copied, the store is not
            // touched and false is returned.
            var instructionReceived = _allInstructions.FirstOrDefault(i => i.RecordUID == entity.RecordUID);
            if (instructionReceived == null) return false;

            foreach (var property in _propertyList)
            {
                var value = property.GetValue(entity, null);
                property.SetValue(instructionReceived, value, null);
            }

            // The incoming entity, not the cached object, is what the store receives.
            await _dataAccess.UpdateAsync(entity);
            return true;
        }

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<Instruction> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var instruction in list)
            {
                // Matched by Id rather than RecordUID: a known Id is replaced at its old position,
                // so cache [Id 1, Id 2] with incoming Id 2 becomes [Id 1, new Id 2], while an
                // unknown Id is appended.
                if (_allInstructions.Exists(it => it.Id == instruction.Id))
                {
                    var instructionReceived = _allInstructions.First(it => it.Id == instruction.Id);
                    var index = _allInstructions.IndexOf(instructionReceived);
                    _allInstructions[index] = instruction;
                    continue;
                }

                _allInstructions.Add(instruction);
            }

            await _dataAccess.UpdateOrInsertAsync(list);

            // The excluded list stays empty in this method; ToDictionary throws if the list holds
            // the same RecordUID twice.
            return new AddOrUpdateEntitiesResponse(
                list.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<Instruction> list)
        {
            var excludedItems = new List<Guid>();
            var instructionsToUpdate = new List<Instruction>();
            foreach (var entity in list)
            {
                var instructionReceived =
                    _allInstructions.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
                // Records unknown to the cache are reported back as excluded rather than inserted.
                if (instructionReceived == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var property in _propertyList)
                {
                    var value = property.GetValue(entity, null);
                    property.SetValue(instructionReceived, value, null);
                }

                instructionsToUpdate.Add(instructionReceived);
            }

            // Only cached objects that received new values are persisted, and their RowVersion
            // values build the response.
            await _dataAccess.UpdateAsync(instructionsToUpdate);
            return new AddOrUpdateEntitiesResponse(
                instructionsToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                excludedItems);
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var instructionReceived = _allInstructions.Where(i => i.RecordUID == recordUID).FirstOrDefault();
            if (instructionReceived == null) return false;

            _allInstructions.Remove(instructionReceived);
            await _dataAccess.DeleteAsync(instructionReceived);
            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            // The store task is returned without awaiting, so the cache is already empty while the
            // store deletion may still be running.
            _allInstructions.Clear();
            return _dataAccess.DeleteAsync();
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // Example: cache holds A and B, list holds B and C; the join picks B for deletion and
            // C ends up excluded. Except also collapses repeated IDs in the excluded list.
            var instructionsToDelete = _allInstructions
                .Join(list, 
                    assistant => assistant.RecordUID, 
                    recordUid => recordUid,
                    (assistant, recordUid) => assistant)
                .ToList();

            var excludedItems = list.Except(instructionsToDelete.Select(s => s.RecordUID)).ToList();

            _allInstructions.RemoveAll(it => list.Contains(it.RecordUID));
            await _dataAccess.DeleteAsync(instructionsToDelete);
            return new DeleteEntitiesResponse(instructionsToDelete.Select(s => s.RecordUID), excludedItems);
        }
    }
}
