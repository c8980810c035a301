/*
 * Downloads the services for the device and applies them to the local service collection in a
 * fixed order: deletions, then insertions, then updates. GetResponseAsync reads two configuration
 * flags to decide whether unassigned services are also requested, then calls the remote store.
 * ProcessResponseAsync filters the new and updated lists against snapshots that were already
 * processed. It then persists each group through the shared AllServices instance and records each
 * persisted insert or update under the response's new snapshot UID. Updates apply only to services
 * AllServices already holds, and pending local edits are merged onto them before saving. The
 * persistence counts gathered along the way decide whether a SyncPersistenceException is thrown
 * after the collection is reordered and the change notification is published.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Remote;
using MvvmCross;
using JalvaNex.Plugins.Notification;
using System;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public class SyncLogicServices : SyncLogic
    {
        /// <summary>
        /// A single converter instance turns each incoming ServiceDetails into a ServiceEntity, for
        /// both inserts and updates.
        /// </summary>
        private readonly ServiceDetailsTypeConverter _servDetailsParser;
        /// <summary>
        /// Both dependencies are resolved from the IoC container on every property access and are
        /// not cached.
        /// </summary>
        protected IPushNotificationsBuilderService NotificationsBuilderService => Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();
        protected IAsyncLoadableFactory<Operation.IAllServiceLocalChanges> ServicesLocalChangesFactory => Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<Operation.IAllServiceLocalChanges>>();

        public SyncLogicServices(SyncState state, IRemoteStore serv) : base(state, serv)
        {
            Type = SyncTypeEnum.Services;
            _servDetailsParser = new ServiceDetailsTypeConverter();
        }
        protected override async Task<SyncResponseBaseClass> GetResponseAsync<T>(T request)
        {
            //Basic initialization
            MethodLog logMethod = new MethodLog("SyncServices GetResponse");
            await logMethod.LogEnterAsync();

            var devDetails = request as DeviceDetails;

            //Datos para definir que servicios queremos obtener
            //Si almenos uno de los dos es true hay que pedir los servicios del reparto
            //Si los dos son false hay que pedir sólo los asignados de ese día
            ConfigurationBoolean deliveriesConf = (ConfigurationBoolean)await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.DeliveryEnabled);
            ConfigurationBoolean phoneRoutesConf = (ConfigurationBoolean)await GeneralConfiguration.GetConfigurationAsync(ConfigurationTypeEnum.RouteByPhone);

            devDetails.GetUnassignedServices = deliveriesConf.GetValue() || phoneRoutesConf.GetValue();

            //Requesting...
            CurrentStep = 2;
            await logMethod.LogPointAsync($"UserId: {devDetails.UserID}, DeviceId: {devDetails.DeviceID}, FranchiseId: {devDetails.FranchiseID}, Snapshot: {devDetails.LastSnapshotID.ToString()}");

            await logMethod.LogPointAsync("Getting services from remote store");
            // The response is returned without inspection; all filtering and persistence happen
            // later in ProcessResponseAsync.
            var response = await Service.GetAssignedServicesAsync(devDetails);

            await logMethod.LogExitAsync();
            return response;
        }

        protected override async Task ProcessResponseAsync(SyncResponseBaseClass response)
        {
            //Basic initialization
            MethodLog logMethod = new MethodLog("SyncServices ProcessResponse");
            await logMethod.LogEnterAsync();

            var servicesResponse = response as AssignedServicesResponse;

            //Reconcile all snapshots
            await logMethod.LogPointAsync("Reconciling snapshots (new services)");
            // ReconcileSnapshotsAsync returns the subset still to apply. From here on, inserts and
            // updates use the reconciled lists, and the raw counts go only into the exception
            // parameters. Deleted services are not reconciled and are used as received.
            var newServices = await SyncProcessedItems.ReconcileSnapshotsAsync(servicesResponse.NewServices);
            await logMethod.LogPointAsync("Reconciling snapshots (updated services)");
            var updatedServices = await SyncProcessedItems.ReconcileSnapshotsAsync(servicesResponse.UpdatedServices);

            //Create exception params in case the sync process fails
            SyncPersistenceExceptionParams syncExParam = new SyncPersistenceExceptionParams
            {
                SyncDeletes = servicesResponse.DeletedServices.Count,
                SyncInserts = servicesResponse.NewServices.Count,
                SyncUpdates = servicesResponse.UpdatedServices.Count,
                ReconciledInserts = newServices.Count,
                ReconciledUpdates = updatedServices.Count
            };

            //Process services
            bool hasUpdates = servicesResponse.DeletedServices.Count > 0 || newServices.Count > 0 || updatedServices.Count > 0;
            // Deletions count from the raw list, but inserts and updates count from the reconciled
            // lists. A response with no deletes, whose new and updated services were all processed
            // already, skips persistence, reordering and the notification.
            await logMethod.LogPointAsync($"Updates exist: {hasUpdates}");
            if (hasUpdates)
            {
                // CurrentStep moves to 3, 4 and 5 before the delete, insert and update phases, so
                // its value shows which phase was last entered.
                await logMethod.LogPointAsync($"Nº Deletes: {servicesResponse.DeletedServices.Count}, Nº Inserts: {newServices.Count}, Nº Updates: {updatedServices.Count}");

                //Delete services
                CurrentStep = 3;
                await logMethod.LogPointAsync("Deleting services");
                // Each phase copies its persisted and excluded results into syncExParam, so a
                // later failure report carries every count.
                DeleteEntitiesResponse deleteResponse = await DeleteServicesAsync(servicesResponse.DeletedServices);
                syncExParam.PersistedDeletes = deleteResponse.DeletedEntities;
                syncExParam.ExcludedDeletes = deleteResponse.ExcludedEntities;

                //Insert services
                CurrentStep = 4;
                await logMethod.LogPointAsync("Inserting services");
                AddOrUpdateEntitiesResponse insertResponse = await InsertServicesAsync(newServices);
                syncExParam.PersistedInserts = insertResponse.ChangedEntities;
                syncExParam.ExcludedInserts = insertResponse.ExcludedEntities;
                // Only inserts that were actually persisted are recorded under the new snapshot
                // UID; excluded ones are not marked as processed.
                await UpdateProcessedItemsAsync(response.NewSnapshotUID, syncExParam.PersistedInserts);

                //Update services
                CurrentStep = 5;
                await logMethod.LogPointAsync("Updating services");
                AddOrUpdateEntitiesResponse updateResponse = await UpdateServicesAsync(updatedServices);
                syncExParam.PersistedUpdates = updateResponse.ChangedEntities;
                syncExParam.ExcludedUpdates = updateResponse.ExcludedEntities;
                await UpdateProcessedItemsAsync(response.NewSnapshotUID, syncExParam.PersistedUpdates);

                //Make sure services order is still the same for 
                AllServices allServices = await AllServices.Instance;
                // Reordering is skipped when the only changes were deletions.
                if (newServices.Count > 0 || updatedServices.Count > 0)
                {
                    await ServicesOrderManager.ReorderAsync(allServices.Services.Values);
                }

                //Publish notification
                await NotificationService.DelayedPublishAsync(
                    new NotificationServicesChangedMessage(this), "DEFAULT", true);

                //If it has persist errors it must throw an exception
                if (syncExParam.MustCreateException())
                {
                    // The change notification above is published before this check, so it still
                    // goes out when the exception is thrown.
                    await logMethod.LogPointAsync("Persistence error detected");
                    throw new SyncPersistenceException("Services", syncExParam);
                }

                // These run only when there were no persistence errors: the unread counter is
                // refreshed, and AllServices re-syncs using the keys of the persisted inserts.
                await NotificationsBuilderService.UpdateServicesUnreadCounterAsync();
                await allServices.ReSyncCollectionAsync(syncExParam.PersistedInserts.Keys.ToList());
            }

            await logMethod.LogExitAsync();
        }

        /// <summary>
        /// Builds update entities only from services AllServices already contains, merging in any
        /// pending local change. It returns the changed entities together with the excluded UIDs
        /// from both its own filter and the store.
        /// </summary>
        private async Task<AddOrUpdateEntitiesResponse> UpdateServicesAsync(List<ServiceDetails> list)
        {
            var excludedItems = new List<Guid>();

            List<ServiceEntity> servicesToUpdate = new List<ServiceEntity>();
            AllServices allServices = await AllServices.Instance;
            Operation.IAllServiceLocalChanges servicesLocalChanges = await ServicesLocalChangesFactory.LoadAndGetInstanceAsync();
            foreach (var serv in list)
            {
                //Only update if service is being shown in the app's UI
                if (allServices.Contains(serv.Number))
                {
                    var service = _servDetailsParser.Parse(serv);

                    //If it is a new or updated service, it is necessary to check pending changes
                    if (servicesLocalChanges.ChangeExists(service.Number))
                    {
                        // The server's messenger ID is captured before MorphChanges replaces the
                        // entity with the locally changed one.
                        string origMessengerChange = service.UpToDateMessengerID;
                        ServiceLocalChange change = servicesLocalChanges.GetChange(service.Number);

                        service = servicesLocalChanges.MorphChanges(service);

                        // If the local change altered the messenger and the server value is not
                        // "00000", the server value wins. For example, server "12345" and local
                        // "67890" save as "12345", and ChangeServiceMessengerAsync is called with
                        // "12345".
                        if (change.ServiceMessengerChanged() && origMessengerChange != "00000")
                        {
                            service.UpToDateMessengerID = origMessengerChange;
                            await servicesLocalChanges.ChangeServiceMessengerAsync(service.Number, origMessengerChange, await AllServices.Instance);
                        }
                    }

                    // Update service
                    servicesToUpdate.Add(service);
                }
                else
                {
                    // Services not held by AllServices are not updated; their RecordUID is
                    // reported as excluded.
                    excludedItems.Add(serv.RecordUID);
                }
            }

            var updResponse = await allServices.UpdateListOfEntitiesAsync(servicesToUpdate);
            // Excluded UIDs from the filter above come first, followed by those the store
            // rejected.
            excludedItems.AddRange(updResponse.ExcludedEntities);

            return new AddOrUpdateEntitiesResponse(updResponse.ChangedEntities, excludedItems);
        }

        /// <summary>
        /// Converts every reconciled new service and adds them in one batch. With an empty list, no
        /// store call is made and an empty response is returned.
        /// </summary>
        private async Task<AddOrUpdateEntitiesResponse> InsertServicesAsync(List<ServiceDetails> list)
        {
            List<ServiceEntity> listOfServices = new List<ServiceEntity>();

            foreach (var serv in list)
            {
                var service = _servDetailsParser.Parse(serv);

                listOfServices.Add(service);
            }

            //Only do something if it has any new services to insert
            AddOrUpdateEntitiesResponse addResponse = new AddOrUpdateEntitiesResponse();
            if (listOfServices.Count > 0)
            {
                addResponse = await (await AllServices.Instance).AddListOfEntitiesAsync(listOfServices);
            }

            return addResponse;
        }

        /// <summary>
        /// Removes the given record UIDs in one call; an empty list returns an empty
        /// DeleteEntitiesResponse without touching AllServices.
        /// </summary>
        private async Task<DeleteEntitiesResponse> DeleteServicesAsync(List<Guid> list)
        {
            //Only do something if it has any new services to delete
            if (list.Count > 0)
            {
                return await (await AllServices.Instance).RemoveListOfEntitiesAsync(list);
            }

            return new DeleteEntitiesResponse();
        }
    }
}
