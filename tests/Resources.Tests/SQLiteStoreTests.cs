using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Resources.Local.SQLiteDB;
using Xunit;

namespace Resources.Tests
{
    public class SQLiteStoreTests
    {
        [Fact]
        public async Task KeepsAndReadsBackServicesAndOperations()
        {
            TestEnvironment.EnsureInitialized();
            var store = new SQLiteStore();
            await store.OpenAsync();
            var service = new ServiceEntity { Number = "0010100001", CustomerName = "Ferreteria Alcala", RecordUID = Guid.NewGuid(), CurrentState = ServiceStateTypeEnum.ToBeDelivered };
            var operation = new MobileOperation { ID = Guid.NewGuid(), OperationType = OperationTypeEnum.WSFinalizarServicio, State = OperationStateEnum.Pending, OperationTime = DateTime.Now, Parameters = "{}" };

            await store.Services.InsertAsync(service);
            await store.Operations.InsertAsync(operation);
            var readService = await store.Services.SelectAsync("0010100001");
            var pending = await store.Operations.SelectAsync(OperationStateEnum.Pending);

            Assert.True(File.Exists(Path.Combine(TestEnvironment.AppDataFolder, DatabaseConfiguration.DefaultDbPath)));
            Assert.Equal((service.CustomerName, service.RecordUID, ServiceStateTypeEnum.ToBeDelivered), (readService.CustomerName, readService.RecordUID, readService.CurrentState));
            Assert.Equal(operation.ID, Assert.Single(pending).ID);
        }
    }
}
