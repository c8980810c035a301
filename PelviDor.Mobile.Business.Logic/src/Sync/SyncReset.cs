/*
 * Clears locally stored data for the categories flagged in a SyncTypeEnum value, so that they can
 * be downloaded again. For each of LastTraces, Services and ReferenceData set in the value,
 * ResetAsync first resets that category in SyncStateList and then empties its lists, which it gets
 * either as awaited singletons or from the MvvmCross container. ReferenceData ends with a nested
 * call for Services and LastTraces and then deletes the processed-item records. The one-argument
 * overload takes the user ID from the logged user, and every step is awaited before the next one
 * starts.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Anomalies;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Reference;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Interfaces.Operation;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// Clears the local data and sync state for each category flagged in syncType.
    /// </summary>
    public static class SyncReset
    {
        /// <summary>
        /// Resolved once and then cached in the static field for every later call.
        /// </summary>
        private static ILoggedUser _loggedUser;
        private static ILoggedUser LoggedUser
        { get { return _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>()); } }

        /// <summary>
        /// userID is only logged. Each flagged category resets its sync state first and then
        /// empties its local stores.
        /// </summary>
        public static async Task ResetAsync(SyncTypeEnum syncType, string userID)
        {
            // Entry and exit are logged around the whole reset; an exception from any step skips
            // LogExitAsync, because no try/finally is used.
            var logMethod = new MethodLog("Reset");
            await logMethod.LogEnterAsync($"SyncType: {syncType.ToString()}, UserId: {userID}");

            // Awaited once and shared by all three blocks; the nested call gets it again.
            var list = await SyncStateList.Instance;

            // HasFlag tests bits, so the blocks always run in the order LastTraces, Services,
            // ReferenceData, whatever the flag order. For example, ReferenceData | Services runs
            // the Services block and then the ReferenceData block, whose nested call clears
            // services a second time. A value with none of the three flags only logs.
            if (syncType.HasFlag(SyncTypeEnum.LastTraces))
            {
                await list.ResetSyncStateAsync(SyncTypeEnum.LastTraces);
                await (await MessagesList.Instance).RemoveAllEntitiesAsync();
                await (await StatisticsList.Instance).RemoveAllEntitiesAsync();
                // The resolved service must implement ISyncable. Otherwise the cast yields null
                // and the call throws.
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.VehiclesManagement.ISchedulesList>() as ISyncable).RemoveAllEntitiesAsync();
            }

            if (syncType.HasFlag(SyncTypeEnum.Services))
            {
                // Planned routes are deleted together with the service list; the route planner is
                // resolved from the container on each call.
                await list.ResetSyncStateAsync(SyncTypeEnum.Services);
                await (await AllServices.Instance).RemoveAllEntitiesAsync();
                await Mvx.IoCProvider.Resolve<IRoutePlannerService>().DeleteAllPlanRoutesAsync();                
            }
            // Reference data underpins services and traces, so resetting it also resets those
            // categories and removes every processed-item file.
            if (syncType.HasFlag(SyncTypeEnum.ReferenceData))
            {
                // The sync state is reset before the lists are emptied, so if a later removal
                // throws, this category's state is already reset while the remaining lists still
                // hold data.
                await list.ResetSyncStateAsync(SyncTypeEnum.ReferenceData);
                // Emptying the credentials list means SyncRequests builds requests with an empty
                // password until credentials are stored again.
                await RemoveAllEntitiesFromAsyncLoadable<ICredentialsList>();
                await RemoveAllEntitiesFromAsyncLoadable<IServiceCategoryList>();
                await (await ServiceTypeCategoryList.Instance).RemoveAllEntitiesAsync();
                await RemoveAllEntitiesFromAsyncLoadable<IUsualExpressionsManager>();
                await RemoveAllEntitiesFromAsyncLoadable<IParametersManager>();
                await RemoveAllEntitiesFromAsyncLoadable<IAllOperationTypes>();
                await RemoveAllEntitiesFromAsyncLoadable<IServiceReturnTypes>();
                await (await RegionalSettingsList.Instance).RemoveAllEntitiesAsync();
                await RemoveAllEntitiesFromAsyncLoadable<IProfileParametersList>();
                await RemoveAllEntitiesFromAsyncLoadable<IReceiverTypes>();
                await (await AllAssistants.Instance).RemoveAllEntitiesAsync();
                await (await AllInstructions.Instance).RemoveAllEntitiesAsync();
                await (await AllStepTypes.Instance).RemoveAllEntitiesAsync();
                await RemoveAllEntitiesFromAsyncLoadable<IAssistantsCaptureTypesList>();
                await RemoveAllEntitiesFromAsyncLoadable<IDeviceModelsConfigurationsList>();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.IPreClassifyServicesList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.VehiclesManagement.IServicesTypesList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.VehiclesManagement.IVehicleTypesList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.VehiclesManagement.IPlatformsList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStatesList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStateParametersList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStateParameterValuesList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.Reference.IPointCornersList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.Reference.IPointCornerStatesList>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<IAllServiceListsDefinitions>() as ISyncable).RemoveAllEntitiesAsync();
                await (Mvx.IoCProvider.Resolve<IAllServiceListConfigs>() as ISyncable).RemoveAllEntitiesAsync();

                // This passes the given user id on, so no logged-in user is required here.
                // Services and traces already reset above are cleared again.
                await ResetAsync(SyncTypeEnum.Services | SyncTypeEnum.LastTraces, userID);
                // Runs after the nested reset has finished, and only for ReferenceData; a plain
                // Services or LastTraces reset leaves the processed-item records in place.
                await SyncProcessedItems.DeleteAsync();
            }

            // When ReferenceData is flagged, the nested call logs its own enter and exit pair
            // inside this one.
            await logMethod.LogExitAsync();
        }

        /// <summary>
        /// Throws if no user is logged in, because User is dereferenced.
        /// </summary>
        public static Task ResetAsync(SyncTypeEnum syncType)
        { return ResetAsync(syncType, LoggedUser.User.UserID); }

        /// <summary>
        /// The loaded instance must implement ISyncable, or the cast gives null and
        /// RemoveAllEntitiesAsync throws.
        /// </summary>
        private static async Task RemoveAllEntitiesFromAsyncLoadable<T>()
            where T : Libraries.Interfaces.Common.IAsyncLoadable
        {
            // The factory for T is resolved on each call and the load is awaited, so the instance
            // is loaded before it is emptied.
            var list =  ( await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<T>>().LoadAndGetInstanceAsync() as ISyncable);
            await list.RemoveAllEntitiesAsync();
        }
    }
}
