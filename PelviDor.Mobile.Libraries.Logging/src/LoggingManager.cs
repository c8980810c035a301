/*
 * Routes application log calls through per-category filters into a database log store and the App
 * Center crash and analytics services, and also records user-activity events. Each public log
 * method formats its message and picks a category and severity. It then passes a delegate to
 * SafeLogAsync, which runs it only when that category is in the enabled set chosen by SetLogTypes.
 * Inside the delegate the entry goes to the analyzer step first and then to LoggerDatabaseManager,
 * optionally under a transaction id from CreateNewTransaction. MethodLog wraps the shared Instance
 * to write enter, check, error and exit entries for a named method.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Logger.Core;
using JalvaNex.Plugins.Storage.Core;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Libraries.Logging
{
    public class LoggingManager
    {
        /// <summary>
        /// Prepended in brackets to every message written through LogExecutionTraceAsync.
        /// </summary>
        private const string ExecutionTraceTag = "1779";

        #region Fields

        /// <summary>
        /// Key looked up in Exception.Data; its value, read with Convert.ToBoolean, decides whether
        /// the category-with-exception path also sends the exception to the analyzer.
        /// </summary>
        private const string LOG_KEY = "doLog";

        #endregion

        #region Properties

        public string LogBasePath
        {
            // Both base paths are read from the resolved logger on every access, so the first read
            // triggers container resolution.
            get { return Logger.LogBasePath; }
        }
        public string LogBaseNativePath
        {
            get { return Logger.LogBaseNativePath; }
        }
        public string ActivityLogPath
        {
            // A fixed relative folder, independent of the logger's base paths.
            get { return $@"Logs/"; }
        }

        /// <summary>
        /// Resolved from the MvvmCross container on first access and cached in the backing field,
        /// so the container must already hold an ILogger registration by then.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = Mvx.IoCProvider.Resolve<ILogger>());
        /// <summary>
        /// Created directly rather than resolved, on first use of an activity log method.
        /// </summary>
        protected ActivityLoggerManager ActivityLoggerManager => _activityLoggerManager ?? (_activityLoggerManager = new ActivityLoggerManager());
        protected IDevice DeviceService => _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());
        protected ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());

        #endregion

        #region Private Fields

        ILogger _logger;
        ActivityLoggerManager _activityLoggerManager;
        IDevice _device;
        ILoggedUser _loggedUser;

        #endregion

        #region Options Settings

        /// <summary>
        /// Maps one lowercase letter to each category, so a settings string such as "dsa" enables
        /// Database, Synchronization and Activity.
        /// </summary>
        IDictionary<string, LogCategoryEnum> _allLogTypes = new Dictionary<string, LogCategoryEnum>()
        {
            { "d", LogCategoryEnum.Database },
            { "f", LogCategoryEnum.FileCheck },
            { "i", LogCategoryEnum.Images },
            { "m", LogCategoryEnum.FatalErrors },
            { "s", LogCategoryEnum.Synchronization },
            { "e", LogCategoryEnum.Exhaustive },
            { "p", LogCategoryEnum.PushNotifications },
            { "a", LogCategoryEnum.Activity },
            { "g", LogCategoryEnum.Geocoding },
            { "r", LogCategoryEnum.Routing },
        };

        /// <summary>
        /// Categories logged before SetLogTypes is ever called; Geocoding is not in this list, so
        /// geocoding entries are dropped until a string containing "g" is applied.
        /// </summary>
        IList<LogCategoryEnum> _availableLogTypes = new List<LogCategoryEnum>()
        {
            LogCategoryEnum.Database,
            LogCategoryEnum.FileCheck,
            LogCategoryEnum.Images,
            LogCategoryEnum.FatalErrors,
            LogCategoryEnum.Synchronization,
            LogCategoryEnum.Exhaustive,
            LogCategoryEnum.PushNotifications,
            LogCategoryEnum.Activity,
            LogCategoryEnum.Routing,
        };

        /// <summary>
        /// Guards _availableLogTypes, which SetLogTypes rewrites while log calls may be checking
        /// it.
        /// </summary>
        object _logTypesLock = new object();


        /// <summary>
        /// Replaces the enabled categories with those named in the string; a null string keeps the
        /// current set, while an empty string disables every category.
        /// </summary>
        public void SetLogTypes(string log)
        {
            if (log == null)
            {
                return;
            }

            lock (_logTypesLock)
            {
                // Clearing inside the lock means a concurrent check never sees a half-built list,
                // only the old or the new set.
                _availableLogTypes.Clear();

                foreach (char c in log)
                {
                    // Letters are matched case-insensitively and unknown characters are skipped,
                    // so "DxS" enables Database and Synchronization; a repeated letter adds a
                    // duplicate, which has no effect on the Contains check.
                    string category = c.ToString().ToLower();
                    if (_allLogTypes.ContainsKey(category))
                    {
                        _availableLogTypes.Add(_allLogTypes[category]);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        #region Get All Logs from Memory

        public Task<IEnumerable<IFileInfo>> GetExistingLogsAsync() => Logger.GetExistingLogsAsync();

        #endregion

        #region Transactions

        /// <summary>
        /// A Guid from CreateNewTransaction is what the InTransaction methods take and what must
        /// later be passed to commit or rollback.
        /// </summary>
        public Guid CreateNewTransaction() => LoggerDatabaseManager.Instance.CreateNewTransaction();
        public async Task CommitTransactionAsync(Guid transactionId) => await LoggerDatabaseManager.Instance.CommitTransactionAsync(transactionId);
        public void RollbackTransaction(Guid transactionId) => LoggerDatabaseManager.Instance.RollbackTransaction(transactionId);

        #endregion

        #region Log Methods

        /// <summary>
        /// The uncategorised methods all log under Exhaustive, so they are dropped when "e" is not
        /// enabled; parameters are merged into the message by SafeFormatTemplate before filtering.
        /// </summary>
        public async Task InfoAsync(string message, params object[] parameters)
        => await LogAsync(LogTypeEnum.Info, message.SafeFormatTemplate(parameters));
        public async Task InfoInTransactionAsync(string message, Guid transactionId, params object[] parameters)
        => await LogInTransactionAsync(LogTypeEnum.Info, message.SafeFormatTemplate(parameters), transactionId);

        public async Task ErrorAsync(string message, params object[] parameters)
        => await LogAsync(LogTypeEnum.Error, message.SafeFormatTemplate(parameters));
        public async Task ErrorAsync(Exception ex, string message, params object[] parameters)
        => await LogAsync(LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);
        /// <summary>
        /// Logs the exception with an empty message.
        /// </summary>
        public async Task ErrorAsync(Exception ex)
        => await LogAsync(LogTypeEnum.Error, ex);

        public async Task FatalAsync(Exception ex, string message, params object[] parameters)
        => await LogAsync(LogTypeEnum.Fatal, message.SafeFormatTemplate(parameters), ex);
        public async Task FatalAsync(Exception ex)
        => await LogAsync(LogTypeEnum.Fatal, ex);

        // DB LOG
        public async Task LogDBInfoAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Database, LogTypeEnum.Info, message.SafeFormatTemplate(parameters));

        public async Task LogDBErrorAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Database, LogTypeEnum.Error, message.SafeFormatTemplate(parameters));
        public async Task LogDBExceptionAsync(string message, Exception ex, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Database, LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);

        // FILE LOG 
        public async Task LogFileCheckInfoAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.FileCheck, LogTypeEnum.Info, message.SafeFormatTemplate(parameters));
        public async Task LogFileCheckInfoInTransactionAsync(string message, Guid transactionId, params object[] parameters)
        => await LogInTransactionAsync(LogCategoryEnum.FileCheck, LogTypeEnum.Info, message.SafeFormatTemplate(parameters), transactionId);
        public async Task LogFileCheckExceptionAsync(string message, Exception ex, params object[] parameters)
        => await LogAsync(LogCategoryEnum.FileCheck, LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);

        // IMAGES LOG 
        public async Task LogImagesInfoAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Images, LogTypeEnum.Info, message.SafeFormatTemplate(parameters));
        public async Task LogImagesExceptionAsync(string message, Exception ex, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Images, LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);


        // SYNC LOG
        public async Task LogSyncInfoAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Synchronization, LogTypeEnum.Info, message.SafeFormatTemplate(parameters));
        public async Task LogSyncExceptionAsync(string message, Exception ex, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Synchronization, LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);

        // PUSH LOG
        public async Task LogPushInfoAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.PushNotifications, LogTypeEnum.Info, message.SafeFormatTemplate(parameters));
        public async Task LogPushExceptionAsync(string message, Exception ex, params object[] parameters)
        => await LogAsync(LogCategoryEnum.PushNotifications, LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);

        // GEO LOG
        public async Task LogGeoInfoAsync(string message, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Geocoding, LogTypeEnum.Info, message.SafeFormatTemplate(parameters));
        public async Task LogGeoExceptionAsync(string message, Exception ex, params object[] parameters)
        => await LogAsync(LogCategoryEnum.Geocoding, LogTypeEnum.Error, message.SafeFormatTemplate(parameters), ex);

        // ROUTING LOG

        public async Task LogRoutingCallAsync(string serializedRequest, string serializedResponse)
        {
            // Request and response become two separate Routing entries, written in that order,
            // each passing the category check on its own.
            await LogAsync(LogCategoryEnum.Routing, LogTypeEnum.Info, serializedRequest);
            await LogAsync(LogCategoryEnum.Routing, LogTypeEnum.Info, serializedResponse);
        }

        #endregion

        #region Private
        SemaphoreSlim _logSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Sends to the analyzer before inserting into the database; the analyzer step swallows its
        /// own failures, so it cannot stop the insert.
        /// </summary>
        private Task LogAsync(LogTypeEnum type, string message)
        {
            return SafeLogAsync(async () =>
            {
                await SafeAddToAnalyzerAsync(LogCategoryEnum.Exhaustive, type, message);
                await LoggerDatabaseManager.Instance.InsertAsync(LogCategoryEnum.Exhaustive, type, message);
            },

            LogCategoryEnum.Exhaustive);
        }
        /// <summary>
        /// The inner category overload runs its own SafeLogAsync, so the Exhaustive check is made
        /// twice; the outcome is the same because the category is unchanged.
        /// </summary>
        private Task LogAsync(LogTypeEnum type, string message, Exception e)
        => SafeLogAsync(() => LogAsync(LogCategoryEnum.Exhaustive, type, message, e),
            LogCategoryEnum.Exhaustive);
        private Task LogAsync(LogTypeEnum type, Exception e)
        => SafeLogAsync(async () =>
        {
            await SafeAddToAnalyzerAsync(LogCategoryEnum.Exhaustive, type, ex: e);
            // Stored with string.Empty as the message because this overload has none.
            await LoggerDatabaseManager.Instance.InsertAsync(LogCategoryEnum.Exhaustive, type, string.Empty, e);
        },
            LogCategoryEnum.Exhaustive);
        // Log with category
        private Task LogAsync(LogCategoryEnum category, LogTypeEnum type, string message)
        => SafeLogAsync(async () =>
        {
            await SafeAddToAnalyzerAsync(category, type, message);
            await LoggerDatabaseManager.Instance.InsertAsync(category, type, message);
        },
            category);
        private Task LogAsync(LogCategoryEnum category, LogTypeEnum type, string message, Exception e)
        => SafeLogAsync(async () =>
        {
            bool analyzerLog = true;
            // Without the key, or with a null exception, analyzerLog stays true; a value
            // Convert.ToBoolean cannot read throws out of the call, because SafeLogAsync does not
            // catch.
            if (e != null && e.Data.Contains(LOG_KEY))
            {
                analyzerLog = Convert.ToBoolean(e.Data[LOG_KEY]);
            }

            if(analyzerLog)
            await SafeAddToAnalyzerAsync(category, type, message, e);

            // The database insert runs whether or not the analyzer step was skipped.
            await LoggerDatabaseManager.Instance.InsertAsync(category, type, message, e);
        },
            category);

        // Log in transaction
        private Task LogInTransactionAsync(LogTypeEnum type, string message, Guid transactionId)
        => SafeLogAsync(() => LogInTransactionAsync(LogCategoryEnum.Exhaustive, type, message, transactionId),
            LogCategoryEnum.Exhaustive);
        // Log with category
        private Task LogInTransactionAsync(LogCategoryEnum category, LogTypeEnum type, string message, Guid transactionId)
        => SafeLogAsync(async () =>
        {
            // The analyzer step runs immediately, before and apart from the insert tied to
            // transactionId.
            await SafeAddToAnalyzerAsync(category, type, message);
            await LoggerDatabaseManager.Instance.InsertAsync(transactionId, category, type, message);
        },
            category);

        /// <summary>
        /// Holds the same lock as SetLogTypes so the check reads a complete list.
        /// </summary>
        private bool CheckExistingLog(LogCategoryEnum logType)
        {
            lock (_logTypesLock)
            {
                return _availableLogTypes.Contains(logType);
            }
        }

        /// <summary>
        /// Filters only; exceptions from the delegate, such as a failing database insert, reach the
        /// caller.
        /// </summary>
        private async Task SafeLogAsync(Func<Task> logFunc, LogCategoryEnum logCategory)
        {
            if (!CheckExistingLog(logCategory))
            {
                return;
            }
            await logFunc.Invoke();
        }
        #endregion

        #endregion

        #region Activity Log Methods

        public Task ActivityLogBarcodeReadAsync(string barcode)
        => SafeAddActivityLogAsync(() => ActivityLoggerManager.InsertBarcodeReadLogAsync(barcode));
        public Task ActivityLogScreenEnteredAsync(string screenName)
        => SafeAddActivityLogAsync(() => ActivityLoggerManager.InsertScreenEnteredLogAsync(screenName));
        public Task ActivityLogViewSwitchedAsync(string viewName)
        => SafeAddActivityLogAsync(() => ActivityLoggerManager.InsertViewSwitchedLogAsync(viewName));
        public Task ActivityLogScreenCancelledAsync(string screenName)
        => SafeAddActivityLogAsync(() => ActivityLoggerManager.InsertScreenCancelledLogAsync(screenName));
        public Task ActivityLogToolbarItemAsync(string screenName, string viewName, string option)
        => SafeAddActivityLogAsync(() => ActivityLoggerManager.InsertToolBaritemLogAsync(screenName, viewName, option));

        /// <summary>
        /// Unlike SafeLogAsync, this wraps the category check and the insert in a catch-all, so
        /// activity logging never throws; a null delegate ends in an exception that the catch
        /// absorbs.
        /// </summary>
        private async Task SafeAddActivityLogAsync(Func<Task> addFunc)
        {
            try
            {
                if (!CheckExistingLog(LogCategoryEnum.Activity))
                {
                    return;
                }
                await addFunc?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Analyzer

        /// <summary>
        /// Recursion depth at which GetExceptionDetails returns an empty dictionary.
        /// </summary>
        protected int MaxInnerExceptionsCount => 10;

        /// <summary>
        /// Builds the property dictionary first, then branches on severity; every failure,
        /// including device or user resolution inside GetAnalyzerData, is swallowed.
        /// </summary>
        private async Task SafeAddToAnalyzerAsync(LogCategoryEnum category, LogTypeEnum type, string message = "", Exception ex = null)
        {
            try
            {
                var data = GetAnalyzerData(type, message, ex);

                if (type == LogTypeEnum.Error || type == LogTypeEnum.Fatal)
                {
                    // Error and Fatal entries are sent only when Crashes is enabled.
                    if (!await Crashes.IsEnabledAsync())
                        return;

                    // An error logged without an exception sends nothing here; only exceptions
                    // reach TrackError, carrying the dictionary as properties.
                    if (ex != null)
                        Crashes.TrackError(ex, data);
                }
                else
                {
                    // Info and other non-error types only check whether Analytics is enabled; no
                    // event is tracked on this path.
                    if (!await Analytics.IsEnabledAsync())
                        return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Always carries deviceID, userID and type; userID is empty when no user or username is
        /// available, and message is added only when non-empty.
        /// </summary>
        private IDictionary<string, string> GetAnalyzerData(LogTypeEnum type, string message, Exception ex = null)
        {
            var result = new Dictionary<string, string>() {
                { "deviceID", DeviceService.DeviceId },
                { "userID", LoggedUser?.User?.Username ?? ""},
                { "type", type.ToString() },
            };

            if (!string.IsNullOrEmpty(message))
                result["message"] = message;

            try
            {
                if (ex?.Data != null)
                {
                    // Exception.Data entries are written after the fixed ones, so a key such as
                    // "type" overwrites them; a null value throws, and the catch leaves the keys
                    // copied so far.
                    foreach (var key in ex.Data.Keys)
                        result[key.ToString()] = ex.Data[key].ToString();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Character limit applied to the message and stack trace in GetExceptionDetails.
        /// </summary>
        protected int DetailsMaxLength = 64;

        /// <summary>
        /// Returns the type name plus message and stack trace cut to DetailsMaxLength; a
        /// 100-character message keeps its first 64 characters, and a null stack trace becomes an
        /// empty string.
        /// </summary>
        private IDictionary<string, string> GetExceptionDetails(Exception ex, int innerExceptionsCount = 0)
        {
            if (innerExceptionsCount == MaxInnerExceptionsCount)
                return new Dictionary<string, string>();

            var stackTrace = ex.StackTrace ?? string.Empty;
            var result = new Dictionary<string, string>()
            {
                { "Name", ex.GetType().Name },
                { "Message", ex.Message.Substring(0, Math.Min(ex.Message.Length, DetailsMaxLength)) },
                { "StackTrace", stackTrace.Substring(0, Math.Min(stackTrace.Length, DetailsMaxLength)) }
            };

            return result;
        }

        #endregion

        /// <summary>
        /// Shared instance used by MethodLog and by the trace methods below.
        /// </summary>
        public static LoggingManager Instance = new LoggingManager();

        #region Trace log

        /// <summary>
        /// Always logs outside a transaction, because no transaction id is passed.
        /// </summary>
        public Task LogExecutionTraceAsync(string message, string context)
            => LogTaggedTraceAsync(ExecutionTraceTag, message, context);
        /// <summary>
        /// Builds "[traceTag] [context] message". For example, context "Sync" and message "start"
        /// give "[1779] [Sync] start". The entry goes to Exhaustive through the shared Instance,
        /// either within the given transaction or on its own.
        /// </summary>
        private async Task LogTaggedTraceAsync(string traceTag, string message, string context, Guid? transactionId = null)
        {
            var newMessage = $"[{traceTag}] [{context}] {message}";
            if (transactionId != null)
                await Instance.InfoInTransactionAsync(newMessage, transactionId.Value);
            else
                await Instance.InfoAsync(newMessage);
        }
        #endregion
    }

    /// <summary>
    /// Writes enter, check, error and exit entries for one named method under a fixed category,
    /// using the shared LoggingManager instance.
    /// </summary>
    public class MethodLog
    {
        string _method;
        string _context;
        LogCategoryEnum _logType;

        /// <summary>
        /// With context "Sync" and method "Upload" this gives "Sync Upload"; with an empty context
        /// it is just "Upload".
        /// </summary>
        string FullMethodName
        {
            get
            {
                if (string.IsNullOrEmpty(_context))
                    return _method;
                else
                    return string.Format("{0} {1}", _context, _method);
            }
        }

        /// <summary>
        /// Defaults to no context and the Synchronization category.
        /// </summary>
        public MethodLog(string methodName)
            : this(methodName, string.Empty, LogCategoryEnum.Synchronization) { }
        public MethodLog(string methodName, string context, LogCategoryEnum logType)
        {
            _context = context;
            _method = methodName;
            _logType = logType;
        }

        public async Task LogEnterAsync(params string[] parameters)
            => await LogMethodAsync(string.Format("{0} entered", FullMethodName), parameters);
        public async Task LogPointAsync(params string[] parameters)
            => await LogMethodAsync(string.Format("{0} check", FullMethodName), parameters);
        public async Task LogErrorAsync(Exception ex, params string[] parameters)
            => await LogMethodAsync(string.Format("{0} error", FullMethodName), ex, parameters);
        public async Task LogExitAsync(params string[] parameters)
            => await LogMethodAsync(string.Format("{0} exited", FullMethodName), parameters);

        private async Task LogMethodAsync(string message, params string[] parameters)
        => await LogMethodAsync(message, null, parameters);

        /// <summary>
        /// Appends one numbered placeholder per parameter, so "Upload entered" with two parameters
        /// becomes "Upload entered, {0}, {1}", which SafeFormatTemplate then fills.
        /// </summary>
        private async Task LogMethodAsync(string message, Exception ex, params string[] parameters)
        {
            var formattedMessage = new StringBuilder(message);
            for (var i = 0; i < parameters.Count(); i++)
                formattedMessage.Append($", {{{i}}}");

            await LogMethodAsync(_logType, formattedMessage.ToString(), ex, parameters);
        }

        private async Task LogMethodAsync(LogCategoryEnum logType, string message, Exception ex,
            params string[] parameters)
        {
            // Database, FileCheck, Images and Synchronization choose their exception or info
            // method by whether ex is null; Routing, Geocoding, PushNotifications and Activity
            // have no case and fall to the default.
            switch (logType)
            {
                case LogCategoryEnum.Database:
                    if (ex != null)
                        await LoggingManager.Instance.LogDBExceptionAsync(message, ex, parameters);
                    else
                        await LoggingManager.Instance.LogDBInfoAsync(message, parameters);
                    break;
                case LogCategoryEnum.FileCheck:
                    if (ex != null)
                        await LoggingManager.Instance.LogFileCheckExceptionAsync(message, ex, parameters);
                    else
                        await LoggingManager.Instance.LogFileCheckInfoAsync(message, parameters);
                    break;
                case LogCategoryEnum.Images:
                    if (ex != null)
                        await LoggingManager.Instance.LogImagesExceptionAsync(message, ex, parameters);
                    else
                        await LoggingManager.Instance.LogImagesInfoAsync(message, parameters);
                    break;
                case LogCategoryEnum.FatalErrors:
                    // Always calls FatalAsync, even when ex is null, and FatalAsync files the
                    // entry under Exhaustive rather than FatalErrors.
                    await LoggingManager.Instance.FatalAsync(ex, message, parameters);
                    break;
                case LogCategoryEnum.Synchronization:
                    if (ex != null)
                        await LoggingManager.Instance.LogSyncExceptionAsync(message, ex, parameters);
                    else
                        await LoggingManager.Instance.LogSyncInfoAsync(message, parameters);
                    break;
                case LogCategoryEnum.Exhaustive:
                default:
                    // Entries here are logged under Exhaustive whatever category the MethodLog was
                    // built with.
                    if (ex != null)
                        await LoggingManager.Instance.ErrorAsync(ex, message, parameters);
                    else
                        await LoggingManager.Instance.InfoAsync(message, parameters);
                    break;
            }
        }
    }
}
