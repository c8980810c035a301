/*
 * Builds a fresh IoC container with a temp storage folder and proxy fakes for the device and the
 * clock. It writes logs through LoggerDatabaseManager in a committed transaction, in a rolled-back
 * one and with no transaction. It then opens the log database directly, keyed with the fake device
 * id, and expects every log except the rolled-back one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Logger.Core;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Logging.DBModel;
using PelviDor.Mobile.Plugins.Date.MvvmCross;
using SQLite;
using Xunit;

namespace Libraries.Tests.Logging
{
    public class LoggerDatabaseManagerTests
    {
        /// <summary>Answers the members the log database reads: the device id and the clock.</summary>
        public class Fake : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == "get_DeviceId") return "device-1";
                // The current time is answered with the first argument unchanged.
                if (method.Name == nameof(IDateManager.GetCurrentDateTime)) return args[0];
                // Any other member gets its return type's default: a zeroed value for value types,
                // null otherwise.
                return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        [Fact]
        public async Task TransactionLogsReachTheDatabaseOnlyWhenCommitted()
        {
            // Singletons and the IoC provider are reset so that registrations from other tests
            // don't carry over.
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            Mvx.IoCProvider.RegisterSingleton<IStorageManager>(new StorageManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            Mvx.IoCProvider.RegisterSingleton(DispatchProxy.Create<IDevice, Fake>());
            Mvx.IoCProvider.RegisterSingleton(DispatchProxy.Create<IDateManager, Fake>());
            var logs = LoggerDatabaseManager.Instance;

            var committed = logs.CreateNewTransaction();
            await logs.InsertAsync(committed, LogCategoryEnum.Database, LogTypeEnum.Info, "kept 1");
            await logs.InsertAsync(committed, LogCategoryEnum.Database, LogTypeEnum.Error, "kept 2");
            var discarded = logs.CreateNewTransaction();
            await logs.InsertAsync(discarded, LogCategoryEnum.Database, LogTypeEnum.Info, "dropped");
            logs.RollbackTransaction(discarded);
            await logs.InsertAsync(LogCategoryEnum.Database, LogTypeEnum.Info, "direct");
            await logs.CommitTransactionAsync(committed);

            // The database is opened with the fake's device id as its key.
            using (var connection = new SQLiteConnection(new SQLiteConnectionString(logs.GetDatabasePath(), false, key: "device-1")))
            {
                var texts = connection.Table<Log>().Select(l => l.Description).ToList();
                // Sorted before comparing, since only which logs arrived is checked, not their
                // order; "dropped" must be absent.
                Assert.Equal(new[] { "direct", "kept 1", "kept 2" }, texts.OrderBy(t => t));
            }
        }
    }
}
