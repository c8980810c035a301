/*
 * Records user activity (barcode reads, screen entries and cancellations, view switches, toolbar
 * taps) as rows in a SQLite database file named after the current day, and sends each event to App
 * Center Analytics. Each public Insert method builds an ActivityLog row, calls InitializeAsync to
 * open or roll over the day's connection and create the tables, writes the row through
 * SafeExecute, and then sends the event. SafeExecute runs work on a thread-pool task while holding
 * the shared ActivitySemaphore and swallows exceptions, so a failure yields a default result
 * instead of an error. The first initialization compares the stored schema version with
 * DatabaseVersion and clears the tables when the stored one is lower. Services are resolved lazily
 * from the MvvmCross IoC container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Logger.Core;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross.Base;
using SQLite;

namespace PelviDor.Mobile.Libraries.Logging
{
    public class ActivityLoggerManager
    {
        /// <summary>
        /// Static and shared by every instance; it is handed to CheckDatabaseVersionAsync as its
        /// scriptDB argument.
        /// </summary>
        public static readonly IDictionary<int, string> DiferentialScripts = new Dictionary<int, string>();

        private bool _initialized;
        private const string DatabaseName = "{0}_activity.db";

        public const string ActivityLogPath = "Logs/";
        /// <summary>
        /// Relative to app data; the placeholder takes the yyyyMMdd form of today's date, which
        /// gives one database file per calendar day.
        /// </summary>
        private const string DefaultDBPAth = "Logs/{0}_activity.db";

        protected const string DEFAULT_TAG = "SQLiteDBConnection";
        protected const string METHOD_NAME_CREATE_DB = "CREATEDATABASE";
        protected const string METHOD_NAME_GET_CURRENT_DB_VERSION = "GET_CURRENT_DB_VERSION";
        protected const string METHOD_NAME_UPDATE_DB_VERSION = "UPDATE_DB_VERSION";
        protected const string METHOD_NAME_CLEAR_DB = "CLEAR_DB";

        protected const string METHOD_NAME_UPDATE_DB = "UPDATE_DB";
        protected const string METHOD_NAME_INITIALIZE = "INITIALIZE";

        protected const string METHOD_NAME_INSERT = "INSERT";

        protected const string BARCODE_READ_DESCRIPTION = "Barcode read\u00A0{0}";
        protected const string SCREEN_CANCELLED_DESCRIPTION = "Screen cancelled\u00A0{0}";
        protected const string SCREEN_ENTERED_DESCRIPTION = "Screen entered\u00A0{0}";
        protected const string TOOLBAR_ITEM_DESCRIPTION = "Toolbar item {0}";
        protected const string VIEW_SWITCHED_DESCRIPTION = "View switched\u00A0{0}";
        protected const string BARCODE_READ_EVENT_NAME = "BarcodeRead";
        protected const string SCREEN_CANCELLED_EVENT_NAME = "ScreenCancelled";
        protected const string SCREEN_ENTERED_EVENT_NAME = "ScreenEntered";
        protected const string TOOLBAR_ITEM_EVENT_NAME = "ToolbarItem";
        protected const string VIEW_SWITCHED_EVENT_NAME = "ViewSwitched";

        /// <summary>
        /// Uses local time, so the database path changes at local midnight, and InitializeAsync
        /// treats that change as a signal to re-initialize.
        /// </summary>
        private string FormattedDateTime => DateTime.Now.ToString("yyyyMMdd");
        private ILogger _logger;
        /// <summary>
        /// Resolved from the IoC container on first use and then cached; JsonConverter below is
        /// resolved again on every access.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = MvvmCross.Mvx.IoCProvider.Resolve<ILogger>());

        protected IMvxJsonConverter JsonConverter => MvvmCross.Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
        private IStorageManager _storageManager;
        protected IStorageManager StorageManager => _storageManager ?? (_storageManager = MvvmCross.Mvx.IoCProvider.Resolve<IStorageManager>());

        private IDevice _deviceService;
        protected IDevice DeviceService => _deviceService ?? (_deviceService = MvvmCross.Mvx.IoCProvider.Resolve<IDevice>());

        private ILoggedUser _loggedUser;
        protected ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = MvvmCross.Mvx.IoCProvider.Resolve<ILoggedUser>());
        /// <summary>
        /// The device id is passed as the SQLite key when a connection is opened, so opening a file
        /// with a different key makes table reads fail.
        /// </summary>
        protected string Password => DeviceService.DeviceId;

        public static string SelectVersionCommand => "SELECT value FROM ApplicationInfo WHERE key = 1";
        /// <summary>
        /// The {0} placeholder is filled with the target version through SafeFormatTemplate in
        /// UpdateDbVersionAsync.
        /// </summary>
        public static string UpdateVersionCommand => "UPDATE ApplicationInfo SET value = {0} WHERE key = 1";
        /// <summary>
        /// The value is interpolated on each access, so the inserted row always carries the current
        /// DatabaseVersion.
        /// </summary>
        public static string InsertVersionCommand => $"INSERT INTO ApplicationInfo (key, value) VALUES (1, {DatabaseVersion})";

        public static int DatabaseVersion => 119;
        protected int DetailsMaxLength => 64;

        protected bool UseSingleConnection => true;

        private SQLiteConnection _connection;
        protected SQLiteConnection Connection => _connection;

        #region Functions

        /// <summary>
        /// Runs before every insert. Setup is repeated on first use or when the day's path differs
        /// from the one last set up, and the version check runs only once per instance.
        /// </summary>
        private async Task InitializeAsync()
        {
            string databasePath = await GetDatabasePathAsync();

            if (!_initialized || _currentDatabasePath != databasePath)
            {
                // The Logs folder must exist before SQLite can create the file there.
                await StorageManager.EnsureFolderExistsAsync(StorageManager.GetDirectoryName(databasePath));

                // A new connection is opened when none exists or when the current one was created
                // on an earlier day, so each day's rows go to that day's file.
                if (Connection == null || _currentDatabaseCreationDate.Date != DateTime.Today)
                    _connection = await CreateConnectionAsync();

                // Table creation is idempotent, so repeating it for an existing file does no harm.
                await CreateDatabaseAsync();
                _currentDatabasePath = databasePath;
            }

            if (!_initialized)
                await CheckDatabaseVersionAsync(DiferentialScripts, DatabaseVersion, SelectVersionCommand, UpdateVersionCommand);

            _initialized = true;
        }

        private async Task CreateDatabaseAsync()
        {
            await SafeExecute(METHOD_NAME_CREATE_DB, async (methodName, connection) =>
            {
                connection.CreateTable<DBModel.ApplicationInfo>();
                connection.CreateTable<DBModel.ActivityLog>();

                try
                {
                    // On a fresh file the select returns no row, which reads as 0, so the version
                    // row is inserted only once.
                    if (connection.ExecuteScalar<int>(SelectVersionCommand) == 0)
                    {
                        connection.Execute(InsertVersionCommand);
                    }
                }
                catch (Exception ex)
                {
                    await LoggingManager.Instance.LogDBExceptionAsync("Error creating database", ex);
                }

                return Task.FromResult(true);
            });
        }

        private async Task SafeCreateDatabaseAsync(bool callInSafeExecute = true)
        {
            if (!callInSafeExecute)
            {
                await ExecuteNewConnection(METHOD_NAME_CREATE_DB, async (metName, connection) =>
                {
                    await CreateDatabaseAsync();
                    return Task.FromResult(true);
                });
            }
            else
            {
                await SafeExecuteAsync(METHOD_NAME_CREATE_DB, async (methodName, connection) =>
                {
                    await CreateDatabaseAsync();
                });
            }
        }

        private async Task<SQLiteConnection> CreateConnectionAsync()
        {
            string databasePath = await GetDatabasePathAsync();

            // The second argument turns off tick storage, so DateTime values are stored as text.
            SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionString(databasePath, false, key: Password));
            // Sets the journal mode to DELETE, so the rollback journal file is deleted when each
            // transaction ends.
            string configureCoommmand = string.Format("PRAGMA journal_mode=DELETE");
            connection.ExecuteScalar<string>(configureCoommmand);

            // Every call replaces the shared connection and its creation time, including calls
            // made through ExecuteNewConnection.
            _connection = connection;
            _currentDatabaseCreationDate = DateTime.Now;

            return connection;
        }

        /// <summary>
        /// Returns true when the schema of ApplicationInfo can be read through the given
        /// connection, and false when SQLite throws; other exception types propagate.
        /// </summary>
        internal bool VerifyIfDatabaseEncrypted(SQLiteConnection connection)
        {
            try
            {
                connection.GetTableInfo("ApplicationInfo");
                return true;
            }
            catch (SQLiteException)
            {
                return false;
            }
        }

        private string _currentDatabasePath = "";
        private DateTime _currentDatabaseCreationDate = DateTime.MinValue;

        private Task<string> GetDatabasePathAsync()
        {
            return Task.FromResult(StorageManager.NativePath(StorageLocation.AppData, string.Format(DefaultDBPAth, FormattedDateTime)));
        }

        /// <summary>
        /// For example, a stored value of 118 against a required 119 clears both tables and then
        /// writes 119; a stored value equal to or above 119 leaves the data untouched.
        /// </summary>
        private async Task<bool> CheckDatabaseVersionAsync(IDictionary<int, string> scriptDB, int requiredVersion, string selectStatement, string updateStatement)
        {
            int nCurrentVersion = await GetCurrentVersionAsync(selectStatement);

            if (nCurrentVersion < requiredVersion)
            {
                bool clearSucessful = await ClearDatabaseAsync();

                if (clearSucessful)
                    await UpdateDbVersionAsync(updateStatement, requiredVersion);

                return clearSucessful;
            }
            return true;
        }

        private Task<int> GetCurrentVersionAsync(string selectCommand)
        {
            return SafeExecute<int>(METHOD_NAME_GET_CURRENT_DB_VERSION, (methodName, connection) =>
            {
                // A null scalar converts to 0, and a failed query also yields 0 through
                // SafeExecute, so an unreadable version counts as outdated.
                return Convert.ToInt32(connection.ExecuteScalar<string>(selectCommand));
            });
        }

        private Task UpdateDbVersionAsync(string updateCommand, int versaoActual)
        {
            return SafeExecute(METHOD_NAME_UPDATE_DB_VERSION, (methodName, connection) =>
            {
                connection.Execute(updateCommand.SafeFormatTemplate(versaoActual));
                return true;
            });
        }

        private async Task<bool> ClearDatabaseAsync()
        {
            // Errors are swallowed inside SafeExecute, so the method reports true whenever this
            // call completes.
            await SafeExecute(METHOD_NAME_CLEAR_DB, (methodName, connection) =>
            {
                connection.DeleteAll<DBModel.ApplicationInfo>();
                connection.DeleteAll<DBModel.ActivityLog>();
            });

            return true;
        }


        /// <summary>
        /// The semaphore is released in finally, so a throwing callback does not leave it held. Any
        /// exception is discarded, and default(TSelect) is returned. When there is no shared
        /// connection, the work runs on a temporary connection instead.
        /// </summary>
        private Task<TSelect> SafeExecute<TSelect>(string methodName, Func<string, SQLiteConnection, TSelect> funcToExecute)
        {
            return Task.Run(async () =>
            {
                TSelect result = default(TSelect);
                await SQLiteLock.ActivitySemaphore.WaitAsync();
                try
                {
                    if(Connection != null)
                        result = funcToExecute(methodName, Connection);
                    else
                        result = await ExecuteNewConnection(methodName, (metName, connection) => Task.FromResult(funcToExecute(metName, connection)));
                }
                catch (Exception)
                {
                    result = default(TSelect);
                }
                finally
                {
                    SQLiteLock.ActivitySemaphore.Release();
                }

                return result;
            });
        }

        /// <summary>
        /// Works like the generic overload, but for actions with no result; exceptions are
        /// discarded silently.
        /// </summary>
        private Task SafeExecute(string methodName, Action<string, SQLiteConnection> actionToExecute)
        {
            return Task.Run(async () =>
            {
                await SQLiteLock.ActivitySemaphore.WaitAsync();
                try
                {
                    if (Connection != null)
                        actionToExecute(methodName, Connection);
                    else
                        await ExecuteNewConnection(methodName, (metname, connection) => actionToExecute(metname, connection));
                }
                catch (Exception) { }
                finally
                {
                    SQLiteLock.ActivitySemaphore.Release();
                }
            });
        }

        /// <summary>
        /// The connection comes from CreateConnectionAsync and is disposed when the action returns.
        /// </summary>
        internal async Task ExecuteNewConnection(string methodName, Action<string, SQLiteConnection> actionToExecute)
        {
            using (var connection = await CreateConnectionAsync())
            {
                actionToExecute(methodName, connection);
            }
        }

        internal async Task<T> ExecuteNewConnection<T>(string methodName,
            Func<string, SQLiteConnection, Task<T>> funcToExecute)
        {
            T result = default(T);

            using (var connection = await CreateConnectionAsync())
            {
                result= await funcToExecute(methodName, connection);
            }

            return result;
        }

        #endregion

        #region AddLogToAnalytics

        public async Task InsertBarcodeReadLogAsync(string barcode)
        {
            DBModel.ActivityLog activityLog = GetActivityLog(BARCODE_READ_DESCRIPTION, barcode);
            await InsertActivityLogAsync(activityLog, BARCODE_READ_EVENT_NAME);
        }

        public async Task InsertToolBaritemLogAsync(string screenName, string viewName, string toolbarItem)
        {
            // Joins the parts with dots and skips an empty view: "Home", "" and "Save" give
            // "Home.Save", while "Home", "List" and "Save" give "Home.List.Save".
            string detail = screenName;

            if (!string.IsNullOrEmpty(viewName))
                detail += "." + viewName;

            detail += "." + toolbarItem;

            DBModel.ActivityLog activityLog = GetActivityLog(TOOLBAR_ITEM_DESCRIPTION, detail);
            await InsertActivityLogAsync(activityLog, TOOLBAR_ITEM_EVENT_NAME);
        }

        public async Task InsertScreenEnteredLogAsync(string screenName)
        {
            DBModel.ActivityLog activityLog = GetActivityLog(SCREEN_ENTERED_DESCRIPTION, screenName);
            await InsertActivityLogAsync(activityLog, SCREEN_ENTERED_EVENT_NAME);
        }

        public async Task InsertViewSwitchedLogAsync(string viewName)
        {
            DBModel.ActivityLog activityLog = GetActivityLog(VIEW_SWITCHED_DESCRIPTION, viewName);
            await InsertActivityLogAsync(activityLog, VIEW_SWITCHED_EVENT_NAME);
        }

        public async Task InsertScreenCancelledLogAsync(string screenName)
        {
            DBModel.ActivityLog activityLog = GetActivityLog(SCREEN_CANCELLED_DESCRIPTION, screenName);
            await InsertActivityLogAsync(activityLog, SCREEN_CANCELLED_EVENT_NAME);
        }

        /// <summary>
        /// Initializes first so that the operation runs against today's database.
        /// </summary>
        private async Task SafeExecuteAsync(string methodName, Action<string, SQLiteConnection> actionToExecute)
        {
            await InitializeAsync();
            await SafeExecute(methodName, actionToExecute);
        }

        private async Task InsertActivityLogAsync(DBModel.ActivityLog activityLog, string eventName)
        {
            await InitializeAsync();
            await SafeExecute(METHOD_NAME_INSERT, (methodName, connection) =>
            {
                connection.Insert(activityLog);
            });

            // Runs after the local insert, so a row is stored even when analytics is disabled or
            // fails.
            await SafeAddToAnalyzerAsync(activityLog, eventName);
        }

        private DBModel.ActivityLog GetActivityLog(string description, string detail)
        {
            // The description template is filled with the detail; the raw detail is also kept in
            // its own column.
            description = string.Format(description, detail);

            return new DBModel.ActivityLog
            {
                Date = DateTime.Now.GetCurrentDateTime(),
                Detail = detail,
                Description = description,
                Id = Guid.NewGuid(),
            };
        }

        private async Task SafeAddToAnalyzerAsync(DBModel.ActivityLog activityLog, string activityEventName)
        {
            try
            {
                // Returns without sending anything when App Center Analytics is disabled.
                if (!await Analytics.IsEnabledAsync())
                    return;

                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    {"deviceID", DeviceService.DeviceId},
                    {"userID", LoggedUser.User?.Username ?? ""},
                    {"detail", activityLog.Detail},
                };

                Analytics.TrackEvent(activityEventName, properties);
            }
            catch (Exception)
            {
                //ignored
            }
        }

        #endregion
    }
}
