/*
 * Runs the connection manager on real SQLite files. Calls before initialization throw, and
 * InsertOrReplaceAll replaces rows that share a key while counting every item. A transaction that
 * throws leaves no rows and the manager still usable.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalvaNex.Libraries.Database.Sqlite;
using JalvaNex.Libraries.Database.Sqlite.Exceptions;
using SQLite;
using Xunit;

namespace Libraries.Tests.Database
{
    public class SQLiteConnectionManagerTests
    {
        public class Row
        {
            [PrimaryKey]
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Each call opens a new database under a random file name in the temp folder, so tests
        /// share no data; the initialization callback creates the table.
        /// </summary>
        private static async Task<SQLiteConnectionManager> OpenAsync()
        {
            var manager = new SQLiteConnectionManager();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
            await manager.InitializeConnectionAsync(path, c => c.CreateTableAsync<Row>());
            return manager;
        }

        [Fact]
        public async Task ExecutingBeforeInitializingThrows()
        {
            var manager = new SQLiteConnectionManager();

            await Assert.ThrowsAsync<SqliteConnectNotInitializedException>(() => manager.SafeExecuteAsync(c => c.Table<Row>().CountAsync()));
        }

        [Fact]
        public async Task InsertOrReplaceAllReplacesByKeyAndCountsItems()
        {
            var manager = await OpenAsync();

            var count = await manager.SafeExecuteAsync(c => c.InsertOrReplaceAllAsync(new[] { new Row { Id = 1, Name = "a" }, new Row { Id = 1, Name = "b" }, new Row { Id = 2, Name = "c" } }));

            // Three items go in and 3 comes back, although two of them share key 1.
            Assert.Equal(3, count);
            // The later row with key 1 replaced the earlier one, so its name is "b"; only keys 1
            // and 2 remain.
            Assert.Equal("b", await manager.SafeExecuteAsync(c => c.GetAsync<Row>(1).ContinueWith(t => t.Result.Name)));
            Assert.Equal(2, await manager.SafeExecuteAsync(c => c.Table<Row>().CountAsync()));
        }

        [Fact]
        public async Task FailedTransactionRollsBackAndReleasesTheConnection()
        {
            var manager = await OpenAsync();

            await Assert.ThrowsAnyAsync<Exception>(() => manager.SafeRunInTransactionAsync(c =>
            {
                c.Insert(new Row { Id = 1 });
                throw new InvalidOperationException();
            }));

            // The row inserted before the throw is gone, and this call succeeding shows the
            // connection was given back.
            Assert.Equal(0, await manager.SafeExecuteAsync(c => c.Table<Row>().CountAsync()));
        }
    }
}
