/*
 * Synchronizes reference data: it maps each reference entity type to the syncable collection that
 * stores it, requests the changes since the last snapshot from the remote store, and applies them
 * as deletes, then inserts, then updates. An instance must come from GetNewInstanceAsync, because
 * LoadAsync fills the type map and the two reflected method handles that the insert, update and
 * delete paths read. Inserts and updates parse each record, group the entities by runtime type,
 * and call a private generic method per group through reflection, which looks the collection up in
 * the map. Counts from every stage go into SyncPersistenceExceptionParams, and
 * ProcessResponseAsync throws SyncPersistenceException only after all writes have run. CurrentStep
 * moves from 2 to 5 as the stages advance.
 */
namespace PelviDor.Mobile.Business.Logic.Sync
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using PelviDor.Mobile.Business.Entities.Common;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Logic.Operation;
    using PelviDor.Mobile.Business.Logic.Common;
    using PelviDor.Mobile.Business.Logic.Operation.Assistants;
    using PelviDor.Mobile.Business.Logic.UserManagement;
    using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
    using PelviDor.Mobile.Libraries.CustomExceptions;
    using PelviDor.Mobile.Libraries.Logging;
    using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
    using PelviDor.Mobile.Libraries.Interfaces.Common;
    using PelviDor.Mobile.Libraries.Interfaces.Operation;
    using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
    using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
    using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
    using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
    using PelviDor.Mobile.Resources.Remote;

    using JalvaNex.Libraries.Utilities.Extensions;

    using MvvmCross;

    using Xamarin.Essentials;

    /// <summary>
    /// Reference Synchronization logic
    /// </summary>
    public class SyncLogicReference : SyncLogic, IAsyncLoadable
    {
        #region Fields

        /// <summary>
        /// Reference record type converter
        /// </summary>
        private ReferenceRecordTypeConverter _referenceRecordParser;

        /// <summary>
        /// References of all reference collections
        /// </summary>
        private Dictionary<Type, ISyncable> _syncReferenceCollections;

        /// <summary>
        /// Reference to the method <see cref="UpdateInReferenceCollectionAsync{T}(IList)"/>
        /// </summary>
        private MethodInfo _updatedReferenceColllectionMethod;

        /// <summary>
        /// Reference to the method <see cref="AddToReferenceCollectionAsync{T}(IList)"/>
        /// </summary>
        private MethodInfo _addToReferenceCollectionMethod;

        #endregion Fields

        #region Ctors

        /// <summary>
        /// Private so callers go through GetNewInstanceAsync; a bare instance would have a null map
        /// and null method handles, so any non-empty insert, update or delete would fail with a
        /// null reference.
        /// </summary>
        private SyncLogicReference(SyncState state, IRemoteStore serv)
            : base(state, serv)
        {
            Type = SyncTypeEnum.ReferenceDataSync;
        }

        /// <summary>
        /// Builds the instance and awaits LoadAsync before returning it, so the caller never sees a
        /// half-initialized object.
        /// </summary>
        public static async Task<SyncLogicReference> GetNewInstanceAsync(SyncState state, IRemoteStore serv)
        {
            SyncLogicReference instance = new SyncLogicReference(state, serv);
            await instance.LoadAsync();

            return instance;
        }

        /// <summary>
        /// Assigns the initial references to the fields
        /// </summary>
        public async Task LoadAsync()
        {

            // Get the methods to execute by reflection
            IEnumerable<MethodInfo> currentMethods = typeof(SyncLogicReference).GetTypeInfo().DeclaredMethods;

            // _updatedReferenceColllectionMethod = updateInReferenceCollectionAsync<T>(IList) method
            _updatedReferenceColllectionMethod = currentMethods.FirstOrDefault(m => m.Name == nameof(UpdateInReferenceCollectionAsync) && !m.IsPublic);

            // _addToReferenceCollectionMethod = addToReferenceCollectionAsync<T>(IList) method
            _addToReferenceCollectionMethod = currentMethods.FirstOrDefault(m => m.Name == nameof(AddToReferenceCollectionAsync) && !m.IsPublic);

            // _referenceRecordParser = Our reference entity parser
            _referenceRecordParser = new ReferenceRecordTypeConverter();

            // _syncReferenceCollections = All the lists of reference items
            _syncReferenceCollections = new Dictionary<Type, ISyncable>();

            // Each key must equal the runtime type that ReferenceRecordTypeConverter.Parse
            // produces for that kind of record, because the insert and update paths look up the
            // collection by entity.GetType(); registering the same key twice makes Dictionary.Add
            // throw and aborts loading.
            await LoadAndAddToCollectionAsync<IAllOperationTypes, OperationType>(_syncReferenceCollections);

            await LoadAndAddToCollectionAsync<ICredentialsList, Entities.UserManagement.Credentials>(_syncReferenceCollections);

            await LoadAndAddToCollectionAsync<IProfileParametersList, PelviDor.Mobile.Business.Entities.UserManagement.ProfileParameter>(_syncReferenceCollections);

            await LoadAndAddToCollectionAsync<IParametersManager, Parameter>(_syncReferenceCollections);

            await LoadAndAddToCollectionAsync<IServiceCategoryList, ServiceCategory>(_syncReferenceCollections);

            // Some collections come from an awaited static Instance instead of the loadable
            // factory, but they are registered under their entity type the same way.
            _syncReferenceCollections.Add(typeof(ServiceTypeCategory), await ServiceTypeCategoryList.Instance);

            await LoadAndAddToCollectionAsync<IServiceReturnTypes, ServiceReturnType>(_syncReferenceCollections);

            _syncReferenceCollections.Add(typeof(PelviDor.Mobile.Business.Entities.UserManagement.RegionalSetting), await RegionalSettingsList.Instance);

            await LoadAndAddToCollectionAsync<IUsualExpressionsManager, UsualExpression>(_syncReferenceCollections);

            await LoadAndAddToCollectionAsync<IReceiverTypes, Entities.Operation.ReceiverTypes.ReceiverType>(_syncReferenceCollections);

            _syncReferenceCollections.Add(typeof(Entities.Operation.Assistants.Assistant), await AllAssistants.Instance);

            _syncReferenceCollections.Add(typeof(Entities.Operation.Assistants.Instruction), await AllInstructions.Instance);

            _syncReferenceCollections.Add(typeof(Entities.Operation.Assistants.StepType), await AllStepTypes.Instance);

            await LoadAndAddToCollectionAsync<IAssistantsCaptureTypesList, Entities.Operation.Assistants.AssistantCaptureType>(_syncReferenceCollections);

            await LoadAndAddToCollectionAsync<IDeviceModelsConfigurationsList, DeviceModelConfiguration>(_syncReferenceCollections);

            // These services are resolved from the IoC container without an explicit load step;
            // the "as ISyncable" cast stores null when the resolved object does not implement
            // ISyncable, so every resolved service must implement it for the delete loop and the
            // typed lookups to work.
            _syncReferenceCollections.Add(typeof(PreClassifyService), Mvx.IoCProvider.Resolve<IPreClassifyServicesList>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Operation.Routes.ServiceType), Mvx.IoCProvider.Resolve<IServicesTypesList>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Operation.Routes.VehicleType), Mvx.IoCProvider.Resolve<IVehicleTypesList>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Operation.Routes.Platform), Mvx.IoCProvider.Resolve<IPlatformsList>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Sync.Anomalies.States), Mvx.IoCProvider.Resolve<IStatesList>() as ISyncable);
            
            _syncReferenceCollections.Add(typeof(Entities.Sync.Anomalies.StateParameters), Mvx.IoCProvider.Resolve<IStateParametersList>() as ISyncable);
            
            _syncReferenceCollections.Add(typeof(Entities.Sync.Anomalies.StateParameterValues), Mvx.IoCProvider.Resolve<IStateParameterValuesList>() as ISyncable);
            
            _syncReferenceCollections.Add(typeof(Entities.Operation.PointCorners.PointCorner), Mvx.IoCProvider.Resolve<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IPointCornersList>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Operation.PointCorners.PointCornerState), Mvx.IoCProvider.Resolve<PelviDor.Mobile.Libraries.Interfaces.Operation.Reference.IPointCornerStatesList>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Operation.ServiceLists.ServiceListDefinition), Mvx.IoCProvider.Resolve<IAllServiceListsDefinitions>() as ISyncable);

            _syncReferenceCollections.Add(typeof(Entities.Operation.ServiceLists.ServiceListConfig), Mvx.IoCProvider.Resolve<IAllServiceListConfigs>() as ISyncable);
        }

        /// <summary>
        /// Resolves the factory for TList, awaits the loaded instance, and registers it under
        /// TEntity, so the entity type, not the list interface, becomes the key.
        /// </summary>
        private async Task LoadAndAddToCollectionAsync<TList, TEntity>(Dictionary<Type, ISyncable> collection)
            where TList : IAsyncLoadable
        {
            TList instance = await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<TList>>().LoadAndGetInstanceAsync();
            collection.Add(typeof(TEntity), instance as ISyncable);
        }

        /// <summary>
        /// Entry point for a reference sync; it only forwards to the base generic SynchronizeAsync,
        /// whose parameter order is reset flag first, then request.
        /// </summary>
        public virtual Task<SyncResult> SynchronizeAsync(ReferenceDataRequest request, bool resetTables)
        {
            return base.SynchronizeAsync<ReferenceDataRequest>( resetTables, request);
        }

        #endregion

        /// <summary>
        /// Called by the base sync flow with the request passed to SynchronizeAsync; the "as" cast
        /// expects a ReferenceDataRequest, and any other type leaves refDataRequest null so the
        /// next line throws.
        /// </summary>
        protected override async Task<SyncResponseBaseClass> GetResponseAsync<T>(T request)
        {
            MethodLog logMethod = new MethodLog("SyncLogicReference GetResponse");

            await logMethod.LogEnterAsync();
            ReferenceDataRequest refDataRequest = request as ReferenceDataRequest;

            // Culture used for the synchronization
            refDataRequest.Culture = await GeneralConfiguration.GetCurrentSyncCultureAsync();

            // Progress marker read by the base class; steps 3 to 5 are set in
            // ProcessResponseAsync.
            CurrentStep = 2;

            await logMethod.LogPointAsync($"UserId: {refDataRequest.UserID}, DeviceId: {refDataRequest.DeviceID}, " +
                $"FranchiseId: {refDataRequest.FranchiseID}, SnapshotId: {refDataRequest.LastSnapshotID}");

            // The platform is sent as an integer alongside the request, which already carries the
            // sync culture set above.
            ReferenceDataResponse response = await Service.GetReferenceDataAsync(refDataRequest, (int) AppInfo.Platform);

            await logMethod.LogExitAsync();

            return response;
        }

        /// <summary>
        /// Applies a ReferenceDataResponse in a fixed order: terminal validation, snapshot
        /// reconciliation, deletes, inserts, updates, then the persistence check.
        /// </summary>
        protected override async Task ProcessResponseAsync(SyncResponseBaseClass response)
        {
            MethodLog logMethod = new MethodLog("SyncLogicReference ProcessResponse");
            await logMethod.LogEnterAsync();

            // An empty snapshot id means no earlier reference sync has completed, which changes
            // how reconciliation behaves and skips the processed-item updates below.
            bool isFirstSync = State.SnapshotID == Guid.Empty;

            ReferenceDataResponse rdResponse = response as ReferenceDataResponse;

            await TerminalValidationService.SetTerminalValidationAsync(rdResponse.TerminalValidation, LoggedUser);

            await logMethod.LogPointAsync("Reconciling snapshots (new reference records)");

            // Reconciliation can drop records already handled for the snapshot, so newMessages may
            // be shorter than rdResponse.NewMessages.
            List<ReferenceRecord> newMessages = await SyncProcessedItems.ReconcileSnapshotsAsync(rdResponse.NewMessages, isFirstSync);

            await logMethod.LogPointAsync("Reconciling snapshots (updated reference records)");

            List<ReferenceRecord> updatedMessages = await SyncProcessedItems.ReconcileSnapshotsAsync(rdResponse.UpdatedMessages, isFirstSync);

            SyncPersistenceExceptionParams syncExParam = new SyncPersistenceExceptionParams();

            // Both raw and reconciled counts are stored so MustCreateException can compare what
            // the server sent, what survived reconciliation, and what was persisted.
            syncExParam.SyncInserts = rdResponse.NewMessages.Count;

            syncExParam.SyncUpdates = rdResponse.UpdatedMessages.Count;

            syncExParam.ReconciledInserts = newMessages.Count;

            syncExParam.ReconciledUpdates = updatedMessages.Count;

            CurrentStep = 3;

            await logMethod.LogPointAsync("Deleting reference records");

            // Deletes run before inserts and updates; the DeleteEntitiesResponse is discarded and
            // adds nothing to syncExParam.
            await DeleteReferenceRecordsAsync(rdResponse.DeletedMessages);

            CurrentStep = 4;

            await logMethod.LogPointAsync("Inserting reference records");

            AddOrUpdateEntitiesResponse addedEntitiesResponse = await InsertReferenceRecordsAsync(newMessages);

            syncExParam.PersistedInserts = addedEntitiesResponse.ChangedEntities;

            syncExParam.ExcludedInserts = addedEntitiesResponse.ExcludedEntities;

            // Except in the first sync, we have to add to the snapshot each added item
            if (!isFirstSync)
            {
                // Only ids actually persisted are recorded under the new snapshot; excluded
                // inserts are not.
                await UpdateProcessedItemsAsync(response.NewSnapshotUID, syncExParam.PersistedInserts);
            }

            CurrentStep = 5;

            await logMethod.LogPointAsync("Updating reference records");

            AddOrUpdateEntitiesResponse updatedEntitiesResponse = await UpdateReferenceRecordsAsync(updatedMessages);

            syncExParam.PersistedUpdates = updatedEntitiesResponse.ChangedEntities;

            syncExParam.ExcludedUpdates = updatedEntitiesResponse.ExcludedEntities;


            // Except in the first sync, we have to add to the snapshot each updated item
            if (!isFirstSync)
            {
                await UpdateProcessedItemsAsync(response.NewSnapshotUID, syncExParam.PersistedUpdates);
            }

            // The check runs after every stage, so changes already written stay in place when the
            // exception is thrown.
            if (syncExParam.MustCreateException())
            {
                await logMethod.LogPointAsync("Persistence error detected");
                throw new SyncPersistenceException("Reference", syncExParam);
            }

            await logMethod.LogExitAsync();
        }

        /// <summary>
        /// Persist all entities
        /// </summary>
        /// <param name="list">Received entities</param>
        /// <returns>ProcessedItem list</returns>
        private async Task<AddOrUpdateEntitiesResponse> InsertReferenceRecordsAsync(List<ReferenceRecord> list)
        {
            // An empty list returns an empty response without touching any collection.
            if (list.Count == 0)
            {
                return new AddOrUpdateEntitiesResponse();
            }

            //Dictionary with entitys types as keys and lists of received entities as values
            Dictionary<Type, IList> dictionaryByEntityType = new Dictionary<Type, IList>();

            // Groups by runtime type: for example, records parsing to two Parameter and one
            // ServiceCategory entity give a List<Parameter> with 2 items and a
            // List<ServiceCategory> with 1, so two collection calls are made.
            foreach (ReferenceRecord item in list)
            {
                object entity = _referenceRecordParser.Parse(item);

                Type type = entity.GetType();

                if (!dictionaryByEntityType.ContainsKey(type))
                {
                    // The list is created as List<T> of the exact runtime type, which lets the
                    // "list as List<T>" cast in AddToReferenceCollectionAsync succeed; a plain
                    // List<object> would cast to null.
                    object listInstance = Activator.CreateInstance(typeof(List<>).MakeGenericType(type));

                    dictionaryByEntityType.Add(type, listInstance as IList);
                }

                dictionaryByEntityType[type].Add(entity);
            }

            var result = new AddOrUpdateEntitiesResponse();

            //Load entitys by Lists
            foreach (var dictionaryList in dictionaryByEntityType)
            {
                // Closes the private generic method over the group's type; Invoke returns the Task
                // as object, which is cast and awaited, so groups are persisted one after another.
                MethodInfo method = _addToReferenceCollectionMethod.MakeGenericMethod(dictionaryList.Key);

                var entityList = method.Invoke(this, new object[] { dictionaryList.Value });

                var response = await (Task<AddOrUpdateEntitiesResponse>)entityList;

                // Results from all groups are merged into one response that feeds the persisted
                // and excluded insert counts.
                result.ChangedEntities.SafeAddRange(response.ChangedEntities);

                result.ExcludedEntities.SafeAddRange(response.ExcludedEntities);
            }

            return result;
        }

        /// <summary>
        /// Update the entities
        /// </summary>
        /// <param name="list">Received entities</param>
        /// <returns>Processeditem list</returns>
        private async Task<AddOrUpdateEntitiesResponse> UpdateReferenceRecordsAsync(List<ReferenceRecord> list)
        {
            // Mirrors InsertReferenceRecordsAsync, but each group goes to
            // UpdateInReferenceCollectionAsync through the reflected handle.
            if (list.Count == 0)
            {
                return new AddOrUpdateEntitiesResponse();
            }

            Dictionary<Type, IList> dictionaryByEntityType = new Dictionary<Type, IList>();

            foreach (ReferenceRecord item in list)
            {
                object entity = _referenceRecordParser.Parse(item);

                Type type = entity.GetType();

                if (!dictionaryByEntityType.ContainsKey(type))
                {
                    // Same exact-type List<T> construction as the insert path, needed for the
                    // typed cast in UpdateInReferenceCollectionAsync.
                    IList listInstance = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));

                    dictionaryByEntityType.Add(type, listInstance);
                }
                dictionaryByEntityType[type].Add(entity);
            }

            var result = new AddOrUpdateEntitiesResponse();

            foreach (var dictionaryList in dictionaryByEntityType)
            {
                // Invoke wraps an exception thrown before the method returns its Task in a
                // TargetInvocationException; a faulted Task throws when awaited instead.
                var method = _updatedReferenceColllectionMethod.MakeGenericMethod(dictionaryList.Key);

                var entityList = method.Invoke(this, new object[] { dictionaryList.Value });

                var response = await (Task<AddOrUpdateEntitiesResponse>)entityList;

                result.ChangedEntities.SafeAddRange(response.ChangedEntities);

                result.ExcludedEntities.AddRange(response.ExcludedEntities);
            }

            return result;
        }

        /// <summary>
        /// Delete the entities
        /// </summary>
        /// <param name="list">List of identifiers of deleted entities</param>
        private async Task<DeleteEntitiesResponse> DeleteReferenceRecordsAsync(List<Guid> list)
        {
            // The ids carry no entity type, so the whole list is offered to every registered
            // collection and each one reports the ids it removed or refused.
            List<Guid> excludedItems = new List<Guid>();

            List<Guid> persistedItems = new List<Guid>();

            // An empty list returns an empty response; the two lists above are simply discarded.
            if (list.Count == 0)
            {
                return new DeleteEntitiesResponse();
            }

            // Merging rule: an id deleted by any collection counts as persisted and is removed
            // from the excluded list, while an id is excluded only if no collection has deleted it
            // so far. For example, if collection A excludes id X and collection B later deletes
            // it, X ends up only in persistedItems. An id deleted by two collections is added to
            // persistedItems twice.
            foreach (var collection in this._syncReferenceCollections)
            {
                var result = await collection.Value.RemoveListOfEntitiesAsync(list);

                var excludedIds = result.ExcludedEntities;

                var persistedIds = result.DeletedEntities;

                persistedItems.AddRange(persistedIds);

                foreach (Guid uid in persistedIds)
                {
                    if (excludedItems.Contains(uid))
                        excludedItems.Remove(uid);
                }

                foreach (Guid uid in excludedIds)
                {
                    if (!excludedItems.Contains(uid) && !persistedItems.Contains(uid))
                        excludedItems.Add(uid);
                }
            }

            return new DeleteEntitiesResponse(persistedItems, excludedItems);
        }

        /// <summary>
        /// Method called by reflection from InsertReferenceRecordsAsync to add items to the collection of the specified type
        /// <para>Passes to this method the Type which collection will be loaded</para>
        /// </summary>
        /// <typeparam name="T">Type of the entity to add in the collection</typeparam>
        /// <param name="list">List of Entities to add in the collection</param>
        private Task<AddOrUpdateEntitiesResponse> AddToReferenceCollectionAsync<T>(IList list)
        {
            // The lookup uses typeof(T), so a parsed type with no registered collection throws
            // KeyNotFoundException, and a collection that does not implement ISyncable<T> becomes
            // null and fails on the next call.
            var collection = this._syncReferenceCollections[typeof(T)] as ISyncable<T>;

            return collection.AddListOfEntitiesAsync(list as List<T>);
        }

        /// <summary>
        /// Method called by reflection from UpdateReferenceRecordsAsync to update items in the collection of the specified type
        /// <para>Passes to this method the Type which collection will be loaded</para>
        /// </summary>
        /// <typeparam name="T">Type of the entity to update in the collection</typeparam>
        /// <param name="list">List of Entities to update in the collection</param>
        private Task<AddOrUpdateEntitiesResponse> UpdateInReferenceCollectionAsync<T>(IList list)
        {
            // Same lookup as AddToReferenceCollectionAsync; the list arrives as the List<T> built
            // in UpdateReferenceRecordsAsync, so the typed cast holds.
            var collection = this._syncReferenceCollections[typeof(T)] as ISyncable<T>;

            return collection.UpdateListOfEntitiesAsync(list as List<T>);
        }
    }
}
