/*
 * Coordinates the app's background data exchange with the remote store and a set of on-demand
 * server calls. Timer ticks, push notifications and forced calls each queue a request through
 * StartBackgroundSynchronizationAsync. That method serializes worker creation, drops requests that
 * a priority request has superseded, waits for any running worker and then starts SyncWorkerAsync.
 * Each worker round downloads date, reference data, services and messages in that order, then
 * uploads pending mobile operations and files unless the download hit a connection error. The
 * single instance comes from Instance, which runs LoadAsync before StartAsync can be used;
 * StopAsync queues a priority upload, stops the orchestrator and cancels the worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using PelviDor.Mobile.Resources.Remote;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using MvvmCross.Logging;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public class Synchronization : IAsyncLoadable
    {
        #region Fields

        /// <summary>
        /// Cap for the retries counter in UploadOperationsAsync, which only grows when the server
        /// confirms zero operations: with 0 at the first call, replies confirming nothing raise it
        /// to 1, 2, 3 and then 4, and the fourth such reply stops the recursion.
        /// </summary>
        private const int MaxConsecutiveUploads = 3;

        /// <summary>
        /// Obtained in LoadAsync and null before it, so StartAsync, StopAsync and every background
        /// sync need the instance to have been loaded first.
        /// </summary>
        private SyncOrchestrator _syncOrchestrator;
        /// <summary>
        /// Resolves the service URL from the last download outcome through GetServiceUrlAsync, so
        /// the address used can differ after a failed download.
        /// </summary>
        private ServerAddress _serverAddress;
        private IRemoteStore _remoteStore;
        /// <summary>
        /// The running worker; IsSyncing and WaitForSyncTaskAsync read it, and it is only replaced
        /// while _syncTaskCreationSemaphore is held.
        /// </summary>
        private Task _syncTask;
        /// <summary>
        /// Binary semaphore that makes the check, wait and start sequence in
        /// StartBackgroundSynchronizationAsync run for one caller at a time.
        /// </summary>
        private SemaphoreSlim _syncTaskCreationSemaphore;
        /// <summary>
        /// Source for the current worker's token; a new one is created per worker, and
        /// CancelSyncTask cancels whichever one is current.
        /// </summary>
        private CancellationTokenSource _syncCancellationToken;
        /// <summary>
        /// Binary semaphore guarding _syncRequests; each helper that reads or changes the
        /// dictionary takes it first.
        /// </summary>
        private SemaphoreSlim _syncRequestsSemaphore;
        
        /// <summary>
        /// Reset to Unknown at the start of every worker round and set after downloads; it selects
        /// the server address and decides whether uploads run in that round.
        /// </summary>
        private SyncResultEnum _lastDownloadResult = SyncResultEnum.Unknown;

        // IoC objects
        private IDevice _device;
        private IGpsManager _gpsManager;
        private IAppInfo _appInfo;
        private INotificationService _notificationService;
        private IStorageManager _storageManager;
        private ILoggedUser _loggedUser;
        private IGeneralConfiguration _generalConfiguration;
        private IAsyncLoadableFactory<IParametersManager> _parametersManagerFactory;
        private IAsyncLoadableFactory<ICredentialsList> _credentialsListFactory;

        #endregion

        #region Events

        /// <summary>
        /// Nito AsyncLazy runs the factory once, on first await, and every awaiter receives the
        /// same loaded instance; the private constructor leaves this as the only way to create one.
        /// </summary>
        public static readonly AsyncLazy<Synchronization> Instance = new AsyncLazy<Synchronization>(async () =>
        {
            var instance = new Synchronization();
            await instance.LoadAsync();

			return instance;
        });

        #endregion

        #region Properties

        protected SyncLogicMessages Messages { get; set; }

        public SyncLogicReference Reference { get; private set; }

        protected SyncLogicServices Services { get; set; }

        /// <summary>
        /// Flag combination used by ForceSync; unlike DownloadSync it includes Upload.
        /// </summary>
        protected SyncTypeEnum FullSync => SyncTypeEnum.Reference | SyncTypeEnum.Services | SyncTypeEnum.Messages | SyncTypeEnum.Upload;

        /// <summary>
        /// Static and starting at Complete; the worker moves it through Downloading or Uploading
        /// and then to Complete or Error after each phase, or to Error when a round throws.
        /// </summary>
        public static SyncStateEnum LastSyncState { get; private set; } = SyncStateEnum.Complete;

        /// <summary>
        /// Download-only combination, used for timer-driven syncs and for clearing satisfied
        /// download requests after a clean download.
        /// </summary>
        protected SyncTypeEnum DownloadSync =>  SyncTypeEnum.Reference | SyncTypeEnum.Services | SyncTypeEnum.Messages;

        /// <summary>
        /// A worker task that has finished, faulted or been cancelled counts as completed, so this
        /// is true only while one is actually running.
        /// </summary>
        public bool IsSyncing => _syncTask != null && !_syncTask.IsCompleted;

        #region IoC

        /// <summary>
        /// Resolved on every access, unlike the IoC properties below, which resolve once and cache
        /// the result in their backing field.
        /// </summary>
        protected IMvxLog Tracer => Mvx.IoCProvider.Resolve<IMvxLog>();

        protected IAppInfo AppInfo 
            => _appInfo ?? (_appInfo = Mvx.IoCProvider.Resolve<IAppInfo>());

        protected ILoggedUser LoggedUser
            => _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());

        protected IStorageManager StorageManager
            => _storageManager ??
            (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        protected IDevice Device
            => _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());

        protected INotificationService NotificationService
            => _notificationService ?? (_notificationService = Mvx.IoCProvider.Resolve<INotificationService>());

        protected IConfigurationServiceLoader ConfigurationServiceLoader { get; }

        protected IGeneralConfiguration GeneralConfiguration
            => _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>());

        protected IGpsManager GpsManager
            => _gpsManager ?? (_gpsManager = Mvx.IoCProvider.Resolve<IGpsManager>());

        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory
            => _parametersManagerFactory ?? (_parametersManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>());

        protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory 
            => _credentialsListFactory ?? (_credentialsListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<ICredentialsList>>());

        /// <summary>
        /// Queue of pending sync requests, keyed by request id, holding the requested type and the
        /// time it was queued; a request still present may start a worker, and removal means a
        /// later round served it or a priority request cleared it.
        /// </summary>
        Dictionary<Guid, Tuple<SyncTypeEnum, DateTime>> _syncRequests = new Dictionary<Guid, Tuple<SyncTypeEnum, DateTime>>();

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Private so that only Instance creates the object; both semaphores start with one free
        /// slot and act as mutexes.
        /// </summary>
        private Synchronization()
        {
            ConfigurationServiceLoader = Mvx.IoCProvider.Resolve<IConfigurationServiceLoader>();
            _serverAddress = new ServerAddress(GeneralConfiguration);

            _remoteStore = Mvx.IoCProvider.Resolve<IRemoteStore>();

            _syncTaskCreationSemaphore = new SemaphoreSlim(1, 1);
            _syncRequestsSemaphore = new SemaphoreSlim(1, 1);
        }

        #endregion

        #region Public Methods

        #region Initialization

        /// <summary>
        /// Registers the three synced entity types by type name, then builds the messages,
        /// reference and services logic objects, each with its own saved sync state and the shared
        /// remote store.
        /// </summary>
        public async Task LoadAsync()
        {
            _syncOrchestrator = await SyncOrchestrator.GetInstanceAsync();

            SyncEntityInfoList.Instance.Add(typeof(ServiceDetails).Name, new SyncEntityInfo(typeof(ServiceDetails)));
            SyncEntityInfoList.Instance.Add(typeof(UserMessage).Name, new SyncEntityInfo(typeof(UserMessage)));
            SyncEntityInfoList.Instance.Add(typeof(ReferenceRecord).Name, new SyncEntityInfo(typeof(ReferenceRecord)));

            var syncStateList = await SyncStateList.Instance;

            Messages = new SyncLogicMessages(syncStateList[SyncTypeEnum.Messages], _remoteStore);
            Reference = await SyncLogicReference.GetNewInstanceAsync(syncStateList[SyncTypeEnum.Reference], _remoteStore);
            Services = new SyncLogicServices(syncStateList[SyncTypeEnum.Services], _remoteStore);
        }
        #endregion

        #region Synchronization Start/Stop

        /// <summary>
        /// The request queue is emptied before orchestration starts, so requests left over from an
        /// earlier run cannot start a worker; OnTimerCall becomes the orchestrator's callback.
        /// </summary>
        public async Task StartAsync()
        {
            await InitializeRequestsAsync();
            _syncOrchestrator.StartOrchestration(OnTimerCall);
        }
        
        /// <summary>
        /// context records which step was running so that the single catch can log where the
        /// failure occurred; failures are logged, not rethrown.
        /// </summary>
        public async Task StopAsync(bool waitForPendingSync = true)
        {
            string context = "ForceUpload";

            try
            {
                // Queued on the thread pool and not awaited; StartBackgroundSynchronizationAsync
                // returns early once the orchestrator reports it is not started, so this upload
                // depends on when that check runs relative to StopOrchestration.
                InternalForceUpload(true);

                context = "SyncOrchestrator.StopOrchestration";

                _syncOrchestrator.StopOrchestration();

                context = "CancelSyncTask";

                CancelSyncTask();

                // With false, the method returns right after requesting cancellation, without
                // waiting for the worker to notice it.
                if (waitForPendingSync)
                {
                    context = "WaitForSyncTask";

                    await WaitForSyncTaskAsync().ConfigureAwait(false);
                }

            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, $"Synchronization.StopAsync: {context}");
            }
        }
        #endregion

        #region Forced Synchronization

        /// <summary>
        /// Fire-and-forget priority sync of every type, marked as not automatic; being priority, it
        /// clears queued requests and cancels the running worker before queuing itself.
        /// </summary>
        public void ForceSync()
        {
            Task.Run(() => StartBackgroundSynchronizationAsync(FullSync, false, true));
        }

        /// <summary>
        /// When called, triggers an immediate upload synchronization.
        /// </summary>
        public void ForceUpload()
        {
            InternalForceUpload();
        }

        /// <summary>
        /// Only StopAsync passes true; ForceUpload queues a normal upload, which waits behind any
        /// running worker instead of cancelling it.
        /// </summary>
        private void InternalForceUpload(bool isPriorityUpload = false)
        {
            Task.Run(() => StartBackgroundSynchronizationAsync(SyncTypeEnum.Upload, true, isPriorityUpload));
        }

        #endregion

        #region Push Notifications

        /// <summary>
        /// Returns without work when the new ID equals the stored one and the device is already
        /// registered; otherwise it stores the ID, clears the registered flag and tries to send at
        /// once, and a failed send leaves the flag false so the next download round retries it.
        /// </summary>
        public async Task RegisterForPushAsync(string newRegistrationID)
        {
            string currentRegistrationID = (await GetConfigServiceAsync()).GetPushRegistrationID();
            bool isRegistered = (await GetConfigServiceAsync()).GetIsRegisteredForPush();
            var sb = new StringBuilder("");

            sb.AppendLine("Synchronization.RegisterForPushAsync:");
            sb.AppendLine("    New RegistrationID: " + newRegistrationID);
            sb.AppendLine("    Current RegistrationID: " + currentRegistrationID);
            sb.AppendLine(string.Format("    IsRegistered: {0}", isRegistered));

            await LoggingManager.Instance.LogPushInfoAsync(sb.ToString());

            if ((newRegistrationID == currentRegistrationID) && isRegistered)
                return;

            await (await GetConfigServiceAsync()).SetPushRegistrationIDAsync(newRegistrationID);
            await (await GetConfigServiceAsync()).SetIsRegisteredForPushAsync(false);

            await SendPushRegistrationIDAsync();
        }

        #endregion

        #region Sync Methods

        /// <summary>
        /// Reads the server time, moves the device clock to it when the gap exceeds the
        /// MaxMarginUpdateTime parameter, and then records an updated-time mobile operation
        /// according to GenerateUpdatedTimeMOs. If the server call fails and returnOnErrors is
        /// false, serverDate stays null, the margin is 0, the else branch sets Success and the
        /// mobile operation step still runs; ProcessDownloadsAsync calls it that way.
        /// </summary>
        public async Task<SyncResultEnum> SynchronizeDateAsync(string franchiseId, string userName, string password, bool returnOnErrors = false)
        {
            string currentStep = "0";

            MethodLog logMethod = new MethodLog("SynchronizeDateAsync");

            // The URL is refreshed on every call because it depends on _lastDownloadResult.
            _remoteStore.ServiceUrl = await GetServiceUrlAsync();
            await logMethod.LogEnterAsync("InternetURL: " + _remoteStore.ServiceUrl);
            await logMethod.LogPointAsync($"Return on errors: {returnOnErrors}");

            SyncStateList syncStateList = await SyncStateList.Instance;

            DateTime? serverDate = null;
            SyncResultEnum result = SyncResultEnum.Unknown;

            try
            {
                currentStep = "1";
                
                await logMethod.LogPointAsync("Obtaining server date: UserId: " + LoggedUser.User.UserID + ", FranchiseId: " + LoggedUser.User.StoreID);
                var request = SyncRequests.Instance.GetRequest<ServerDateRequest>(userName, password);
                request.FranchiseID = franchiseId;
                var dateTime = await _remoteStore.GetServerDateAsync(request);
                serverDate = dateTime;
            }
            catch (Exception ex)
            {
                result = SyncResultEnum.ConnectionError;

                string errorMessage = $"Date Sync Error: Exception ({ex.Message}); Context ({currentStep})";

                // Date errors are stored as the last message of the Services sync state, which has
                // no separate entry for the date.
                syncStateList[SyncTypeEnum.Services].LastSyncMessage = errorMessage;

                await MobileOperationsList.Instance.AddSyncErrorOperationAsync(ex);

                if (returnOnErrors)
                {
                    await logMethod.LogExitAsync(errorMessage);
                    return result;
                }
            }

            // previousDate is the device time before any correction; it is logged and stored with
            // the corrected time in the updated-time operation.
            DateTime previousDate = DateTime.Now.GetCurrentDateTime();
            bool didUpdateTime = false;

            int maxMargin = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.MaxMarginUpdateTime);
            // Gap in seconds in either direction: server 12:00:00 and device 11:58:30 give 90, so
            // with MaxMargin 60 the clock is corrected; without a server date the gap is 0 and
            // nothing changes.
            double currentMargin = serverDate.HasValue ? Math.Abs(serverDate.Value.Subtract(previousDate).TotalSeconds) : 0;

            StringBuilder logData = new StringBuilder($"Device date: {previousDate}");
            logData.AppendLine($"Server date: {(serverDate.HasValue ? serverDate.Value.ToString() : "Unable to get the server date")}");
            logData.AppendLine("Margins:");
            logData.AppendLine($"    MaxMargin: {maxMargin}");
            logData.AppendLine($"    CurrentMargin: {currentMargin}");
            logData.AppendLine($"    Must update date: {currentMargin > maxMargin}");

            await logMethod.LogPointAsync(logData.ToString());

            // The comparison is strict, so a gap exactly equal to the margin leaves the clock as
            // it is.
            if (serverDate.HasValue && currentMargin > maxMargin)
            {
                try
                {
                    await logMethod.LogPointAsync($"Setting the current datetime and offset");
                    DateTimeExtensions.SetCurrentDateTime(serverDate.Value);
                    await logMethod.LogPointAsync($"Updated device date: {DateTime.Now.GetCurrentDateTime()}");

                    didUpdateTime = true;
                    result = SyncResultEnum.Success;
                }
                catch (Exception ex)
                {
                    // A failed clock update leaves result Unknown and didUpdateTime false, so the
                    // mobile operation step treats it as no correction.
                    await logMethod.LogErrorAsync(ex);

                    syncStateList[SyncTypeEnum.Services].LastSyncMessage = $"Date Sync Error: Exception ({ex.Message}); Context ({currentStep})";

                    await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(ex);
                }
            }
            else
                result = SyncResultEnum.Success;

            // Maps the parameter's string code to the enum value through attribute codes; an
            // unmatched code makes the dictionary indexer throw KeyNotFoundException, which
            // nothing in this method catches.
            var enumDictionary = UpdatedTimeMOsGenerationEnum.Always.GetAttributeCodeKeyDictionary();

            var strMoGeneration = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.GenerateUpdatedTimeMOs);

            UpdatedTimeMOsGenerationEnum moGeneration = (UpdatedTimeMOsGenerationEnum)enumDictionary[strMoGeneration];

            await logMethod.LogPointAsync($"Must generate MO: {moGeneration.ToString()}");

            // Always records an operation on every call; the other three always record one when
            // the clock was corrected, and otherwise only the first two may record one, once
            // enough time has passed since the last recorded check.
            switch (moGeneration)
            {
                case UpdatedTimeMOsGenerationEnum.Always:
                    {
                        var mobileOperationsList = MobileOperationsList.Instance;

                        await mobileOperationsList.AddUpdatedTimeOperationAsync(previousDate, DateTime.Now.GetCurrentDateTime(), didUpdateTime);
                        await (await GetConfigServiceAsync()).SetLastTimeCheckAsync(DateTime.Now.GetCurrentDateTime());
                    }
                    break;

                case UpdatedTimeMOsGenerationEnum.NeverOnSyncOrErrorOrMinuteCheck:
                case UpdatedTimeMOsGenerationEnum.AutomaticCheckingWithErrors:
                case UpdatedTimeMOsGenerationEnum.MinuteCheckingNever:
                    {
                        bool mustGenerateMO = didUpdateTime;

                        if (!didUpdateTime && (moGeneration != UpdatedTimeMOsGenerationEnum.MinuteCheckingNever))
                        {
                            // Example: with NeverOnSyncOrErrorOrMinuteCheck the threshold is 60
                            // minutes, so a last check at 10:00 and a current time of 11:30 give
                            // 90 > 60 and an operation is recorded; AutomaticCheckingWithErrors
                            // waits 1440 minutes instead.
                            int minutesCheck = (moGeneration == UpdatedTimeMOsGenerationEnum.NeverOnSyncOrErrorOrMinuteCheck) ? 60 : 1440;

                            DateTime lastTimeCheck = await (await GetConfigServiceAsync()).GetLastTimeCheckAsync();

                            mustGenerateMO = DateTime.Now.GetCurrentDateTime().Subtract(lastTimeCheck).TotalMinutes > minutesCheck;
                        }

                        if (mustGenerateMO)
                        {
                            var mobileOperationsList = MobileOperationsList.Instance;

                            await mobileOperationsList.AddUpdatedTimeOperationAsync(previousDate, DateTime.Now.GetCurrentDateTime(), didUpdateTime);
                            // Saving the check time restarts the 60 or 1440 minute interval.
                            await (await GetConfigServiceAsync()).SetLastTimeCheckAsync(DateTime.Now.GetCurrentDateTime());
                        }
                    }
                    break;
            }
            await logMethod.LogExitAsync(result.ToString());
            return result;
        }

        /// <summary>
        /// Sets the URL from the last download result, then passes the request and resetTables to
        /// the reference logic unchanged.
        /// </summary>
        public async Task<SyncResult> SynchronizeReferenceAsync(ReferenceDataRequest request, bool resetTables)
        {
            _remoteStore.ServiceUrl = await GetServiceUrlAsync();
            return await Reference.SynchronizeAsync(request, resetTables);
        }

        public async Task<SyncResult> SynchronizeServicesAsync()
        {
            // Each call gets a fresh SessionID on a request built by SyncRequests.
            var request = await SyncRequests.Instance.GetRequestAsync<DeviceDetails>();
            request.SessionID = Guid.NewGuid();
            return await Services.SynchronizeAsync(request);
        }

        /// <summary>
        /// Any failure is logged, recorded as an application error operation and rethrown; on
        /// success the server response replaces the empty one created first.
        /// </summary>
        public async Task<ValidateLoginResponse> ValidateLoginAsync(string userName, string password)
        {
            var response = new ValidateLoginResponse();

            _remoteStore.ServiceUrl = await GetServiceUrlAsync();
            var logmethod = new MethodLog("ValidateLogin");
            await logmethod.LogEnterAsync($"InternetURL: {_remoteStore.ServiceUrl}");
            try
            {
                // The device id fills both DeviceID and ESN.
                var request = new ValidateLoginRequest
                {
                    DeviceID = Device.DeviceId,
                    ESN = Device.DeviceId,
                    Password = password,
                    UserName = userName
                };

                response = await _remoteStore.ValidateUserLoginAsync(request, AppInfo.GetAppVersionAsInt(), (int)AppInfo.Platform);
            }
            catch (Exception ex)
            {
                await logmethod.LogErrorAsync(ex);

                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(ex);

                throw;
            }

            await logmethod.LogExitAsync();

            return response;
        }

        /// <summary>
        /// Always returns a service together with a status: a placeholder with an empty Number when
        /// nothing was found or a call failed, or the converted server record flagged
        /// IsObtainedOnline. A reply without a number still reports Success, WebException reports
        /// ConnectionError and any other exception reports Unknown.
        /// </summary>
        public async Task<Tuple<ServiceEntity, SyncResultEnum>> GetServiceAsync(string serviceNumber)
        {
            var service = new ServiceEntity() { Number = "" };
            var result = new Tuple<ServiceEntity, SyncResultEnum>(service, SyncResultEnum.Unknown);
            try
            {
                var request = await SyncRequests.Instance.GetServiceInfoRequestAsync(serviceNumber);
                var response = await _remoteStore.GetServiceInfoAsync(request);
                if (!string.IsNullOrEmpty(response.Service.Number))
                {
                    var converter = new ServiceDetailsTypeConverter();
                    service = converter.Parse(response.Service);
                    service.IsObtainedOnline = true;
                }
                result = new Tuple<ServiceEntity, SyncResultEnum>(service, SyncResultEnum.Success);
            }

            catch (WebException webEx)
            {
                result = new Tuple<ServiceEntity, SyncResultEnum>(service, SyncResultEnum.ConnectionError);
                await LoggingManager.Instance.ErrorAsync(webEx);
            }

            catch (Exception ex)
            {
                result = new Tuple<ServiceEntity, SyncResultEnum>(service, SyncResultEnum.Unknown);
                await LoggingManager.Instance.ErrorAsync(ex, "Unhandled exception when getting service info (GetServiceAsync)");
            }

            return result;
        }

        /// <summary>
        /// The list is empty on failure; WebException gives ConnectionError, while any other
        /// exception is logged and leaves the status Unknown.
        /// </summary>
        public async Task<Tuple<List<GpsInfo>, SyncResultEnum>> GetFrachiseGpsInfoAsync()
        {
            List<GpsInfo> gpsInfoList = new List<GpsInfo>();
            SyncResultEnum syncResult = SyncResultEnum.Unknown;
            try
            {
                var request = await SyncRequests.Instance.GetFranchiseGpsInfoRequestAsync();
                var response = await _remoteStore.GetFranchiseGpsInfoAsync(request);

                gpsInfoList.AddRange(response.UsersGps);
                syncResult = SyncResultEnum.Success;
            }

            catch (WebException webEx)
            {
                syncResult = SyncResultEnum.ConnectionError;
                await LoggingManager.Instance.ErrorAsync(webEx);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, "Unhandled exception when getting service info (GetServiceAsync)");
            }                    

            return new Tuple<List<GpsInfo>, SyncResultEnum>(gpsInfoList, syncResult);
        }

        /// <summary>
        /// Uploads each given file under one shared session id; a failing file is logged and its
        /// name collected while the loop continues, and one notification then reports either the
        /// failed names or completion.
        /// </summary>
        public async Task UploadFilesAsync(FileUploadTypeEnum uploadType, IEnumerable<IFileInfo> logFiles, string user, string password)
        {
            var logErrors = new List<string>();

            var logMethod = new MethodLog("Synchronization.UploadFiles", "", LogCategoryEnum.Sync);
            await logMethod.LogEnterAsync($"Upload Type: {uploadType.ToString()}");

            _remoteStore.ServiceUrl = await GetServiceUrlAsync();

            var sessionID = Guid.NewGuid();

            foreach (var logFile in logFiles)
            {
                try
                {
                    await logMethod.LogPointAsync($"Uploading file: {logFile.FileFullPath}");

                    // isOperationFile is false here, unlike the automatic uploads made from the
                    // file upload list.
                    await UploadFileAsync(logFile.FileFullPath, uploadType, sessionID, user, password, isOperationFile: false);
                }
                catch (Exception ex)
                {
                    await logMethod.LogErrorAsync(ex);
                    logErrors.Add(logFile.FileName);
                }
            }

            if (logErrors.Count > 0)
            {
                await NotificationService.PublishAsync(new NotificationFilesUploadErrorMessage(this, logErrors));
            }
            else
            {
                await NotificationService.PublishAsync(new NotificationFilesUploadCompleteMessage(this));
            }

            await logMethod.LogExitAsync();
        }

        #endregion

        #endregion

        #region Private Methods
        /// <summary>
        /// A priority request first empties the queue, so afterwards it is the only pending entry;
        /// ids are new Guids, so Add does not collide.
        /// </summary>
        private async Task AddSyncRequestAsync(Guid id, SyncTypeEnum syncType, bool isPrioritySync)
        {
            try
            {
                await _syncRequestsSemaphore.WaitAsync();

                if (isPrioritySync)
                    _syncRequests.Clear();

                _syncRequests.Add(id, new Tuple<SyncTypeEnum, DateTime>(syncType, DateTime.Now));
            }
            finally
            {
                _syncRequestsSemaphore.Release();
            }
        }

        /// <summary>
        /// Removes queued requests whose type has syncType; with a timestamp only those queued at
        /// or before it go. Example: a download round starting at 10:00:00 clears a request from
        /// 09:59:58 but keeps one queued at 10:00:05, which can then start another worker.
        /// </summary>
        private async Task RemoveSyncRequestsAsync(SyncTypeEnum syncType, DateTime? timestamp = null)
        {
            try
            {
                await _syncRequestsSemaphore.WaitAsync();

                var requestsToRemove = _syncRequests.Where(r =>
                    r.Value.Item1.Has(syncType) &&
                        ((timestamp.HasValue && timestamp >= r.Value.Item2) || !timestamp.HasValue)).ToList();

                foreach (var request in requestsToRemove)
                    _syncRequests.Remove(request.Key);
            }
            finally
            {
                _syncRequestsSemaphore.Release();
            }
        }

        private async Task ClearSyncRequestsAsync()
        {
            try
            {
                await _syncRequestsSemaphore.WaitAsync();

                _syncRequests.Clear();
            }
            finally
            {
                _syncRequestsSemaphore.Release();
            }
        }

        /// <summary>
        /// Replaces the dictionary with a new, empty one while holding the semaphore.
        /// </summary>
        private async Task InitializeRequestsAsync()
        {
            try
            {
                await _syncRequestsSemaphore.WaitAsync();

                _syncRequests = new Dictionary<Guid, Tuple<SyncTypeEnum, DateTime>>();
            }
            finally
            {
                _syncRequestsSemaphore.Release();
            }
        }

        /// <summary>
        /// False means the request was cleared by a priority request or removed by a sync that
        /// started for its type.
        /// </summary>
        private async Task<bool> RequestExistsAsync(Guid id)
        {
            try
            {
                await _syncRequestsSemaphore.WaitAsync();

                return _syncRequests.ContainsKey(id);
            }
            finally
            {
                _syncRequestsSemaphore.Release();
            }
        }

        /// <summary>
        /// Only a cancelled worker is tolerated here; any other exception from the awaited task
        /// reaches the caller.
        /// </summary>
        private async Task WaitForSyncTaskAsync()
        {
            try
            {
                if (IsSyncing)
                    await _syncTask;
            }
            catch (TaskCanceledException ex)
            {
                await LoggingManager.Instance.LogSyncExceptionAsync("Synchronization.WaitForSyncTaskAsync: The task was previously cancelled. It should not be awaited", ex);
            }
        }

        private void CancelSyncTask()
        {
            if (_syncCancellationToken != null)
                _syncCancellationToken.Cancel();
        }

        /// <summary>
        /// Each timer tick requests a download-only sync as a priority, automatic request, so it
        /// clears queued requests and cancels any running worker.
        /// </summary>
        private void OnTimerCall(object obj)
        {
            Task.Run(() => StartBackgroundSynchronizationAsync(DownloadSync, true, true));
        }

        /// <summary>
        /// Returns at once without a logged-in user or a started orchestrator. Priority requests
        /// clear the queue and cancel the orchestrator and worker before queuing. Under the
        /// creation semaphore the request is checked, the running worker awaited and the request
        /// checked again, since a priority request may have cleared it meanwhile; only then is a
        /// new worker started.
        /// </summary>
        private async Task StartBackgroundSynchronizationAsync(SyncTypeEnum syncType, bool isAutoSync = true, bool isPrioritySync = false)
        {
            // Must start sync if it is a priority operation, it can cancel ongoing syncs and clear sync requests.
            if (!LoggedUser.UserLoggedIn || !_syncOrchestrator.Started) return;

            var requestId = Guid.NewGuid();

            if (isPrioritySync)
            {
                await ClearSyncRequestsAsync();
                _syncOrchestrator.Cancel();
                CancelSyncTask();
            }

            await AddSyncRequestAsync(requestId, syncType, isPrioritySync);

            try
            {
                await _syncTaskCreationSemaphore.WaitAsync();

                // Example: upload requests A and B are queued; A gets the semaphore first and, on
                // starting its worker, removes every queued upload request, so B finds itself gone
                // here and returns.
                if (!await RequestExistsAsync(requestId)) return;

                await WaitForSyncTaskAsync().ConfigureAwait(false);

                if (!await RequestExistsAsync(requestId)) return;

                _syncOrchestrator.InitiateSync(syncType);

                // No timestamp, so every queued request of this type goes, including this one: the
                // new worker serves all of them.
                await RemoveSyncRequestsAsync(syncType);

                _syncCancellationToken = new CancellationTokenSource();
                // The token is also passed to Task.Run, so a cancellation before the task starts
                // ends it as cancelled without running the worker.
                _syncTask = Task.Run(() => SyncWorkerAsync(_syncCancellationToken.Token, isAutoSync, requestId), _syncCancellationToken.Token);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogSyncExceptionAsync("Synchronization.StartBackgroundSynchronizationAsync", ex);
            }
            finally
            {
                _syncTaskCreationSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs rounds until the token is cancelled or SyncRoundComplete returns true. An exception
        /// in a round sets the state to Error, is logged and the loop starts another round.
        /// Returning on cancellation skips the exit log.
        /// </summary>
        private async Task SyncWorkerAsync(CancellationToken cancellationToken, bool isAutoSync, Guid requestId)
        {
            var logMethod = new MethodLog("SyncWorkerAsync");

            await logMethod.LogEnterAsync();

            SyncResultEnum uploadsResult = SyncResultEnum.Unknown;
            SyncStateList syncStateList = await SyncStateList.Instance;

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        await LoggingManager.Instance.LogSyncInfoAsync("Sync worker cancelled before the round begins");
                        return;
                    }

                    await logMethod.LogPointAsync("New sync round");

                    _syncOrchestrator.SyncRoundBegin();

                    // This second check catches a cancellation requested while SyncRoundBegin was
                    // running.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        await LoggingManager.Instance.LogSyncInfoAsync("Sync worker cancelled after the periodic wait time has completed");
                        return;
                    }

                    _remoteStore.ServiceUrl = await GetServiceUrlAsync();
                    
                    // URL and timeout are reread every round, so parameter and address changes
                    // take effect from the next round.
                    _remoteStore.Timeout = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.SynchronizeTimeOut);

                    // Only passed on to the sync operation record below, flagging a round in which
                    // the Reference state has no snapshot id yet.
                    bool fullSync = syncStateList[SyncTypeEnum.Reference].SnapshotID == Guid.Empty;

                    _lastDownloadResult = SyncResultEnum.Unknown;
                    SyncResultsList downloadResults = new SyncResultsList();

                    // Downloads run only when the orchestrator's current type includes a download
                    // type; otherwise downloadResults stays empty.
                    if (_syncOrchestrator.CurrentSyncType.IsDownloadType())
                    {
                        var downloadTimestamp = DateTime.Now;

                        LastSyncState = SyncStateEnum.Downloading;

                        downloadResults = await ProcessDownloadsAsync(cancellationToken);
                        _lastDownloadResult = downloadResults.LastResult;
                        LastSyncState = _lastDownloadResult.HasError() ? SyncStateEnum.Error : SyncStateEnum.Complete;
                        await NotificationService.PublishAsync(new NotificationDownloadCompletedMessage(
                            downloadResults.TotalTransferedItems > 0, downloadResults.HasErrors, GeneralConfiguration));

                        // Download requests queued before this round began are now satisfied;
                        // requests queued during the round stay.
                        if (!_lastDownloadResult.HasError())
                            await RemoveSyncRequestsAsync(DownloadSync, downloadTimestamp);
                    }

                    // A sync operation is recorded every round, even with no download; its
                    // connection flag reads uploadsResult before the reset below, so it reflects
                    // the previous round's uploads, or Unknown in the first round.
                    await MobileOperationsList.Instance.AddSyncOperationAsync(downloadResults, fullSync, isAutoSync, _lastDownloadResult.Has(SyncResultEnum.ConnectionError) || uploadsResult.Has(SyncResultEnum.ConnectionError), false);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        await LoggingManager.Instance.LogSyncInfoAsync("Sync worker cancelled before the uploads begin");
                        return;
                    }

                    uploadsResult = SyncResultEnum.Unknown;

                    // After a download connection error uploads are skipped and uploadsResult
                    // stays Unknown for this round.
                    if (!_lastDownloadResult.Has(SyncResultEnum.ConnectionError))
                    {
                        var uploadTimestamp = DateTime.Now;

                        LastSyncState = SyncStateEnum.Uploading;

                        uploadsResult = await ProcessUploadsAsync(cancellationToken);
                        LastSyncState = uploadsResult.HasError() ? SyncStateEnum.Error : SyncStateEnum.Complete;
                        await NotificationService.PublishAsync(new NotificationUploadCompletedMessage(uploadsResult.HasError()));

                        if (!uploadsResult.HasError())
                            await RemoveSyncRequestsAsync(SyncTypeEnum.Upload, uploadTimestamp);
                    }

                    // The orchestrator decides from both error flags whether the worker stops now
                    // or begins another round.
                    if (_syncOrchestrator.SyncRoundComplete(_lastDownloadResult.HasError(), uploadsResult.HasError()))
                        break;
                }
                catch (Exception ex)
                {
                    LastSyncState = SyncStateEnum.Error;
                    await logMethod.LogErrorAsync(ex);
                }
            }

            await logMethod.LogExitAsync();
        }

        /// <summary>
        /// Each step runs only while every earlier step is error-free. Returning on cancellation
        /// skips the orchestrator's error or completion report. Push registration runs first and
        /// swallows its own failures, so it never blocks the downloads.
        /// </summary>
        private async Task<SyncResultsList> ProcessDownloadsAsync(CancellationToken cancellationToken)
        {
            var logMethod = new MethodLog("ProcessDownloads");
            await logMethod.LogEnterAsync($"InternetURL: {_remoteStore.ServiceUrl}");
            await NotificationService.PublishAsync(new NotificationDownloadStartedMessage());

            await SendPushRegistrationIDAsync();

            SyncResultsList downloadResults = new SyncResultsList();

            if (cancellationToken.IsCancellationRequested)
            {
                return downloadResults;
            }

            await logMethod.LogPointAsync($"Syncing date");

            var credentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);

            // The password comes from the stored credentials of the logged user; returnOnErrors
            // keeps its default of false.
            downloadResults[SyncTypeEnum.Date].Result =
                (await SynchronizeDateAsync(LoggedUser.User.StoreID, LoggedUser.User.Username, credentials.Password));

            await logMethod.LogPointAsync($"Sync date has errors: {downloadResults.HasErrors}");

            if (cancellationToken.IsCancellationRequested)
            {
                return downloadResults;
            }

            if (!downloadResults.HasErrors)
            {
                await logMethod.LogPointAsync($"Syncing reference data");

                var request = await SyncRequests.Instance.GetRequestAsync<ReferenceDataRequest>();
                request.SessionID = Guid.NewGuid();
                downloadResults[SyncTypeEnum.Reference] = (await Reference.SynchronizeAsync(request));

                await logMethod.LogPointAsync($"Sync reference data has errors: {downloadResults.HasErrors}");

                if (!downloadResults.HasErrors)
                {
                    // Orchestrator parameters are reloaded only after a clean reference sync, so
                    // they come from the data just downloaded.
                    await _syncOrchestrator.SetParametersAsync();
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return downloadResults;
            }

            if (!downloadResults.HasErrors)
            {
                await logMethod.LogPointAsync($"Syncing services");

                var request = await SyncRequests.Instance.GetRequestAsync<DeviceDetails>();
                request.SessionID = Guid.NewGuid();
                downloadResults[SyncTypeEnum.Services] = (await Services.SynchronizeAsync(request));

                await logMethod.LogPointAsync($"Sync services has errors: {downloadResults.HasErrors}");
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return downloadResults;
            }

            if (!downloadResults.HasErrors)
            {
                await logMethod.LogPointAsync($"Syncing messages");

                var request = await SyncRequests.Instance.GetRequestAsync<UserMessagesRequest>();
                request.SessionID = Guid.NewGuid();
                downloadResults[SyncTypeEnum.Messages] = (await Messages.SynchronizeAsync(request));

                await logMethod.LogPointAsync($"Sync messages has errors: {downloadResults.HasErrors}");
            }

            // The orchestrator is told about the download group as a whole, not about each step.
            if (downloadResults.HasErrors)
                _syncOrchestrator.SyncTypeError(DownloadSync);
            else
                _syncOrchestrator.SyncTypeComplete(DownloadSync);

            await logMethod.LogExitAsync();

            return downloadResults;
        }

        /// <summary>
        /// File uploads run even when operation uploads failed. The two results are combined with
        /// bitwise OR, so a flag such as ConnectionError from either part survives in the returned
        /// value.
        /// </summary>
        private async Task<SyncResultEnum> ProcessUploadsAsync(CancellationToken cancellationToken)
        {
            var logMethod = new MethodLog("ProcessUploads");
            await logMethod.LogEnterAsync($"InternetURL: {_remoteStore.ServiceUrl}");
            await NotificationService.PublishAsync(new NotificationUploadStartedMessage());

            var request = await SyncRequests.Instance.GetRequestAsync<MobileUploadRequest>();
            request.SessionID = Guid.NewGuid();

            var moUploadsResult = await UploadOperationsAsync(request, cancellationToken);
            var fileUploadsResult = await UploadFilesAsync();

            if (moUploadsResult.HasError() || fileUploadsResult.HasError())
                _syncOrchestrator.SyncTypeError(SyncTypeEnum.Upload);
            else
                _syncOrchestrator.SyncTypeComplete(SyncTypeEnum.Upload);

            await logMethod.LogExitAsync();
            return moUploadsResult | fileUploadsResult;
        }

        /// <summary>
        /// Sends pending mobile operations in batches and calls itself while the server leaves work
        /// behind, carrying retries forward; each level's result is ORed with the levels below it.
        /// </summary>
        private async Task<SyncResultEnum> UploadOperationsAsync(MobileUploadRequest request, CancellationToken cancellationToken, int retries = 0)
        {
            string context = "0";
            var logMethod = new MethodLog("UploadOperations");

            bool uploadsSent = false;
            var result = SyncResultEnum.Unknown;
            var syncStateList = await SyncStateList.Instance;

            await logMethod.LogEnterAsync($"Retries: {retries}");
            Exception syncException = null;

            try
            {
                context = "Get MOs count";
                // Counted before sending, for comparison with the server's confirmations. Example:
                // 250 pending and 100 confirmed means more remain, so another batch follows and
                // recounts from the store.
                int pedingMOsCount = await MobileOperationsList.Instance.GetOperationCountAsync(OperationStateEnum.Pending);

                context = "Get MOs to send";
                List<MobileOperation> operationsToSend = await MobileOperationsList.Instance.GetOperationsToSendAsync();

                await logMethod.LogPointAsync($"Number Of Operations: {operationsToSend.Count}");

                if (operationsToSend.Count <= 0) 
                {
                    await logMethod.LogExitAsync("No operations to send");
                    return SyncResultEnum.Success;
                }
                    

                MobileUploadResponse response = null;

                try
                {
                    context = "Set MOs to send operation time";
                    request.Operations = operationsToSend;
                    // Keeps the same ticks and only marks each time as UTC, without converting the
                    // value; this changes the operation objects themselves.
                    request.Operations.ForEach(o => o.OperationTime = new DateTime(o.OperationTime.Ticks, DateTimeKind.Utc));

                    if (cancellationToken.IsCancellationRequested)
                    {
                        await LoggingManager.Instance.LogSyncInfoAsync("Uploads cancelled before sending to server");
                        // Returns Unknown; nothing was sent, so no sync state is updated.
                        return result;
                    }

                    context = "Sending MOs to server";

                    await logMethod.LogPointAsync($"Sending mobile operations to the remote store: " +
                        $"UserId: {request.UserID}, DeviceId: {request.DeviceID}, FranchiseId: {request.FranchiseID}");

                    response = await _remoteStore.SendMobileUploadsAsync(request);
                }
                catch (Exception ex)
                {
                    // A failed send leaves response null, so no confirmation, no recursion and no
                    // sync state update follow; the error is also recorded as a sync error
                    // operation.
                    syncStateList[SyncTypeEnum.Upload].LastSyncMessage = $"Upload Error: Exception ({ex.Message}); Context ({context})";;
                    result = SyncResultEnum.ConnectionError;
                    await MobileOperationsList.Instance.AddSyncErrorOperationAsync(ex);
                }

                await logMethod.LogPointAsync($"Response from remote store exists: {response != null} (Context: {context})");
                if (response != null)
                {
                    context = "Confirming MOs";

                    await logMethod.LogPointAsync($"{context}");

                    await MobileOperationsList.Instance.ConfirmUploadAsync(response.ProcessedOperationsList);

                    uploadsSent = true;
                    result = SyncResultEnum.Success;

                    bool hasPendingMOsToSend = pedingMOsCount > response.ProcessedOperationsList.Count;

                    await logMethod.LogPointAsync($"Has remaining MOs to send: {hasPendingMOsToSend}");

                    // Any confirmed operation resets the counter to 0, so only consecutive replies
                    // confirming nothing move it toward MaxConsecutiveUploads.
                    retries = (response.ProcessedOperationsList.Count == 0) ? retries + 1 : 0;

                    if (hasPendingMOsToSend && retries <= MaxConsecutiveUploads)
                    {
                        context = $"Making a new consecutive upload: {retries}";

                        await logMethod.LogPointAsync($"{context}");

                        if (cancellationToken.IsCancellationRequested)
                        {
                            await LoggingManager.Instance.LogSyncInfoAsync("Uploads cancelled before initializing a new upload");
                            return result;
                        }

                        var previousResult = result;
                        result = await UploadOperationsAsync(request, cancellationToken, retries);
                        result = previousResult | result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the send, such as reading or confirming operations, are wrapped
                // with the current step and handled below.
                syncException = new SynchronizationException($"ExecuteUploadOperations ({context})", ex);
            }

            if (syncException != null)
            {
                await logMethod.LogErrorAsync(syncException, $"Current step: {context}");
                syncStateList[SyncTypeEnum.Upload].LastSyncMessage = "Upload Error: Exception";
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(syncException);
            }

            // The Upload state is updated only when a server reply arrived, recording whether the
            // result carries Success.
            if (uploadsSent)
            {
                await syncStateList.UpdateSyncStateAsync(SyncTypeEnum.Upload, result.Has(SyncResultEnum.Success));
            }

            await logMethod.LogExitAsync($"Result: {result.ToString()}");
            return result;
        }

        /// <summary>
        /// Sends queued upload files under one session id. The result reflects only the last file:
        /// A failing with WebException and B succeeding give Success, and an empty list gives
        /// Unknown. WebException leaves the file's state unchanged, while other failures mark it
        /// Failed.
        /// </summary>
        private async Task<SyncResultEnum> UploadFilesAsync()
        {
            var logMethod = new MethodLog("UploadFiles");
            await logMethod.LogEnterAsync();

            var result = SyncResultEnum.Unknown;

            var sessionID = Guid.NewGuid();

            FileUploadList fileUploadsList = await FileUploadList.Instance;

            var credentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);

            var filesToUpload = await fileUploadsList.GetFilesToUploadAsync();

            await logMethod.LogPointAsync($"Has files to upload: {filesToUpload.Count > 0}");

            foreach (var file in filesToUpload)
            {
                try
                {
                    string user = LoggedUser.User.Username;
                    string password = credentials.Password;
                    await logMethod.LogPointAsync($"Uploading file: {file.FileName}");

                    // Files are read from the generated upload folder by their stored name.
                    var fileLocation = StorageManager.NativePath(StorageLocation.GeneratedUploadPath, file.FileName);
                    await UploadFileAsync(fileLocation, file.FileUploadType, sessionID, user, password, isOperationFile: true);

                    file.State = FileUploadStateEnum.Sent;
                    await fileUploadsList.UpdateFileUploadAsync(file.FileName, file.State);
                    result = SyncResultEnum.Success;
                }
                catch (WebException)
                {
                    result = SyncResultEnum.ConnectionError;
                }
                catch (Exception ex)
                {
                    file.State = FileUploadStateEnum.Failed;
                    await fileUploadsList.UpdateFileUploadAsync(file.FileName, file.State);
                    await logMethod.LogErrorAsync(ex, $"Current file: {file.FileName}");
                    result = SyncResultEnum.PersistenceError;
                }
            }

            await logMethod.LogExitAsync($"Result: {result.ToString()}");
            return result;
        }

        /// <summary>
        /// Returns without error when the file does not exist, so callers treat it as sent.
        /// Otherwise it decrypts with the app's file password, rejects a null stream, skips empty
        /// content, then compresses and uploads; the compressed stream is disposed in finally and
        /// the decrypted one by using.
        /// </summary>
        private async Task UploadFileAsync(string fileLocation, FileUploadTypeEnum uploadType, Guid sessionID, string user, string password, bool isOperationFile = false)
        {
            if (!(await StorageManager.FileExistsAsync(fileLocation))) return;

            using (var decryptedStream = await ((IStorageEncryptionManager)StorageManager).DecryptFileToStreamAsync(fileLocation, AppInfo.FilesPassword))
            {
                await EnsureUploadStreamIsValidAsync(decryptedStream, nameof(decryptedStream), fileLocation);

                if (decryptedStream.Length > 0)
                {
                    Stream streamToSend = await StorageManager.CompressStreamAsync(decryptedStream);

                    await EnsureUploadStreamIsValidAsync(streamToSend, nameof(streamToSend), fileLocation);

                    try
                    {
                        string fileName = StorageManager.GetFileNameWithoutExtension(fileLocation);
                        string fileExtension = StorageManager.GetFileExtension(fileLocation);

                        var request = await SyncRequests.Instance.GetRequestAsync<FileUploadInfo>();

                        request.UserName = user;
                        request.Password = password;
                        request.FileName = fileName;
                        request.Type = uploadType.GetStringVal();
                        request.Format = fileExtension;
                        request.GpsInfo = GpsManager.GetCurrentGpsInfo();

                        // Needs a username of at least ten characters: the first five become
                        // FranchiseID and the next five UserID; a shorter name makes Substring
                        // throw ArgumentOutOfRangeException.
                        request.UserID = user.Substring(5, 5);
                        request.FranchiseID = user.Substring(0, 5);
                        request.SessionID = sessionID;
                        request.Stream = streamToSend;
                        request.Compressed = true;
                        request.IsOperationFile = isOperationFile;
                        await _remoteStore.UploadFileAsync(request);
                    }
                    finally
                    {
                        streamToSend.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// A null stream becomes FileUploadNullStreamException carrying the path and whether the
        /// file still exists in its Data.
        /// </summary>
        private async Task EnsureUploadStreamIsValidAsync(Stream stream, string streamName, string fileFullPath)
        {
            if (stream == null)
            {
                FileUploadNullStreamException fileUploadException = new FileUploadNullStreamException("The '" + streamName + "' is null.");
                fileUploadException.Data.Add("fileFullPath", fileFullPath);
                bool fileExists = await StorageManager.FileExistsAsync(fileFullPath);
                fileUploadException.Data.Add("File exists", fileExists);

                throw fileUploadException;
            }
        }

        /// <summary>
        /// Sends the stored push ID only when it is non-empty and not yet registered; the flag is
        /// set only after the server call returns, so a failure keeps it false and the next
        /// download round tries again. Exceptions are logged and swallowed.
        /// </summary>
        private async Task SendPushRegistrationIDAsync()
        {
            try
            {
                bool isRegistered = (await GetConfigServiceAsync()).GetIsRegisteredForPush();
                string currentRegistrationID = (await GetConfigServiceAsync()).GetPushRegistrationID();

                if (!isRegistered && !string.IsNullOrEmpty(currentRegistrationID))
                {
                    await LoggingManager.Instance.LogPushInfoAsync($"Synchronization.SendPushRegistrationID: {currentRegistrationID}");

                    var request = await SyncRequests.Instance.GetRequestAsync<PushRegistrationRequest>();

                    request.RegistrationID = currentRegistrationID;
                    request.Platform = (int)AppInfo.Platform;

                    await _remoteStore.RegisterPushAsync(request);

                    await (await GetConfigServiceAsync()).SetIsRegisteredForPushAsync(true);
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogPushExceptionAsync("Synchronization.RegisterForPush", ex);
            }
        }

        /// <summary>
        /// ServerAddress chooses the URL from the last download result.
        /// </summary>
        private Task<string> GetServiceUrlAsync()
        {
            return _serverAddress.Get(_lastDownloadResult);
        }

        private Task<IConfigurationService> GetConfigServiceAsync()
        {
            return ConfigurationServiceLoader.GetConfigurationServiceAsync();
        }
        #endregion

        #region Push Notifications

        /// <summary>
        /// True means handled or deliberately ignored: empty type, different user, or a forced sync
        /// started. False is returned when the user is not logged in, when the type has neither
        /// message flag, or on an exception.
        /// </summary>
        public async Task<bool> HandlePushNotificationAsync(PushNotification notification)
        {
            try
            {
                Tracer.Info(() => "PelviDor Push Notification received.");

                var sb = new StringBuilder();
                sb.AppendLine("Push notification received (" + notification.Id + ")");

                // Validate the push notification
                if (notification.Type.IsNullOrEmpty())
                {
                    sb.AppendLine("    The notification type is null or empty. The notification will be ignored.");
                    await LoggingManager.Instance.LogPushInfoAsync(sb.ToString());
                    return true;
                }

                var notificationType = notification.Type.Parse2Enum<PushNotificationTypeEnum>(false);

                // Validate the user
                if (notificationType.Has(PushNotificationTypeEnum.MessagePending) ||
                    notificationType.Has(PushNotificationTypeEnum.PriorityMessagePending))
                {
                    if (!LoggedUser.CompareToCurrentUser(notification.UserID, notification.FranchiseID))
                    {
                        sb.AppendLine("    The current user is different from the user on the notification. The notification will be ignored.");
                        sb.AppendLine("        Current User: " + LoggedUser.User.Username);
                        sb.AppendLine("        Notification User: " + notification.UserID + notification.FranchiseID);
                        await LoggingManager.Instance.LogPushInfoAsync(sb.ToString());
                        return true;
                    }
                    else
                        sb.AppendLine("    The notification is targeted to the current user.");

                    if (LoggedUser.UserLoggedIn)
                    {
                        sb.AppendLine("    The user is logged in.");
                        sb.AppendLine("    The notification will be processed.");
                        await LoggingManager.Instance.LogPushInfoAsync(sb.ToString());
                        // Instance yields the same object as this, since the private constructor
                        // lets only Instance create one.
                        var greenSync = await Instance;
                        greenSync.ForceSync();

                        return true;
                    }
                    else
                    {
                        sb.AppendLine("    The user is NOT logged in.");
                        sb.AppendLine("    The notification will NOT be processed.");
                        await LoggingManager.Instance.LogPushInfoAsync(sb.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogPushExceptionAsync($"Error processing push notification {notification?.Id}.", ex);
            }

            return false;
        }

        #endregion
    }
}
