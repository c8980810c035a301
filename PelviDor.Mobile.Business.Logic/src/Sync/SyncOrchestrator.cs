/*
 * Paces the sync loop with a ManualResetEvent and a periodic download timer. SyncRoundBegin blocks
 * on the event for the current wait time; SyncTypeComplete and SyncTypeError report each sync
 * type's outcome, and SyncRoundComplete reports the round's outcome. Errors raise per-type retry
 * counters that choose the next wait time. After three download failures, the timer slows to the
 * retry interval until a download succeeds. InitiateSync, Cancel and StopOrchestration set the
 * event to release a waiting round early, while resets and waits only take effect while started.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Plugins.Timer;
using ITimer = PelviDor.Mobile.Plugins.Timer.ITimer;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    internal class SyncOrchestrator : IAsyncLoadable
    {
        /// <summary>
        /// One limit serves both counters: the third consecutive error of a type switches that type
        /// to its retry interval.
        /// </summary>
        private const int MaxRetries = 3;

        /// <summary>
        /// _syncTimerLock guards Change and Dispose on the timer; _orchestratorStarterLock guards
        /// reads and writes of _started.
        /// </summary>
        private readonly object _syncTimerLock = new object();
        private readonly object _orchestratorStarterLock = new object();

        /// <summary>
        /// _waitTime is the pause, in milliseconds, that the next SyncRoundBegin will wait. Errors
        /// set it, and SyncRoundBegin clears it to 0.
        /// </summary>
        private int _waitTime;
        private int _intervalOnDownloadError;
        private int _intervalOnUploadError;
        private int _intervalRetryOnUploadError;
        private int _intervalAfterUpload;
        private int _intervalBetweenDownloads;
        private int _intervalRetryOnDownloadError;
        private int _uploadRetriesCounter;
        private int _downloadRetriesCounter;
        /// <summary>
        /// Starts unsignaled. Set releases a waiting SyncRoundBegin early, and Reset re-arms the
        /// event.
        /// </summary>
        private ManualResetEvent _syncSemaphore = new ManualResetEvent(false);
        /// <summary>
        /// True after construction and after each login, so the first error-free round afterwards
        /// queues a Services sync.
        /// </summary>
        private bool _firstSyncAfterLoggin = true;
        private ITimer _syncTimer;
        private SubscriptionToken _userLoginToken;
        private bool _started;

        private INotificationService _notificationService;
        protected INotificationService NotificationService
        {
            get
            {
                return _notificationService ??(_notificationService = Mvx.IoCProvider.Resolve<INotificationService>());
            }
        }

        private IAsyncLoadableFactory<IParametersManager> _parametersManagerFactory;
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory
        {
            get
            {
                return _parametersManagerFactory ?? (_parametersManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>());
            }
        }

        public SyncTypeEnum CurrentSyncType { get; private set; }

        private bool HasReachedMaxDownloadRetries
        {
            get
            {
                return _downloadRetriesCounter >= MaxRetries;
            }
        }

        public bool Started
        {
            get
            {
                return _started;
            }
        }

        private SyncOrchestrator()
        {
            CurrentSyncType = SyncTypeEnum.Downloads;
            _waitTime = 0;
        }

        /// <summary>
        /// The constructor is private, so every instance has its parameters read and its login
        /// subscription made before it is returned.
        /// </summary>
        public static async Task<SyncOrchestrator> GetInstanceAsync()
        {
            SyncOrchestrator instance = new SyncOrchestrator();
            await instance.LoadAsync();
            return instance;
        }

        public async Task LoadAsync()
        {
            await SetParametersAsync();
            _userLoginToken = NotificationService.Subscribe<NotificationUserLoggedInMessage>(OnUserLoginAsync);
        }

        private Task OnUserLoginAsync(NotificationUserLoggedInMessage msg)
        {
            // Only re-arms the flag; the Services sync itself is queued later, from
            // SyncRoundComplete.
            _firstSyncAfterLoggin = true;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Carga los parámetros de sincronización
        /// </summary>
        public async Task SetParametersAsync()
        {
            // Leemos los parámetros del PSAD para saber cada cuanto tiene que sincronizar la App
            int parametersValue = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.SyncWaitTimeErrorSeconds);
            // Parameters are given in seconds and stored in milliseconds, so 60 becomes 60000.
            // SyncWaitTimeErrorSeconds supplies the normal interval between downloads, which is
            // used as the timer period.
            _intervalBetweenDownloads = parametersValue * 1000; //convert the values to miliseconds

            parametersValue = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.SyncDownloadTimeErrorSeconds);
            _intervalOnDownloadError = parametersValue * 1000;

            parametersValue = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.SyncUploadTimeErrorSeconds);
            _intervalOnUploadError = parametersValue * 1000;

            parametersValue = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.SyncParamsTime);
            _intervalAfterUpload = parametersValue * 1000;

            parametersValue = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.ErrorTimeAfterXRetriesSeconds);
            _intervalRetryOnUploadError = parametersValue * 1000;

            parametersValue = await ParametersManagerFactory.GetParamAsync<int>(ParametersEnum.SyncRetryDownTimeErrorSeconds);
            _intervalRetryOnDownloadError = parametersValue * 1000;
        }

        /// <summary>
        /// A success clears that type's retry counters. A successful download restores the normal
        /// timer interval, undoing any slowdown from SyncTypeError; a successful upload only
        /// re-arms the event.
        /// </summary>
        public void SyncTypeComplete(SyncTypeEnum syncType)
        {
            ClearRetriesCounters(syncType);

            switch (syncType)
            {
                case SyncTypeEnum.Downloads:
                    UpdateTimer(_intervalBetweenDownloads);
                    break;
                case SyncTypeEnum.Uploads:
                    ResetSyncManualEvent();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With MaxRetries at 3, the first and second download errors set _waitTime to the download
        /// error interval. The third sets it to the retry interval and also slows the timer to that
        /// interval. Uploads follow the same count but never touch the timer.
        /// </summary>
        public void SyncTypeError(SyncTypeEnum syncType)
        {
            switch (syncType)
            {
                case SyncTypeEnum.Downloads:
                    _downloadRetriesCounter++;
                    if (HasReachedMaxDownloadRetries) //Comprobamos si quedan reintentos antes de la espera por error en la descarga
                    {
                        _waitTime = _intervalRetryOnDownloadError;
                        UpdateTimer(_intervalRetryOnDownloadError);
                    }
                    else
                    {
                        _waitTime = _intervalOnDownloadError;
                    }
                    break;
                case SyncTypeEnum.Uploads:
                    _uploadRetriesCounter++;
                    _waitTime = _uploadRetriesCounter < MaxRetries ? _intervalOnUploadError : _intervalRetryOnUploadError;
                    break;
                default:
                    break;
            }
            // Re-arming the event makes the next SyncRoundBegin actually wait _waitTime, unless
            // InitiateSync or Cancel sets the event first.
            ResetSyncManualEvent();
        }

        public void SyncRoundBegin()
        {
            // Waits up to _waitTime milliseconds or until the event is set, and returns at once
            // when the value is 0. When not started, both the wait and the reset are skipped.
            WaitSyncManualEvent(_waitTime);

            ResetSyncManualEvent();
            _waitTime = 0;
        }

        /// <summary>
        /// Returns true when not started, when the round had no errors and the post-login sync was
        /// already queued, or when downloads failed with the retry limit reached. Returns false
        /// after queuing the post-login Services sync and for any other error, such as an upload
        /// error while the download counter is 1.
        /// </summary>
        public bool SyncRoundComplete(bool errorsOnDownloads, bool errorsOnUploads)
        {
            // When the orchestrator has not been started, just return
            if (!_started)
            {
                return true;
            }
            bool error = errorsOnDownloads || errorsOnUploads;

            // The post-login Services sync is queued only after a round with no errors; failed
            // rounds keep the flag set for a later round.
            if (_firstSyncAfterLoggin && !error)
            {
                _firstSyncAfterLoggin = false;
                InitiateSync(SyncTypeEnum.Services);
                return false;
            }

            if (errorsOnDownloads && HasReachedMaxDownloadRetries) //Descarga con errores y el máximo de reintentos alcanzado
            {
                return true;
            }
            else if (error)
            {
                return false;
            }

            return true;
        }
        
        public void InitiateSync(SyncTypeEnum syncType)
        {
            CurrentSyncType = syncType;
            SetSyncManualEvent();
        }

        /// <summary>
        /// Clearing _started and setting the event under the lock releases any waiter. Afterwards,
        /// resets and waits are skipped, so the event stays set until the next start.
        /// </summary>
        public void StopOrchestration()
        {
            lock (_orchestratorStarterLock)
            {
                _started = false;
                SetSyncManualEvent();
            }
            DisposeTimer();
        }

        /// <summary>
        /// Retry counters are cleared and any previous timer is disposed before a new timer is
        /// resolved. Both the first tick and the period use the normal download interval.
        /// </summary>
        public void StartOrchestration(Action<object> periodicDownloadAction)
        {
            lock (_orchestratorStarterLock)
            {
                _started = true;
            }
            ClearRetriesCounters();
            DisposeTimer();
            _syncTimer = Mvx.IoCProvider.Resolve<ITimer>();
            _syncTimer.Start(periodicDownloadAction, null, TimeSpan.FromMilliseconds(_intervalBetweenDownloads),
                TimeSpan.FromMilliseconds(_intervalBetweenDownloads));
        }

        /// <summary>
        /// Unlike StopOrchestration, this leaves _started and the timer untouched; it only clears
        /// both counters and releases a waiting round.
        /// </summary>
        public void Cancel()
        {
            ClearRetriesCounters();
            SetSyncManualEvent();
        }

        /// <summary>
        /// With no argument, both counters are cleared; otherwise only the counters whose type
        /// matches according to SyncExtensions are cleared.
        /// </summary>
        private void ClearRetriesCounters(SyncTypeEnum? syncType = null)
        {
            if (!syncType.HasValue || SyncExtensions.IsDownloadType(syncType.Value))
            {
                _downloadRetriesCounter = 0;
            }
            if (!syncType.HasValue || SyncExtensions.IsUploadType(syncType.Value))
            {
                _uploadRetriesCounter = 0;
            }
        }

        /// <summary>
        /// Does nothing when no timer exists, as before StartOrchestration or after
        /// StopOrchestration.
        /// </summary>
        private void UpdateTimer(int interval)
        {
            lock (_syncTimerLock)
            {
                if (_syncTimer != null)
                {
                    TimeSpan timerInterval = TimeSpan.FromMilliseconds(interval);
                    _syncTimer.Change(timerInterval, timerInterval);
                }
            }
        }

        private void DisposeTimer()
        {
            lock (_syncTimerLock)
            {
                if (_syncTimer != null)
                {
                    _syncTimer.Dispose();
                    _syncTimer = null;
                }
            }
        }

        /// <summary>
        /// _started is read under the lock, but the action itself runs outside it.
        /// </summary>
        private void SafeExecuteOrchestratorResetEventAction(Action resetEventAction)
        {
            bool executeAction = false;
            lock (_orchestratorStarterLock)
            {
                executeAction = _started;
            }
            //Execute event action
            if (executeAction)
            {
                resetEventAction.Invoke();
            }
        }

        private void ResetSyncManualEvent()
        {
            SafeExecuteOrchestratorResetEventAction(() => _syncSemaphore.Reset());
        }

        private void WaitSyncManualEvent(int millisecondsTimeout)
        {
            SafeExecuteOrchestratorResetEventAction(() => _syncSemaphore.WaitOne(millisecondsTimeout));
        }

        /// <summary>
        /// Set is not gated by _started, so StopOrchestration and Cancel can release a waiter even
        /// when the orchestrator is stopped.
        /// </summary>
        private void SetSyncManualEvent()
        {
            //Always execute event action
            _syncSemaphore.Set();
        }
    }
}
