/*
 * Keeps an in-memory list of assistant definitions that mirrors a local store, and applies sync
 * changes to both. The single shared instance is built lazily through Instance, which awaits the
 * first load, so callers get a populated cache. Lookups reload the cache when it is empty. The
 * add, update and delete methods change the cached list first and then write the same change to
 * the store, and the batch methods report which record UIDs were applied or skipped. Updates copy
 * property values onto the cached objects, so objects already handed out by GetAsync or
 * GetAllAssistants see the new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants
{
    public class AllAssistants : ISyncable<Assistant>
    {
        /// <summary>
        /// Cache of all assistants, which is null only until the first LoadAsync runs.
        /// </summary>
        private List<Assistant> _allAssistants;
        /// <summary>
        /// Properties copied from an incoming entity onto the cached one during updates; read once
        /// in the constructor.
        /// </summary>
        private IEnumerable<PropertyInfo> _propertyList;
        private readonly IResourceAccess<Assistant> _dataAccess = Mvx.IoCProvider.Resolve<Store>().Assistants;

        /// <summary>
        /// Callers await Instance to get the one shared object, and construction and the first
        /// LoadAsync happen once, on the first await.
        /// </summary>
        public static readonly AsyncLazy<AllAssistants> Instance = new AsyncLazy<AllAssistants>(async () =>
        {
            var instance = new AllAssistants();
            await instance.LoadAsync();

            return instance;
        });

        /// <summary>
        /// Private, so the only instance comes through Instance.
        /// </summary>
        private AllAssistants()
        {
            _propertyList = typeof(Assistant).GetProperties(false, false);
        }

        public async Task LoadAsync()
        {
            try
            {
                // Set to an empty list first so that, if the select below throws, the cache is
                // empty rather than null or stale, and the next GetAsync retries the load.
                _allAssistants = new List<Assistant>();
                _allAssistants = (await _dataAccess.SelectAsync()).ToList();

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers cannot tell a failed load from an
                // empty store.
                await LoggingManager.Instance.ErrorAsync(ex, "AllAssistants.Load");
            }
        }

        public async Task<Assistant> GetAsync(string assistantId)
        {
            // An empty cache triggers a reload, so a store with no assistants is reread on every
            // call.
            if (_allAssistants == null || !_allAssistants.Any())
            {
                await LoadAsync();
            }

            // Null becomes "" and surrounding spaces are removed, so " A7 " matches Id "A7";
            // otherwise the comparison is exact and case-sensitive.
            assistantId = assistantId != null ? assistantId.Trim() : "";
            return _allAssistants.FirstOrDefault(assistant => assistant.Id == assistantId);
        }

        /// <summary>
        /// Returns the cached list itself, so later adds and removes show through it.
        /// </summary>
        public IEnumerable<Assistant> GetAllAssistants()
        {
            return _allAssistants;
        }

        /// <summary>
        /// Returns "" when the service's assistant is unknown. An empty definition, including one
        /// from an unmapped capture value, causes one full reload and a second lookup. The
        /// recursive call passes false, so it cannot reload again. Unlike LoadAsync, failures here
        /// are logged with the current step and rethrown.
        /// </summary>
        public async Task<string> GetCaptureDefinitionAsync(AssistantCaptureEnum assistantCapture, ServiceEntity service, bool reloadListIfDefinitionIsEmpty = true)
        {
            // Names the step that was running and is appended to the log message on failure.
            var errorContext = "";
            try
            {
                errorContext = "getassistant";
                var assistantDefinition = await GetAsync(service.Assistant);
                if (assistantDefinition == null)
                {
                    return "";
                }

                errorContext = "getcapturedefinition";
                var definition = GetCaptureDefiniton(assistantCapture, assistantDefinition);

                if (string.IsNullOrEmpty(definition) && reloadListIfDefinitionIsEmpty)
                {
                    errorContext = "reload";
                    await LoadAsync();
                    definition = await GetCaptureDefinitionAsync(assistantCapture, service, false);
                }

                return definition;
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, "AllAssistants.GetCaptureDefinitionAsync: " + errorContext);
                throw;
            }
        }

        /// <summary>
        /// Maps the capture slot to its property; any other enum value yields "".
        /// </summary>
        private string GetCaptureDefiniton(AssistantCaptureEnum assistantCapture, Assistant assistantDefinition)
        {
            switch (assistantCapture)
            {
                case AssistantCaptureEnum.Capture1:
                    return assistantDefinition.Capture1;

                case AssistantCaptureEnum.Capture2:
                    return assistantDefinition.Capture2;

                case AssistantCaptureEnum.Capture3:
                    return assistantDefinition.Capture3;

                default:
                    return "";
            }
        }

        /// <summary>
        /// Appends without checking for an existing Id or RecordUID, and the cache changes before
        /// the insert is awaited.
        /// </summary>
        public async Task<bool> AddNewEntityAsync(Assistant entity)
        {
            _allAssistants.Add(entity);
            await _dataAccess.InsertAsync(entity);

            return true;
        }

        public async Task<bool> UpdateEntityAsync(Assistant entity)
        {
            // Matched by RecordUID, unlike AddListOfEntitiesAsync, which matches by Id.
            var assistant = _allAssistants.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
            if (assistant == null)
            {
                return false;
            }

            // Values are copied onto the cached object instead of replacing it, so existing
            // references stay current.
            foreach (var prop in _propertyList)
            {
                var newValue = prop.GetValue(entity, null);
                prop.SetValue(assistant, newValue, null);
            }

            // Persists the incoming entity, not the cached object.
            await _dataAccess.UpdateAsync(entity);

            return true;
        }

        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<Assistant> list)
        {
            var excludedItems = new List<Guid>();
            foreach (var assistant in list)
            {
                // A matching Id replaces the cached object at its position, which keeps list
                // order, and new Ids are appended. excludedItems stays empty, so every item counts
                // as applied.
                if (_allAssistants.Exists(it => it.Id == assistant.Id))
                {
                    var existintAssistant = _allAssistants.First(it => it.Id == assistant.Id);
                    var index = _allAssistants.IndexOf(existintAssistant);
                    _allAssistants[index] = assistant;
                }
                else
                    _allAssistants.Add(assistant);
            }

            await _dataAccess.UpdateOrInsertAsync(list);

            // ToDictionary throws if the list holds two items with the same RecordUID.
            return new AddOrUpdateEntitiesResponse(list.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<Assistant> list)
        {
            var excludedItems = new List<Guid>();
            var assistantsToUpdate = new List<Assistant>();

            foreach (var entity in list)
            {
                var assistantToUpdate = _allAssistants.Where(i => i.RecordUID == entity.RecordUID).FirstOrDefault();
                // Records with no cached match are skipped and reported as excluded, not inserted.
                if (assistantToUpdate == null)
                {
                    excludedItems.Add(entity.RecordUID);
                    continue;
                }

                foreach (var prop in _propertyList)
                {
                    var newValue = prop.GetValue(entity, null);
                    prop.SetValue(assistantToUpdate, newValue, null);
                }

                assistantsToUpdate.Add(assistantToUpdate);
            }

            // Only the matched cached objects, already updated, are written.
            await _dataAccess.UpdateAsync(assistantsToUpdate);

            return new AddOrUpdateEntitiesResponse(assistantsToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
        }

        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var entity = _allAssistants.FirstOrDefault(i => i.RecordUID == recordUID);
            if (entity == null)
            {
                return false;
            }

            _allAssistants.Remove(entity);
            await _dataAccess.DeleteAsync(entity);

            return true;
        }

        /// <summary>
        /// Clears the cache at once and returns the store's delete task for the caller to await.
        /// </summary>
        public Task RemoveAllEntitiesAsync()
        {
            _allAssistants.Clear();

            return _dataAccess.DeleteAsync();
        }

        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            // The inner join keeps cached assistants whose RecordUID is in the list; a UID
            // repeated in the list yields that assistant twice.
            var assisntantsToDelete = _allAssistants.Join(list, assistant => assistant.RecordUID, recordUid => recordUid,
                    (assistant, recordUid) => assistant)
                .ToList();

            // Collects UIDs with no cached match: list [A, B] with only A cached gives delete [A]
            // and excluded [B]. Except also drops repeats.
            var excludedItems = list.Except(assisntantsToDelete.Select(s => s.RecordUID)).ToList();
            _allAssistants.RemoveAll(it => list.Contains(it.RecordUID));
            
            await _dataAccess.DeleteAsync(assisntantsToDelete);

            return new DeleteEntitiesResponse(assisntantsToDelete.Select(s => s.RecordUID), excludedItems);
        }
    }
}
