using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Storage.Core;
using SQLite;
using MvvmCross;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel;
using JalvaNex.Libraries.Utilities.Extensions;
using IDevice = JalvaNex.Plugins.Device.Core.IDevice;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    /// <summary>
    ///     Class using SQLite to represent a database.
    /// </summary>
    /// It's implemented using the singleton pattern to have a unique place where we access the db file (Avoiding concurrency
    /// issues).
    /// Has utility methods to create and update the database according to the required version based on the data present
    /// in the ApplicationInfo table
    ///
    public class SQLiteDBConnection
    {
        /// <summary>
        ///     Default Method Name for Logger
        /// </summary>
        protected const string DEFAULT_TAG = "SQLiteDBConnection";

        protected const string METHOD_NAME_CREATE_DB = "CREATEDATABASE";

        protected const string METHOD_NAME_GET_CURRENT_DB_VERSION = "GET_CURRENT_DB_VERSION";

        protected const string METHOD_NAME_UPDATE_DB_VERSION = "UPDATE_DB_VERSION";

        protected const string METHOD_NAME_CLEAR_DB_TO_FORCE_SYNC = "CLEAR_DB_TO_FORCE_SYNC";

        protected const string METHOD_NAME_UPDATE_DB = "UPDATE_DB";

        protected const string METHOD_NAME_INITIALIZE = "INITIALIZE";

        private static SQLiteDBConnection? _instance;

        private string _databasePath = "";

        private IStorageManager? _storageManager;

        private SQLiteConnection? _connection;

        private IConfigurationServiceLoader? _configurationServiceLoader;

        private IDevice? _device;

        /// <summary>
        ///     Gets the instance, public way to get a reference.
        /// </summary>
        /// <value>The instance.</value>
        public static SQLiteDBConnection Instance => _instance ??= new SQLiteDBConnection();

        /// <summary>
        ///     Gets the storage manager. Its the gateway to access the SQLite Database file
        /// </summary>
        /// <value>The storage manager.</value>
        protected IStorageManager StorageManager => _storageManager ?? (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());

        /// <summary>
        /// Always true, so every caller shares _connection and the ExecuteNewConnection branches
        /// never run. Serialization relies entirely on SQLiteLock.Semaphore.
        /// </summary>
        protected bool UseSingleConnection => true; // Initialy was false, but we had concurrency problems with the adapters and we needed to serialize all the access to the database

        /// <summary>
        ///     Gets the connection instance
        /// </summary>
        /// <value>The connection.</value>
        protected SQLiteConnection? Connection => _connection;

        protected IConfigurationServiceLoader ConfigurationServiceLoader => _configurationServiceLoader ?? (_configurationServiceLoader = Mvx.IoCProvider.Resolve<IConfigurationServiceLoader>());

        /// <summary>
        /// Unlike the other services, this is resolved from the IoC container on every access
        /// rather than cached.
        /// </summary>
        protected INotificationService NotificationManager => Mvx.IoCProvider.Resolve<INotificationService>();

        public IDevice Device => _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());

        /// <summary>
        ///     Initializes a new instance of the <see cref="SQLiteDBConnection" /> class.
        /// </summary>
        /// <remarks>Private Constructor of the singleton</remarks>
        private SQLiteDBConnection()
        {
        }

        /// <summary>
        /// Pass false when the caller already holds SQLiteLock.Semaphore. With true, the steps
        /// would re-enter SafeExecuteAsync and wait on the semaphore this caller has not released.
        /// </summary>
        internal async Task EnsureConnectionIsInitializedAsync(bool callInSafeExecute = true)
        {
            if (Connection != null)
                // Already initialized
                return;
            // The field is assigned before the tables are created, because the non-locked paths
            // below read Connection. Once it is set, later calls return early and skip table
            // creation and the version check, even if those steps threw.
            _connection = await CreateConnectionAsync();

            await SafeCreateDatabaseAsync(callInSafeExecute);

            // This must run after table creation. ApplicationInfo has to exist, and hold a version
            // row, before its version can be read.
            await CheckDatabaseVersionAsync(DatabaseConfiguration.DiferentialScripts, DatabaseConfiguration.DatabaseVersion,
                DatabaseConfiguration.SelectVersionCommand, DatabaseConfiguration.UpdateVersionCommand, callInSafeExecute);
        }

        private async Task<SQLiteConnection> CreateConnectionAsync()
        {
            SQLiteConnection? localConnection = null;
            // The device identifier is the encryption key, so this file opens only with the same
            // DeviceId it was created with. Passing false for storeDateTimeAsTicks makes DateTime
            // columns store as text rather than ticks.
            localConnection = new SQLiteConnection(new SQLiteConnectionString(await GetDatabasePathAsync(), false, Device.DeviceId));

            var queryResults = string.Format("PRAGMA journal_mode=DELETE");
            localConnection.ExecuteScalar<string>(queryResults);

            return localConnection;
        }

        private bool VerifyIfDatabaseEncrypted(SQLiteConnection connection)
        {
            try
            {
                // Reading table info forces the key to be checked against the file. A wrong key
                // raises SQLiteException here.
                var queryResults = connection.GetTableInfo("ApplicationInfo");
                return true;
            }
            catch (SQLiteException)
            {
                // In this case the database tried to be encrypted but the encryption key is not the one ours, therefore it raised an exception
                // due to his impossibility of decoding the data.
                return false;
            }
        }

        /// <summary>
        ///     Logs the method start asynchronous.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="extraLogInfo">Extra log information.</param>
        /// <returns>Task.</returns>
        protected static Task LogMethodStartAsync(string methodName, string extraLogInfo = "")
        {
            // For example, "INITIALIZE" with info "x" logs "Start INITIALIZE <x>". With empty info
            // it logs "Start INITIALIZE".
            var logText = string.IsNullOrEmpty(extraLogInfo) ? $"Start {methodName}" : $"Start {methodName} <{extraLogInfo}>";
            return LoggingManager.Instance.LogDBInfoAsync(logText);
        }

        /// <summary>
        ///     Logs the exception asynchronous.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="ex">The ex.</param>
        /// <returns>Task.</returns>
        protected static Task LogExceptionAsync(string methodName, Exception ex)
        {
            return LoggingManager.Instance.LogDBExceptionAsync(methodName, ex);
        }

        /// <summary>
        ///     Logs the method end asynchronous.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="extraLogInfo">Extra log information.</param>
        /// <returns>Task.</returns>
        protected static Task LogMethodEndAsync(string methodName, string extraLogInfo = "")
        {
            var logText = string.IsNullOrEmpty(extraLogInfo) ? $"End {methodName}" : $"End {methodName} <{extraLogInfo}>";
            return LoggingManager.Instance.LogDBInfoAsync(logText);
        }

        /// <summary>
        ///     Executes the action in a new Async SQL connection
        /// </summary>
        /// <param name="actionToExecute">The action to execute.</param>
        /// <returns>Task.</returns>
        internal async Task SafeExecuteAsync(string methodName, Func<string, SQLiteConnection, Task> actionToExecute, string extraLogInfo = "")
        {
            // Task.Run keeps the synchronous SQLite calls off the caller's thread.
            await Task.Run(async () =>
            {
                await LogMethodStartAsync(methodName, extraLogInfo);
                var showDbDeletedNotification = false;
                try
                {
                    // Both SafeExecuteAsync overloads wait on this one semaphore, so database work
                    // runs one operation at a time.
                    await SQLiteLock.Semaphore.WaitAsync();
                    if (UseSingleConnection)
                    {
                        // False, because this method already holds the semaphore.
                        await EnsureConnectionIsInitializedAsync(false);
                        await actionToExecute(methodName, Connection);
                    }
                    else
                        await ExecuteNewConnection(methodName, actionToExecute);
                }
                catch (Exception exception)
                {
                    // This runs before the semaphore is released, so any reinitialization it
                    // triggers happens under the lock. The original exception is still rethrown.
                    showDbDeletedNotification = await CheckDatabaseError();
                    await LogExceptionAsync(methodName, exception);
                    throw;
                }
                finally
                {
                    SQLiteLock.Semaphore.Release();
                    await LogMethodEndAsync(methodName, extraLogInfo);
                    // Here the deleted-database notice is published after the lock is released and
                    // the end is logged, while the exception is still propagating.
                    if (showDbDeletedNotification)
                        await NotificationManager.PublishAsync(new NotificationDeletedDatabaseErrorMessage());
                }
            });
        }

        /// <summary>
        /// Each call opens its own connection and disposes it when the action completes or throws.
        /// </summary>
        private async Task ExecuteNewConnection(string methodName, Func<string, SQLiteConnection, Task> actionToExecute)
        {
            using (var connection = await CreateConnectionAsync())
            {
                await actionToExecute(methodName, connection);
            }
        }

        private async Task<T> ExecuteNewConnection<T>(string methodName, Func<string, SQLiteConnection, Task<T>> funcToExecute)
        {
            T result = default(T);

            using (var connection = await CreateConnectionAsync())
            {
                result = await funcToExecute(methodName, connection);
            }

            return result;
        }

        internal async Task<TSelect> SafeExecuteAsync<TSelect>(string methodName, Func<string, SQLiteConnection, Task<TSelect>> funcToExecute, string extraLogInfo = "")
        {
            return await Task.Run(async () =>
            {
                await LogMethodStartAsync(methodName, extraLogInfo);
                try
                {
                    await SQLiteLock.Semaphore.WaitAsync();

                    if (UseSingleConnection)
                    {
                        await EnsureConnectionIsInitializedAsync(false);
                        return await funcToExecute(methodName, Connection);
                    }
                    else
                    {
                        return await ExecuteNewConnection(methodName, funcToExecute);
                    }
                }
                catch (Exception exception)
                {
                    // Unlike the non-generic overload, the notice is published inside the catch
                    // while the semaphore is still held.
                    var showDbDeletedNotification = await CheckDatabaseError();
                    await LogExceptionAsync(methodName, exception);
                    if (showDbDeletedNotification)
                        await NotificationManager.PublishAsync(new NotificationDeletedDatabaseErrorMessage());
                    throw;
                }
                finally
                {
                    SQLiteLock.Semaphore.Release();
                    await LogMethodEndAsync(methodName, extraLogInfo);
                }
            });
        }

        /// <summary>
        /// Method that checks if there's an error with the DB. For now it's only used to check if the DB has been
        /// inadvertently deleted.
        /// </summary>
        /// <returns>Task</returns>
        private async Task<bool> CheckDatabaseError()
        {
            try
            {
                var storageManager = StorageManager!;
                var dbPath = await GetDatabasePathAsync();
                // A missing file is reported as a deleted database, which shows the user a
                // notification. Any exception during the check is logged and counted as not
                // deleted.
                if (!await storageManager.FileExistsAsync(dbPath))
                {
                    // The connection still opens the deleted file, where no write goes: the
                    // database is made again on a new one.
                    _connection?.Dispose();
                    _connection = null;
                    await EnsureConnectionIsInitializedAsync(false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogDBExceptionAsync(ex.Message, ex);
            }
            return false;
        }

        private async Task<string> GetDatabasePathAsync()
        {
            // _databasePath starts empty. The first call resolves the path under MyDocuments and
            // creates its folder, and later calls reuse the cached value.
            if (string.IsNullOrEmpty(_databasePath))
            {
                _databasePath = StorageManager.NativePath(StorageLocation.MyDocuments, DatabaseConfiguration.DefaultDbPath);

                await StorageManager.EnsureFolderExistsAsync(StorageManager.GetDirectoryName(_databasePath));
            }

            return _databasePath;
        }

        /// <summary>
        ///     Creates the database.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task CreateDatabaseAsync(SQLiteConnection conn)
        {
            // CreateTable creates the table if it is absent and adds missing columns to an
            // existing one, so running this on every initialization keeps existing rows.
            conn.CreateTable<ApplicationInfo>();
            conn.CreateTable<Assistant>();
            conn.CreateTable<AssistantCaptureType>();
            conn.CreateTable<Credentials>();
            conn.CreateTable<FileUpload>();
            conn.CreateTable<Instruction>();
            conn.CreateTable<Message>();
            conn.CreateTable<MobileOperation>();
            conn.CreateTable<OperationType>();
            conn.CreateTable<Parameter>();
            conn.CreateTable<ProfileParameter>();
            conn.CreateTable<ReceiverType>();
            conn.CreateTable<RegionalSetting>();
            conn.CreateTable<ServiceCategory>();
            conn.CreateTable<ServiceEntity>();
            conn.CreateTable<ServiceLocalChange>();
            conn.CreateTable<ServiceReturnType>();
            conn.CreateTable<ServiceTypeCategory>();
            conn.CreateTable<Statistic>();
            conn.CreateTable<StepType>();
            conn.CreateTable<SyncState>();
            conn.CreateTable<UsualExpression>();
            conn.CreateTable<ServiceAssignment>();
            conn.CreateTable<DeviceModelConfiguration>();
            conn.CreateTable<PreClassifyService>();
            conn.CreateTable<Schedule>();
            conn.CreateTable<ServiceType>();
            conn.CreateTable<VehicleType>();
            conn.CreateTable<Platform>();
            // Service Offers
            conn.CreateTable<PlannedRoute>();
            // States
            conn.CreateTable<States>();
            conn.CreateTable<StateParameters>();
            conn.CreateTable<StateParameterValues>();
            // Point Corner
            conn.CreateTable<PointCorner>();
            conn.CreateTable<PointCornerState>();
            // Service Lists
            conn.CreateTable<ServiceListDefinition>();
            conn.CreateTable<ServiceListConfig>();
            // Create application info version if required
            try
            {
                // A count of 0 means there is no version row yet, so one is inserted. Errors are
                // logged and swallowed, so table creation still completes without a version row.
                var queryResults = conn.ExecuteScalar<int>(DatabaseConfiguration.SelectVersionCommand);

                if (queryResults == 0) conn.Execute(DatabaseConfiguration.InsertVersionCommand);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.LogDBExceptionAsync("Error creating database", ex);
            }
        }

        /// <summary>
        ///     Safes the create database.
        /// </summary>
        /// <param name="callInSafeExecute">If it should verify the number amount of pending execution task to avoid deadlocks.</param>
        /// <returns>Task.</returns>
        private async Task SafeCreateDatabaseAsync(bool callInSafeExecute = true)
        {
            if (!callInSafeExecute)
            {
                if (UseSingleConnection)
                    await CreateDatabaseAsync(Connection);
                else
                    await ExecuteNewConnection(METHOD_NAME_CREATE_DB, async (metName, connection) =>
                    {
                        await CreateDatabaseAsync(connection);
                        // The value returned here is discarded. Only the completion of the table
                        // creation matters.
                        return Task.FromResult(true);
                    });
            }
            else
            {
                await SafeExecuteAsync(METHOD_NAME_CREATE_DB, async (methodName, connection) =>
                {
                    await CreateDatabaseAsync(connection);
                    return Task.FromResult(true);
                });
            }
        }

        /// <summary>
        ///     Checks the last version of sql of the application and checks if we need to update the structure of the database.
        /// </summary>
        /// <param name="callInSafeExecute">If it should verify the number amount of pending execution task to avoid deadlocks.</param>
        /// <returns>Task.</returns>
        private async Task<bool> CheckDatabaseVersionAsync(IDictionary<int, string> scriptDB, int requiredVersion, string selectStatement,
            string updateStatement, bool callInSafeExecute = true)
        {
            var localVersion = await SafeGetCurrentVersionAsync(selectStatement, callInSafeExecute);

            // For example, local version 3 with required version 5 drops the tables, recreates
            // them and writes 5. An equal or higher local version changes nothing.
            if (localVersion < requiredVersion)
            {
                // Run DML Statements to recreate/alter fields
                var clearSucessful = await SafeClearDatabaseToForceFullSyncAsync(callInSafeExecute);
                // SafeClearDatabaseToForceFullSyncAsync returns true whenever it does not throw,
                // so this branch runs on every outdated version.
                if (clearSucessful)
                {
                    // The drop removed ApplicationInfo. Recreating it inserts a fresh version row,
                    // because the count reads 0, and that row is then set to requiredVersion.
                    await SafeCreateDatabaseAsync(callInSafeExecute);
                    await SafeUpdateDbVersionAsync(updateStatement, requiredVersion, callInSafeExecute);
                }

                return clearSucessful;
            }

            return true;
        }

        private async Task<int> SafeGetCurrentVersionAsync(string selectCommand, bool callInSafeExecute = true)
        {
            if (!callInSafeExecute)
            {
                if (UseSingleConnection)
                {
                    // Convert.ToInt32 turns a null string into 0, so a missing version row reads
                    // as version 0 and triggers a rebuild. A non-numeric value throws
                    // FormatException.
                    return Convert.ToInt32(Connection.ExecuteScalar<string>(selectCommand));
                }
                else
                    return await ExecuteNewConnection(METHOD_NAME_GET_CURRENT_DB_VERSION, (string metName, SQLiteConnection connection) =>
                    {
                        return Task.FromResult(Convert.ToInt32(connection.ExecuteScalar<string>(selectCommand)));
                    });
            }
            else
            {
                var queryResults = await SafeExecuteAsync(METHOD_NAME_GET_CURRENT_DB_VERSION, (methodName, connection) =>
                {
                    return Task.FromResult(Convert.ToInt32(connection.ExecuteScalar<string>(selectCommand)));
                });
                return queryResults;
            }
        }

        private async Task SafeUpdateDbVersionAsync(string updateCommand, int versaoActual, bool callInSafeExecute = true)
        {
            // The required version is filled into the update command template before either path
            // runs.
            var formattedCommand = updateCommand.SafeFormatTemplate(versaoActual);
            if (!callInSafeExecute)
            {
                if (UseSingleConnection)
                {
                    Connection.Execute(formattedCommand);
                }
                else
                    await ExecuteNewConnection(METHOD_NAME_UPDATE_DB_VERSION, (string metName, SQLiteConnection connection) =>
                    {
                        connection.Execute(formattedCommand);
                        return Task.FromResult(true);
                    });
            }
            else
            {
                await SafeExecuteAsync(METHOD_NAME_UPDATE_DB_VERSION, (methodName, connection) =>
                {
                    connection.Execute(formattedCommand);
                    return Task.FromResult(true);
                });
            }
        }

        /// <summary>
        ///     Safes the force full synchronize.
        /// </summary>
        /// <param name="callInSafeExecute">If it should verify the number amount of pending execution task to avoid deadlocks.</param>
        /// <returns>Task.</returns>
        private async Task<bool> SafeClearDatabaseToForceFullSyncAsync(bool callInSafeExecute = true)
        {
            // Only droping tables because of the last synchronization time.
            if (!callInSafeExecute)
            {
                if (UseSingleConnection)
                    ClearDatabaseTables(Connection);
                else
                    await ExecuteNewConnection(METHOD_NAME_CLEAR_DB_TO_FORCE_SYNC, (string metName, SQLiteConnection connection) =>
                    {
                        ClearDatabaseTables(connection);
                        return Task.FromResult(true);
                    });
            }
            else
            {
                // The lambda has no await, so the drop runs synchronously inside the lock.
                await SafeExecuteAsync(METHOD_NAME_CLEAR_DB_TO_FORCE_SYNC, async (methodName, connection) => { ClearDatabaseTables(connection); });
            }

            return true;
        }

        /// <summary>
        /// Clears the database tables active
        /// </summary>
        /// <param name="connection">The connection</param>
        private void ClearDatabaseTables(SQLiteConnection connection)
        {
            // Only these tables are dropped on a version upgrade. MobileOperation, PlannedRoute,
            // PointCorner, PointCornerState, ServiceListDefinition and ServiceListConfig are
            // created but not dropped here, so their rows survive.
            connection.DropTable<ApplicationInfo>();
            connection.DropTable<Assistant>();
            connection.DropTable<AssistantCaptureType>();
            connection.DropTable<Credentials>();
            connection.DropTable<FileUpload>();
            connection.DropTable<Instruction>();
            connection.DropTable<Message>();
            connection.DropTable<OperationType>();
            connection.DropTable<Parameter>();
            connection.DropTable<ProfileParameter>();
            connection.DropTable<ReceiverType>();
            connection.DropTable<RegionalSetting>();
            connection.DropTable<ServiceCategory>();
            connection.DropTable<ServiceEntity>();
            connection.DropTable<ServiceLocalChange>();
            connection.DropTable<ServiceReturnType>();
            connection.DropTable<ServiceTypeCategory>();
            connection.DropTable<Statistic>();
            connection.DropTable<StepType>();
            connection.DropTable<SyncState>();
            connection.DropTable<UsualExpression>();
            connection.DropTable<ServiceAssignment>();
            connection.DropTable<DeviceModelConfiguration>();
            connection.DropTable<PreClassifyService>();
            connection.DropTable<Schedule>();
            connection.DropTable<ServiceType>();
            connection.DropTable<VehicleType>();
            connection.DropTable<Platform>();
            //States
            connection.DropTable<States>();
            connection.DropTable<StateParameters>();
            connection.DropTable<StateParameterValues>();
        }
    }
}
