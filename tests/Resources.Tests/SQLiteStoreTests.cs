/*
 * Checks the local SQLite store through its Services and Operations tables. Each test first
 * prepares the shared test environment, then opens a new SQLiteStore and writes entities before
 * reading them back by number, by record ids or by state. Every test uses the same database file
 * in the process-wide app data folder, so each one writes its own service number. The last test
 * deletes that file while the store has it open. It expects the next write to throw and publish a
 * deleted-database notification, and the store to carry on with a new, empty database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using PelviDor.Mobile.Resources.Local.SQLiteDB;
using Xunit;

namespace Resources.Tests
{
    public class SQLiteStoreTests
    {
        [Fact]
        public async Task KeepsAndReadsBackServicesAndOperations()
        {
            // Runs before the store is created, so the storage folder and the other registrations
            // are in place when it opens.
            TestEnvironment.EnsureInitialized();
            var store = new SQLiteStore();
            await store.OpenAsync();
            var service = new ServiceEntity { Number = "0010100001", CustomerName = "Ferreteria Alcala", RecordUID = Guid.NewGuid(), CurrentState = ServiceStateTypeEnum.ToBeDelivered };
            var operation = new MobileOperation { ID = Guid.NewGuid(), OperationType = OperationTypeEnum.WSFinalizarServicio, State = OperationStateEnum.Pending, OperationTime = DateTime.Now, Parameters = "{}" };

            await store.Services.InsertAsync(service);
            await store.Operations.InsertAsync(operation);
            var readService = await store.Services.SelectAsync("0010100001");
            // Only this test inserts a Pending operation; the other operation insert in the class
            // is Confirmed and fails. That keeps the Single check below true whatever order the
            // tests run in.
            var pending = await store.Operations.SelectAsync(OperationStateEnum.Pending);

            // The file is expected under the storage manager's folder, at
            // DatabaseConfiguration.DefaultDbPath relative to it.
            Assert.True(File.Exists(Path.Combine(TestEnvironment.AppDataFolder, DatabaseConfiguration.DefaultDbPath)));
            // The tuples compare the customer name, record id and state in one assertion.
            Assert.Equal((service.CustomerName, service.RecordUID, ServiceStateTypeEnum.ToBeDelivered), (readService.CustomerName, readService.RecordUID, readService.CurrentState));
            // Assert.Single fails on zero or several pending operations, and otherwise returns the
            // one whose ID is compared.
            Assert.Equal(operation.ID, Assert.Single(pending).ID);
        }

        [Fact]
        public async Task ReadsServicesBackByTheirRecordIds()
        {
            TestEnvironment.EnsureInitialized();
            var store = new SQLiteStore();
            await store.OpenAsync();
            var service = new ServiceEntity { Number = "0010100003", RecordUID = Guid.NewGuid() };
            await store.Services.InsertAsync(service);

            // Uses the overload that takes a list of record ids and returns every matching
            // service.
            var read = await store.Services.SelectAsync(new System.Collections.Generic.List<Guid> { service.RecordUID });

            Assert.Equal("0010100003", Assert.Single(read).Number);
        }

        [Fact]
        public async Task KeepsTheReturnServiceCodeOfAService()
        {
            TestEnvironment.EnsureInitialized();
            var store = new SQLiteStore();
            await store.OpenAsync();
            await store.Services.InsertAsync(new ServiceEntity { Number = "0010100004", RecordUID = Guid.NewGuid(), ReturnServiceCode = "0010100005" });

            var read = await store.Services.SelectAsync("0010100004");

            Assert.Equal("0010100005", read.ReturnServiceCode);
        }

        [Fact]
        public async Task ADeletedDatabaseIsToldAndMadeAgainForTheNextWrites()
        {
            TestEnvironment.EnsureInitialized();
            var store = new SQLiteStore();
            await store.OpenAsync();
            var told = false;
            // The handler only flips the flag, so the test can see whether the failed write
            // published the message.
            Mvx.IoCProvider.Resolve<INotificationService>().Subscribe<NotificationDeletedDatabaseErrorMessage>(m => { told = true; return Task.CompletedTask; });

            // The file goes while the app has it open: the write that finds it fails and tells it.
            File.Delete(Path.Combine(TestEnvironment.AppDataFolder, DatabaseConfiguration.DefaultDbPath));
            var operation = new MobileOperation { ID = Guid.NewGuid(), OperationType = OperationTypeEnum.WSFinalizarServicio, State = OperationStateEnum.Confirmed, OperationTime = DateTime.Now, Parameters = "{}" };
            // ThrowsAnyAsync accepts any exception type, since only the failure itself matters
            // here.
            await Assert.ThrowsAnyAsync<Exception>(() => store.Operations.InsertAsync(operation));
            // The flag is checked right after the awaited failure, so the notification must be
            // published before the insert's task faults.
            Assert.True(told);

            // The database is made again, empty: no operation time (the login reads it), and writes go in.
            Assert.Equal(DateTime.MinValue, await store.Operations.GetMaxOperationTimeAsync());
            await store.Services.InsertAsync(new ServiceEntity { Number = "0010100002", RecordUID = Guid.NewGuid() });
            Assert.NotNull(await store.Services.SelectAsync("0010100002"));
        }
    }
}
