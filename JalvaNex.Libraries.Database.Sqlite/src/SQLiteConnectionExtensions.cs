using System;
using System.Collections;
using System.Threading.Tasks;
using SQLite;

namespace JalvaNex.Libraries.Database.Sqlite
{
	/// <summary>
	/// Extension methods for <see cref="SQLiteAsyncConnection"/>
	/// </summary>
	public static class SQLiteConnectionExtensions
	{
		/// <summary>
		/// Deletes all the records for the specified table.
		/// </summary>
		/// <typeparam name="T">The type of object which to delete</typeparam>
		/// <param name="connection">The base connection</param>
		/// <returns>The number of deleted records.</returns>
		public static Task<int> DeleteAllAsync<T>(this SQLiteAsyncConnection connection) =>
			Task.FromResult(
				connection
					.GetConnection()
					.DeleteAll<T>());

		/// <summary>
		/// Inserts objects to the database, or replaces them if are already present.
		/// All the objects are handled within a single transaction.
		/// </summary>
		/// <param name="connection">The base connection</param>
		/// <param name="items">The supplied items</param>
		/// <returns>The number of inserted or replaced objects.</returns>
		public static async Task<int> InsertOrReplaceAllAsync(
			this SQLiteAsyncConnection connection,
			IEnumerable items)
		{
			// The items are enumerated once, inside the transaction, so a lazy sequence runs while
			// the transaction is open.
			if (items == null) throw new ArgumentNullException(nameof(items));

			int insertOrReplaceCounter = 0;

			// If any InsertOrReplace throws, the transaction is rolled back and the exception
			// propagates, so a partial count is never returned.
			await connection
				.RunInTransactionAsync(conn =>
				{
					foreach (var item in items)
					{
						conn.InsertOrReplace(item);
						// The count is of items processed, one per item, not of rows the database
						// reports as changed.
						insertOrReplaceCounter++;
					}
				});
			return insertOrReplaceCounter;
		}
	}
}
