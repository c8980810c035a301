/*
 * Writes app log entries into a SQLite file that rolls over each day and is opened with the device
 * id as key. Entries are written either immediately or buffered in in-memory transactions that are
 * later committed or discarded as a group. Each write first runs InitializeAsync, which picks
 * today's file path, opens or reopens the shared connection and creates the tables. On the first
 * pass it also wipes the data when the stored version is below DatabaseVersion. All database work
 * then goes through SafeExecute, which runs on the thread pool under the process-wide
 * SQLiteLock.LogsSemaphore and turns every exception into a default result.
 */
namespace PelviDor.Mobile.Libraries.Logging
{
    using PelviDor.Mobile.Libraries.Logging.DBModel;
    using PelviDor.Mobile.Libraries.Utilities;
    using JalvaNex.Libraries.Utilities.Extensions;
    using JalvaNex.Plugins.Device.Core;
    using JalvaNex.Plugins.Logger.Core;
    using JalvaNex.Plugins.Storage.Core;
    using MvvmCross;
    using MvvmCross.Base;
    using MvvmCross.Logging;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class LoggerDatabaseManager
    {
        /// <summary>
        /// Shared by all callers; every access to this list is done while holding a lock on it.
        /// </summary>
        private List<LogTransaction> _transactions = new List<LogTransaction>();

        /// <summary>
        /// Mutable public static field through which callers reach the shared manager.
        /// </summary>
        public static LoggerDatabaseManager Instance = new LoggerDatabaseManager();

        #region Database Versions Scripts
        /// <summary>
        /// Passed to CheckDatabaseVersionAsync as the script map, but nothing here adds entries and
        /// that method never reads it, so an outdated database is wiped rather than migrated.
        /// </summary>
        public static readonly IDictionary<int, string> DiferentialScripts = new Dictionary<int, string>();
        #endregion

        /// <summary>
        /// While false, InitializeAsync also runs the version check; once true, only the daily file
        /// setup can rerun, and only when the path changes.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Path the tables were last created in, compared with GetDatabasePath to detect the daily
        /// rollover.
        /// </summary>
        private string _currentDatabasePath = "";
        /// <summary>
        /// Stamped by CreateConnectionAsync; a connection opened on an earlier day is replaced on
        /// the next rollover.
        /// </summary>
        private DateTime _currentDatabaseCreationDate = DateTime.MinValue;

        /// <summary>
        /// Lets only one InitializeAsync run at a time, so concurrent inserts cannot both open a
        /// connection or create tables for the same day.
        /// </summary>
        private readonly SemaphoreSlim _initializationSemaphore = new SemaphoreSlim(1, 1);

        // Data Base
        private const string DatabaseName = "{0}_logs.db";
        /// <summary>
        /// Relative to local storage; {0} receives FormattedDateTime, giving one file per local
        /// calendar day such as Logs/yyyyMMdd_logs.db.
        /// </summary>
        private const string DefaultDBPAth = "Logs/{0}_logs.db";

        /// <summary>
        /// Uses local time, so the file switches at local midnight.
        /// </summary>
        private string FormattedDateTime => DateTime.Now.ToString("yyyyMMdd");

        private ILogger _logger;
        /// <summary>
        /// Resolved from the MvvmCross container on first use and cached, so the registration must
        /// exist before the first log call.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = Mvx.IoCProvider.Resolve<ILogger>());

        /// <summary>
        /// Unlike the other services, this one is resolved again on every access.
        /// </summary>
        protected IMvxJsonConverter JsonConverter => Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

        private IStorageManager _storageManager;
        protected IStorageManager StorageManager => _storageManager ?? (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        private IDevice _deviceService;
        protected IDevice DeviceService => _deviceService ?? (_deviceService = Mvx.IoCProvider.Resolve<IDevice>());
        /// <summary>
        /// The database key depends on the device id, so that same id is needed to reopen a log
        /// file.
        /// </summary>
        protected string Password => DeviceService.DeviceId;

        // Version Statements
        public static string SelectVersionCommand => "SELECT value FROM ApplicationInfo WHERE key = 1";

        public static string UpdateVersionCommand => "UPDATE ApplicationInfo SET value = {0} WHERE key = 1";

        /// <summary>
        /// Built on each access from the current DatabaseVersion, so a fresh file starts at the
        /// required version and is not wiped.
        /// </summary>
        public static string InsertVersionCommand => $"INSERT INTO ApplicationInfo (key, value) VALUES (1, {DatabaseVersion})";

        /// <summary>
        /// Raising this above the version stored in an existing file makes the next first
        /// initialization delete all rows from both tables.
        /// </summary>
        public static int DatabaseVersion { get; } = 119;

        protected bool UseSingleConnection { get; } = true;

        /// <summary>
        /// Null until the first CreateConnectionAsync; while it is null, SafeExecute falls back to
        /// a temporary connection.
        /// </summary>
        protected SQLiteConnection Connection => _connection;

        #region Method Names

        protected const string DEFAULT_TAG = "SQLiteDBConnection";

        protected const string METHOD_NAME_CREATE_DB = "CREATEDATABASE";

        protected const string METHOD_NAME_GET_CURRENT_DB_VERSION = "GET_CURRENT_DB_VERSION";
        protected const string METHOD_NAME_UPDATE_DB_VERSION = "UPDATE_DB_VERSION";

        protected const string METHOD_NAME_CLEAR_DB = "CLEAR_DB";
        protected const string METHOD_NAME_UPDATE_DB = "UPDATE_DB";

        protected const string METHOD_NAME_INITIALIZE = "INITIALIZE";

        protected const string METHOD_NAME_INSERT = "INSERT";

        #endregion

        private SQLiteConnection _connection;
        
        /// <summary>
        /// Runs before every insert; after the first call of a day both conditions are false, so it
        /// only takes and releases the semaphore.
        /// </summary>
        private async Task InitializeAsync()
        {
            try
            {
                await _initializationSemaphore.WaitAsync();

                var databasePath = GetDatabasePath();

                // True on first use and when the date moves on; for example, the first insert
                // after midnight gets a new path and so a new file.
                if (!_initialized || _currentDatabasePath != databasePath)
                {
                    await StorageManager.EnsureFolderExistsAsync(StorageManager.GetDirectoryName(databasePath));

                    // Reopens only when there is no connection or it was opened on an earlier day;
                    // CreateConnectionAsync already stores the result in _connection.
                    if (Connection == null || _currentDatabaseCreationDate.Date != DateTime.Today)
                        _connection = await CreateConnectionAsync();

                    await CreateDatabaseAsync();
                    _currentDatabasePath = databasePath;
                }

                // Runs once per process, not per daily file; new daily files get their version row
                // from CreateDatabaseAsync instead.
                if (!_initialized)
                    await CheckDatabaseVersionAsync(DiferentialScripts, DatabaseVersion, SelectVersionCommand, UpdateVersionCommand);

                _initialized = true;
            }
            finally
            {
                _initializationSemaphore.Release();
            }
        }

        private async Task CreateDatabaseAsync()
        {
            await SafeExecute(METHOD_NAME_CREATE_DB,
                async (methodName, connection) =>
                {
                    connection.CreateTable<ApplicationInfo>();
                    connection.CreateTable<Log>();

                    try
                    {
                        // A zero result, as for a new file with no version row, inserts
                        // DatabaseVersion; failures here are only reported through LoggingManager.
                        if (connection.ExecuteScalar<int>(SelectVersionCommand) == 0)
                            connection.Execute(InsertVersionCommand);
                    }
                    catch (Exception ex)
                    {
                        await LoggingManager.Instance.LogDBExceptionAsync($@"Error creating database", ex);
                    }

                    return Task.FromResult(true);
                }
            );
        }

        private Task<SQLiteConnection> CreateConnectionAsync()
        {
            // Opens today's path with the device id as key; the false argument is sqlite-net's
            // storeDateTimeAsTicks flag, so DateTime columns are stored as text.
            SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionString(GetDatabasePath(), false, key: Password));

            // Setting pragmas
            var pragma = string.Format("PRAGMA journal_mode=DELETE");
            connection.ExecuteScalar<string>(pragma);

            // Every caller, ExecuteNewConnection included, replaces the shared connection and its
            // creation stamp here.
            _connection = connection;
            _currentDatabaseCreationDate = DateTime.Now;

            return Task.FromResult(connection);
        }

        /// <summary>
        /// Example: a stored version of 118 against the required 119 clears both tables and then
        /// records 119, while an equal or higher stored version leaves the data untouched.
        /// </summary>
        private async Task<bool> CheckDatabaseVersionAsync(IDictionary<int, string> scriptDB, int requiredVersion, string selectStatement, string updateStatement)
        {
            var currentVersion = await GetCurrentVersionAsync(selectStatement);

            if (currentVersion < requiredVersion)
            {
                var clearSucessful = await ClearDatabaseAsync();

                if (clearSucessful)
                    await UpdateDbVersionAsync(updateStatement, requiredVersion);

                return clearSucessful;
            }

            return true;
        }

        private Task<int> GetCurrentVersionAsync(string selectCommand)
        {
            return SafeExecute(METHOD_NAME_GET_CURRENT_DB_VERSION,
                (methodName, connection) =>
                {
                    // A missing value converts to 0, and a failed query also gives 0 because
                    // SafeExecute returns default; either way the version counts as outdated and
                    // leads to a wipe.
                    return Convert.ToInt32(connection.ExecuteScalar<string>(selectCommand));
                }
            );
        }

        private Task UpdateDbVersionAsync(string updateCommand, int versaoActual)
        {
            return SafeExecute(METHOD_NAME_UPDATE_DB_VERSION,
                (methodName, connection) =>
                {
                    connection.Execute(updateCommand.SafeFormatTemplate(versaoActual));
                    return true;
                }
            );
        }

        /// <summary>
        /// Opens a connection through CreateConnectionAsync for one callback and disposes it when
        /// the using block ends.
        /// </summary>
        internal async Task ExecuteNewConnection(String methodName, Action<string, SQLiteConnection> actionToExecute)
        {
            using (SQLiteConnection connection = (await CreateConnectionAsync()))
            {
                actionToExecute(methodName, connection);
            }
        }

        internal async Task<T> ExecuteNewConnection<T>(String methodName, Func<string, SQLiteConnection, Task<T>> funcToExecute)
        {
            T ret = default(T);

            using (SQLiteConnection connection = (await CreateConnectionAsync()))
            {
                // Awaited inside the using block, so the connection stays open for the callback's
                // whole asynchronous work.
                ret = await funcToExecute(methodName, connection);
            }

            return ret;
        }

        public string GetDatabasePath()
        {
            // Recomputed from the current date on every call, which is how InitializeAsync notices
            // the rollover.
            return StorageManager.NativePath(StorageLocation.Local, string.Format(DefaultDBPAth, FormattedDateTime));
        }

        /// <summary>
        /// Deletes rows but keeps the tables; it reports true unconditionally, since SafeExecute
        /// hides any failure.
        /// </summary>
        private async Task<bool> ClearDatabaseAsync()
        {
            await SafeExecute(METHOD_NAME_CLEAR_DB,
                (methodName, connection) =>
                {
                    connection.DeleteAll<ApplicationInfo>();
                    connection.DeleteAll<Log>();
                }
            );

            return true;
        }

        /// <summary>
        /// The work runs on the thread pool, waits on the global LogsSemaphore and uses the shared
        /// connection when there is one. Any exception becomes default(TSelect), for example 0 for
        /// an int.
        /// </summary>
        private Task<TSelect> SafeExecute<TSelect>(string methodName, Func<string, SQLiteConnection, TSelect> funcToExecute, string extraLogInfo = "")
        {
            return Task.Run(async () =>
            {
                try
                {
                    await SQLiteLock.LogsSemaphore.WaitAsync();

                    if (Connection != null)
                        return funcToExecute(methodName, Connection);
                    else
                        return await ExecuteNewConnection(methodName, (metName, connection) => { return Task.FromResult(funcToExecute(metName, connection)); });
                }
                catch (Exception)
                {
                    return default(TSelect);
                }
                finally
                {
                    // Released in finally even when the callback throws, so a failed query does
                    // not block later log writes.
                    SQLiteLock.LogsSemaphore.Release();
                }
            });
        }

        /// <summary>
        /// Same flow without a result; exceptions are discarded entirely, so callers cannot tell
        /// whether the write happened.
        /// </summary>
        private Task SafeExecute(string methodName, Action<string, SQLiteConnection> actionToExecute, string extraLogInfo = "")
        {
            return Task.Run(async () =>
            {
                try
                {
                    await SQLiteLock.LogsSemaphore.WaitAsync();

                    if (Connection != null)
                        actionToExecute(methodName, Connection);
                    else
                        await ExecuteNewConnection(methodName, (metname, connection) => { actionToExecute(metname, connection); });
                }
                catch (Exception)
                {

                }
                finally
                {
                    SQLiteLock.LogsSemaphore.Release();
                }
            });
        }

        #region Insert into database

        public async Task InsertAsync(LogCategoryEnum category, LogTypeEnum type, string message, Exception e)
        {
            // The entry is built before initialization, so its Date and Id reflect the call time
            // rather than the write time.
            var entity = GetLog(category, type, message, e);

            await InitializeAndExecuteAsync(METHOD_NAME_INSERT, (methodName, connection) =>
            {
                connection.Insert(entity);
            });
        }

        public async Task InsertAsync(LogCategoryEnum category, LogTypeEnum type, string message)
        {
            var entity = GetLog(category, type, message);

            await InitializeAndExecuteAsync(METHOD_NAME_INSERT, (methodName, connection) =>
            {
                connection.Insert(entity);
            });
        }

        /// <summary>
        /// Buffers the entry in an open transaction without touching the database; it is written
        /// only by CommitTransactionAsync.
        /// </summary>
        public async Task InsertAsync(Guid transactionId, LogCategoryEnum category, LogTypeEnum type, string message)
        {
            var transaction = GetTransaction(transactionId);

            if (transaction == null)
            {
                // An unknown or already finished id falls back to an immediate insert instead of
                // dropping the message.
                PelviDorLoggingLog.Instance.Log(MvxLogLevel.Warn, () => "No transaction was found. The log will be inserted directly into the database", null);
                await InsertAsync(category, type, message);
                return;
            }

            var log = GetLog(category, type, message);

            transaction.Logs.Add(log);
        }

        #endregion

        #region Helper Methods

        private async Task InitializeAndExecuteAsync(string methodName, Action<string, SQLiteConnection> actionToExecute)
        {
            // Initialization must come first so that the shared connection points at today's file
            // before the action runs.
            await InitializeAsync();
            await SafeExecute(methodName, actionToExecute, typeof(Log).Name);
        }

        private string GetSerializedException(Exception e)
        {
            var serializableEx = new SerializableException(e);
            var serialized = JsonConverter.SerializeObject(serializableEx);

            if (string.IsNullOrEmpty(serialized))
                return "";

            return serialized;
        }

        private Log GetLog(LogCategoryEnum category, LogTypeEnum type, string message, Exception e = null)
        {
            // The Exception column is null when no exception was passed, and an empty string when
            // serialization produced nothing.
            var serializedEx = e != null ? GetSerializedException(e) : null;

            return new Log()
            {
                Category = category.GetIntValue(),
                Date = DateTime.Now.GetCurrentDateTime(),
                Description = message,
                Id = Guid.NewGuid(),
                Type = type.GetIntValue(),
                Exception = serializedEx
            };
        }

        #endregion

        #region Transaction Methods

        /// <summary>
        /// This method creates a new transaction
        /// </summary>
        /// <returns>The ID for the new transaction</returns>
        public Guid CreateNewTransaction()
        {
            var transaction = new LogTransaction();
            lock (_transactions)
                _transactions.Add(transaction);

            // Callers keep this id to add logs and later commit or roll back.
            return transaction.Id;
        }

        /// <summary>
        /// Executes all the logs associated with a transaction (only if the transaction exists)
        /// </summary>
        /// <param name="transactionId">The if of the transaction that will be executed</param>
        public async Task CommitTransactionAsync(Guid transactionId)
        {
            var transaction = GetTransaction(transactionId);

            if (transaction == null)
                return;

            // Passing true makes sqlite-net write the whole batch inside one SQLite transaction.
            await InitializeAndExecuteAsync(METHOD_NAME_INSERT, (methodName, connection) => connection.InsertAll(transaction.Logs, true));

            // Removal happens whether or not the insert succeeded, since SafeExecute hides
            // failures; the id is unknown to later calls after this.
            lock (_transactions)
                _transactions.Remove(transaction);
        }

        /// <summary>
        /// This method removes the transacion logs from the transaction list (they will never be executed)
        /// </summary>
        /// <param name="transactionId">The id to be removed</param>
        public void RollbackTransaction(Guid transactionId)
        {
            // Buffered logs are discarded with no database access; an unknown id only produces
            // GetTransaction's warning.
            var transaction = GetTransaction(transactionId);

            if (transaction == null)
                return;

            lock (_transactions)
                _transactions.Remove(transaction);
        }

        private LogTransaction GetTransaction(Guid transactionId)
        {
            LogTransaction transaction;
            // Only the lookup holds the list lock; the warning below is logged outside it, and
            // null is returned for an unknown id.
            lock (_transactions)
                transaction = _transactions.SafeFirstOrDefault(t => t.Id == transactionId);

            if (transaction == null)
            {
                PelviDorLoggingLog.Instance.Log(MvxLogLevel.Warn, () => $"There was no log transaction associated with this id '{transactionId}'", null);
            }

            return transaction;
        }
        #endregion
    }
}
