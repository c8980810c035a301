using System;
using System.Threading.Tasks;
using SQLite;

namespace JalvaNex.Libraries.Database.Sqlite
{
	/// <summary>
	/// Interface for base connection manager.
	/// </summary>
	public interface ISQLiteConnectionManager
	{
		/// <summary>
		/// Whether the connection is initialized.
		/// </summary>
		bool IsInitialized { get; }

		/// <summary>
		/// Initializes the database connection.
		/// May run supplied expression with the connection.
		/// </summary>
		/// <param name="databaseFullPath">The full path of the desired database.</param>
		/// <param name="asyncExtraInitialization">An optional async expression to run on the connection after it's created.</param>
		/// <returns>A task that performs the operation.</returns>
		Task InitializeConnectionAsync(
			string databaseFullPath,
			Func<SQLiteAsyncConnection, Task> asyncExtraInitialization);

		/// <summary>
		/// Runs the supplied expression with the database connection.
		/// </summary>
		/// <param name="asyncExecution">An async expression to run that requires the database connection as a parameter.</param>
		/// <param name="forceBackground">Whether to run the expression on a background thread.</param>
		/// <returns>A task performing the operation.</returns>
		Task SafeExecuteAsync(Func<SQLiteAsyncConnection, Task> asyncExecution, bool forceBackground = false);

		/// <summary>
		/// Runs the supplied expression with the database connection and returns its result.
		/// </summary>
		/// <typeparam name="T">The type of the result.</typeparam>
		/// <param name="asyncExecution">An async expression to run that requires the database connection as a parameter.</param>
		/// <param name="forceBackground">Whether to run the expression on a background thread.</param>
		/// <returns>A task performing the operation, holding the expression's result.</returns>
		Task<T> SafeExecuteAsync<T>(Func<SQLiteAsyncConnection, Task<T>> asyncExecution, bool forceBackground = false);

		/// <summary>
		/// Runs the supplied sync transactional expression with the database connection.
		/// </summary>
		/// <param name="syncExecution">A sync expression to run within a transaction.</param>
		/// <param name="forceBackground">Whether to run the expression on a background thread.</param>
		/// <returns>A task performing the operation.</returns>
		Task SafeRunInTransactionAsync(Action<SQLiteConnection> syncExecution, bool forceBackground = false);
	}
}
