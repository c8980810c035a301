using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Plugins.GpsStatus.Core;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// The queue of mobile operations (MOs) kept in the local store until the server confirms them.
    /// Every operation is stored Pending with the current GPS position; the upload sends the oldest
    /// pending ones first and the server's confirmation marks them Idle (or deletes the temporal
    /// ones).
    /// </summary>
    public class MobileOperationsList
    {
        #region Constants

        /// <summary>
        /// Used when the parameters hold no value for the batch size, the age and the count limits.
        /// </summary>
        private const int DefaultOperationsPerUpload = 100;
        private const int DefaultOperationsAntiquityDays = 7;
        private const int DefaultMaxOperations = 500;

        #endregion Constants

        #region Singleton

        public static MobileOperationsList Instance { get; } = new MobileOperationsList();

        private MobileOperationsList()
        {
        }

        #endregion Singleton

        #region Properties

        /// <summary>
        /// Resolved on every access, so the store registered at that moment is used.
        /// </summary>
        protected IOperationsResourceAccess Operations => Mvx.IoCProvider.Resolve<Store>().Operations;

        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory => Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>();

        protected IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory => Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllOperationTypes>>();

        #endregion Properties

        #region Add operations

        /// <summary>
        /// Queues the operation under a new id at its own timestamp.
        /// </summary>
        public Task AddOperationAsync(OperationTypeEnum type, IUploadable operation, bool forceUpload = true)
        {
            return AddOperationAsync(type, operation, Guid.NewGuid(), operation.Timestamp, forceUpload);
        }

        public Task AddOperationAsync(OperationTypeEnum type, IUploadable operation, Guid operationId)
        {
            return AddOperationAsync(type, operation, operationId, operation.Timestamp);
        }

        /// <summary>
        /// Stores the operation as Pending; with forceUpload (and a user logged in) an upload is
        /// started at once.
        /// </summary>
        public async Task AddOperationAsync(OperationTypeEnum type, IUploadable operation, Guid operationId, DateTime timeStamp, bool forceUpload = true)
        {
            await Operations.InsertAsync(ToMobileOperation(type, operation, operationId, timeStamp));

            if (forceUpload)
            {
                await ForceUploadAsync();
            }
        }

        /// <summary>
        /// Queues a batch in one insert, each operation under its own id (a new one when it has
        /// none) and at the given time, or at its own timestamp.
        /// </summary>
        public async Task AddListOfOperationsAsync(IEnumerable<KeyValuePair<OperationTypeEnum, UploadOperation>> operations, DateTime? timeStamp = null)
        {
            var mobileOperations = operations
                .Where(o => o.Value != null)
                .Select(o => ToMobileOperation(o.Key, o.Value, o.Value.Id == Guid.Empty ? Guid.NewGuid() : o.Value.Id, timeStamp ?? o.Value.Timestamp))
                .ToList();

            if (mobileOperations.Count == 0)
            {
                return;
            }

            await Operations.InsertAsync(mobileOperations);
            await ForceUploadAsync();
        }

        /// <summary>
        /// Records an application error; it never throws, so it can be called from any catch.
        /// </summary>
        public async Task AddApplicationErrorOperationAsync(Exception exception, bool forceUpload = true)
        {
            await AddErrorOperationAsync(exception, forceUpload);
        }

        /// <summary>
        /// Records a synchronization error without starting another upload.
        /// </summary>
        public async Task AddSyncErrorOperationAsync(Exception exception)
        {
            await AddErrorOperationAsync(exception, false);
        }

        /// <summary>
        /// Records a locker (Citibox) error: the error code goes in the details and its description
        /// in the information.
        /// </summary>
        public async Task AddCitiboxErrorOperationAsync(MobileOperationApplicationErrorModel errorModel, string code, string description)
        {
            try
            {
                var operation = new UploadOperation(errorModel, "")
                {
                    Details = code ?? "",
                    Information = description ?? ""
                };
                await AddOperationAsync(OperationTypeEnum.ApplicationError, operation, Guid.NewGuid(), operation.Timestamp);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(MobileOperationsList)}.{nameof(AddCitiboxErrorOperationAsync)}");
            }
        }

        /// <summary>
        /// Records a synchronization attempt with what each kind downloaded and what is still
        /// pending to upload.
        /// </summary>
        public async Task AddSyncOperationAsync(SyncResultsList syncResults, bool fullSync, bool autoSync, bool connectionError, bool forceUpload)
        {
            try
            {
                var model = new MobileOperationSynchronizationAttemptedModel
                {
                    FullSync = fullSync,
                    AutoSync = autoSync,
                    SyncSuccess = !connectionError && !syncResults.HasErrors,
                    DownloadedReferences = GetTransferedItems(syncResults, SyncTypeEnum.ReferenceData),
                    DownloadedServices = GetTransferedItems(syncResults, SyncTypeEnum.Services),
                    DownloadedMessages = GetTransferedItems(syncResults, SyncTypeEnum.Messages),
                    PendingUploadData = await Operations.CountAsync(OperationStateEnum.Pending)
                };
                var operation = new UploadOperation(model, "");
                await AddOperationAsync(OperationTypeEnum.SynchronizationAttempted, operation, Guid.NewGuid(), operation.Timestamp, forceUpload);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(MobileOperationsList)}.{nameof(AddSyncOperationAsync)}");
            }
        }

        /// <summary>
        /// Records a check of the device time against the server's.
        /// </summary>
        public async Task AddUpdatedTimeOperationAsync(DateTime previousTime, DateTime correctedTime, bool timeWasUpdated)
        {
            var model = new MobileOperationTimeUpdatedModel
            {
                PreviousTmTime = previousTime.ToString(),
                CorrectedTmTime = correctedTime.ToString(),
                TimeWasUpdated = timeWasUpdated
            };
            var operation = new UploadOperation(correctedTime, model);
            await AddOperationAsync(OperationTypeEnum.TimeUpdated, operation, Guid.NewGuid(), correctedTime, false);
        }

        #endregion Add operations

        #region Upload

        /// <summary>
        /// The oldest pending operations, at most the batch size of the parameters.
        /// </summary>
        public async Task<List<MobileOperation>> GetOperationsToSendAsync()
        {
            var batchSize = await ParametersManagerFactory.GetParamAsync(ParametersEnum.MaxNumberOfOperationsPerUpload, 0);
            return (await Operations.SelectToSendAsync(batchSize > 0 ? batchSize : DefaultOperationsPerUpload)).ToList();
        }

        /// <summary>
        /// Marks the operations the server processed as confirmed (temporal types are deleted).
        /// </summary>
        public async Task ConfirmUploadAsync(List<Guid> processedOperations)
        {
            if (processedOperations == null || processedOperations.Count == 0)
            {
                return;
            }

            var allOperationTypes = await AllOperationTypesFactory.LoadAndGetInstanceAsync();
            await Operations.ConfirmMobileOperationsAsync(processedOperations, allOperationTypes.OperationTypes);
        }

        #endregion Upload

        #region Queries

        public Task<int> GetOperationCountAsync(OperationStateEnum state)
        {
            return Operations.CountAsync(state);
        }

        public Task<MobileOperation> GetOperationAsync(Guid operationId)
        {
            return Operations.SelectAsync(operationId);
        }

        public async Task<List<MobileOperation>> GetViewableOperationsAsync(OperationStateEnum state)
        {
            return (await Operations.SelectViewableAsync(state)).ToList();
        }

        public async Task<List<MobileOperation>> GetViewableOperationsAsync(OperationTypeEnum type)
        {
            return (await Operations.SelectViewableAsync(type)).ToList();
        }

        public Task<DateTime> GetMaxOperationTimeAsync()
        {
            return Operations.GetMaxOperationTimeAsync();
        }

        /// <summary>
        /// Deletes the confirmed operations older than the antiquity parameter (days) and then the
        /// oldest confirmed ones over the maximum count; pending operations are kept.
        /// </summary>
        public async Task RemoveOldOperationsAsync()
        {
            var maxDaysOld = await ParametersManagerFactory.GetParamAsync(ParametersEnum.MobileOperationsAntiquity, 0);
            var maxOperations = await ParametersManagerFactory.GetParamAsync(ParametersEnum.MaxMobileOperations, 0);

            await Operations.DeleteOldOperationsAsync(DateTime.Now.GetCurrentDateTime(),
                                                      maxDaysOld > 0 ? maxDaysOld : DefaultOperationsAntiquityDays,
                                                      maxOperations > 0 ? maxOperations : DefaultMaxOperations);
        }

        #endregion Queries

        #region Private methods

        private static MobileOperation ToMobileOperation(OperationTypeEnum type, IUploadable operation, Guid operationId, DateTime timeStamp)
        {
            return new MobileOperation
            {
                ID = operationId,
                OperationType = type,
                Description = operation.GetOperationDescription() ?? "",
                GpsInformation = GetGpsInformation(),
                Parameters = operation.GetOperationParameters(),
                OperationTime = timeStamp,
                State = OperationStateEnum.Pending,
                Information = operation.Information ?? "",
                Detail = operation.Details ?? "",
                Volumes = operation.Volumes,
                AuxId = operation.AuxId ?? ""
            };
        }

        /// <summary>
        /// The last known position, or empty when no GPS manager is registered.
        /// </summary>
        private static string GetGpsInformation()
        {
            return Mvx.IoCProvider.TryResolve<IGpsManager>(out var gpsManager) ? gpsManager.GetCurrentGpsInfo() ?? "" : "";
        }

        private static int GetTransferedItems(SyncResultsList syncResults, SyncTypeEnum syncType)
        {
            return syncResults.TryGetValue(syncType, out var result) ? result.TransferedItems : 0;
        }

        private async Task AddErrorOperationAsync(Exception exception, bool forceUpload)
        {
            try
            {
                var model = new MobileOperationApplicationErrorModel
                {
                    Services = "",
                    Message = exception?.Message ?? "",
                    StackTrace = exception?.StackTrace ?? ""
                };
                var operation = new UploadOperation(model, "");
                await AddOperationAsync(OperationTypeEnum.ApplicationError, operation, Guid.NewGuid(), operation.Timestamp, forceUpload);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"{nameof(MobileOperationsList)}.{nameof(AddErrorOperationAsync)}");
            }
        }

        /// <summary>
        /// Starts an upload round when a user is logged in (the upload needs the user's
        /// credentials).
        /// </summary>
        private static async Task ForceUploadAsync()
        {
            if (Mvx.IoCProvider.TryResolve<ILoggedUser>(out var loggedUser) && loggedUser.UserLoggedIn)
            {
                (await Synchronization.Instance).ForceUpload();
            }
        }

        #endregion Private methods
    }
}
