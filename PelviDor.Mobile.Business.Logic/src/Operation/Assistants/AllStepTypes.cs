/*
 * Holds the StepType records in memory and keeps them in step with the local store, following the
 * same load, sync and delete flow as the instruction cache. The lazily created Instance loads once
 * before first use, single lookups go by Id, and sync updates and deletes go by RecordUID. Every
 * change is applied to the cached list first and then written to the store, and batch calls return
 * the affected and skipped record UIDs.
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
    public class AllStepTypes : ISyncable<StepType>, IAsyncLoadable
    {
        /// <summary>
        /// Built on first await; all later awaits share this one loaded instance.
        /// </summary>
        public static readonly AsyncLazy<AllStepTypes> Instance = new AsyncLazy<AllStepTypes>(async () =>
        {
            var instance = new AllStepTypes();
            await instance.LoadAsync();
            return instance;
        });

        /// <summary>
        /// Null until the first load; each LoadAsync replaces the whole list.
        /// </summary>
        private List<StepType> _allStepTypes;
        /// <summary>
        /// Reflected StepType properties, fetched once and used to overwrite cached objects in
        /// place during updates.
        /// </summary>
        private IEnumerable<PropertyInfo> _propertyList;

        private readonly IResourceAccess<StepType> _dataAccess = Mvx.IoCProvider.Resolve<Store>().AssistantsStepTypes;

        private AllStepTypes()
        {
            _propertyList = typeof(StepType).GetProperties(false, false);
        }

        public async Task LoadAsync()
        {
            try
            {
                // Ensures a non-null empty cache if SelectAsync fails; the failure is logged and
                // swallowed.
                _allStepTypes = new List<StepType>();
                _allStepTypes = (await _dataAccess.SelectAsync()).ToList();
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception, "AllStepTypes.Load");
            }
        }

        public async Task<StepType> GetAsync(int stepTypeId)
        {
            // A reload happens whenever the cache holds no items, not only on first use.
            if (_allStepTypes == null || _allStepTypes.Count == 0)
            {
                await LoadAsync();
            }

            // Returns null when no step type has the requested Id.
            return _allStepTypes.FirstOrDefault(stepType => stepType.Id == stepTypeId);
        }

        public async Task<bool> AddNewEntityAsync(StepType entity)
        {
            _allStepTypes.Add(entity);

            await _dataAccess.InsertAsync(entity);
            return true;
        }

        public async Task<bool> UpdateEntityAsync(StepType entity)
        {
            // Lookup by RecordUID; an unknown record returns false with nothing written.
            StepType instructionReceived = _allStepTypes.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
            if (instructionReceived == null) return false;

            foreach (var property in _propertyList)
            {
                var value = property.GetValue(entity, null);
                property.SetValue(instructionReceived, value, null);
            }

            // The store is given the incoming entity, while the cache keeps its original object
            // with copied values.
            await _dataAccess.UpdateAsync(entity);
            return true;
        }

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<StepType> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var stepType in list)
            {
                // Existing Ids are swapped in place, keeping list order, and new Ids go to the
                // end; the store then receives the whole incoming list.
                if (_allStepTypes.Exists(it => it.Id == stepType.Id))
                {
                    var instructionReceived = _allStepTypes.First(it => it.Id == stepType.Id);
                    var index = _allStepTypes.IndexOf(instructionReceived);
                    _allStepTypes[index] = stepType;
                    continue;
                }

                _allStepTypes.Add(stepType);
            }

            await _dataAccess.UpdateOrInsertAsync(list);

            // No item is ever excluded here, and duplicate RecordUIDs in the list make
            // ToDictionary throw.
            return new AddOrUpdateEntitiesResponse(
                list.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<StepType> list)
        {
            var excludedItems = new List<Guid>();
            var stepTypesToUpdate = new List<StepType>();
            foreach (var entity in list)
            {
                var instructionReceived =
                    _allStepTypes.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
                // A RecordUID not in the cache is skipped and listed as excluded.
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

                stepTypesToUpdate.Add(instructionReceived);
            }

            // Only matched, updated cached objects reach the store and the response.
            await _dataAccess.UpdateAsync(stepTypesToUpdate);
            return new AddOrUpdateEntitiesResponse(
                stepTypesToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion),
                excludedItems);
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            // Unlike the other lookups, this one uses FirstOrDefault with a predicate directly; no
            // match returns false.
            var stepTypeReceived = _allStepTypes.FirstOrDefault(i => i.RecordUID == recordUID);
            if (stepTypeReceived == null) return false;

            _allStepTypes.Remove(stepTypeReceived);
            await _dataAccess.DeleteAsync(stepTypeReceived);
            return true;
        }

        public Task RemoveAllEntitiesAsync()
        {
            // Cache clears at once; the caller awaits the returned store deletion.
            _allStepTypes.Clear();
            return _dataAccess.DeleteAsync();
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // The join keeps only cached step types whose RecordUID appears in list; list IDs with
            // no cached match go to excludedItems, and repeats in list collapse there through
            // Except.
            var stepTypesToDelete = _allStepTypes
                .Join(list, 
                    stepType => stepType.RecordUID, 
                    recordUid => recordUid,
                    (stepType, recordUid) => stepType)
                .ToList();

            var excludedItems = list.Except(stepTypesToDelete.Select(s => s.RecordUID)).ToList();

            _allStepTypes.RemoveAll(it => list.Contains(it.RecordUID));
            await _dataAccess.DeleteAsync(stepTypesToDelete);
            return new DeleteEntitiesResponse(stepTypesToDelete.Select(s => s.RecordUID), excludedItems);
        }
    }
}
