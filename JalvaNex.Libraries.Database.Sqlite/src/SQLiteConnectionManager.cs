/*
 * Serializes all work on a single SQLiteAsyncConnection. InitializeConnectionAsync must run first:
 * it opens the connection, turns on write-ahead logging and runs an optional setup callback. Each
 * execute method then checks the connection, takes a shared one-slot semaphore, runs the caller's
 * work and releases the slot whether that work succeeds or throws. With forceBackground, a method
 * calls itself on the thread pool with the flag cleared, so background work goes through the same
 * lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Libraries.Database.Sqlite.Exceptions;
using SQLite;

namespace JalvaNex.Libraries.Database.Sqlite
{
	/// <inheritdoc cref="ISQLiteConnectionManager"/>
	public class SQLiteConnectionManager : ISQLiteConnectionManager
	{
		#region SetUp / Disposal

		/// <summary>
		/// Stays null until InitializeConnectionAsync runs, and IsInitialized reports exactly that.
		/// A second initialization replaces it.
		/// </summary>
		private SQLiteAsyncConnection _dbConnection;

		/// <inheritdoc cref="ISQLiteConnectionManager.IsInitialized"/>
		public bool IsInitialized => _dbConnection != null;

		/// <inheritdoc cref="ISQLiteConnectionManager.InitializeConnectionAsync(string,Func{SQLiteAsyncConnection,Task})"/>
		public async Task InitializeConnectionAsync(
			string databaseFullPath,
			Func<SQLiteAsyncConnection, Task> asyncExtraInitialization)
		{
			// DateTime values are not stored as ticks, so every database opened here must have
			// been written with the same setting.
			_dbConnection = new SQLiteAsyncConnection(databaseFullPath, storeDateTimeAsTicks: false);

			// Turns out it's a waste of space to keep journal files for apps,
			// beside facilitating a faster insertion of records.
			await _dbConnection.EnableWriteAheadLoggingAsync();

			// Execute additional supplied initialization.
			if (asyncExtraInitialization != null) await asyncExtraInitialization(_dbConnection);
		}
		#endregion SetUp / Disposal

		#region Async Execution

		/// <inheritdoc cref="ISQLiteConnectionManager.SafeExecuteAsync(Func{SQLiteAsyncConnection,Task},bool)"/>
		public async Task SafeExecuteAsync(Func<SQLiteAsyncConnection, Task> asyncExecution, bool forceBackground = false)
		{
			ValidateConnection();

			if (asyncExecution == null) throw new ArgumentNullException(nameof(asyncExecution));

			if (forceBackground)
			{
				// The inner call passes false, so it takes the semaphore path instead of queuing
				// yet another Task.Run.
				await Task.Run(() => SafeExecuteAsync(asyncExecution, false));
				return;
			}

			await _semaphore.WaitAsync();
			try
			{
				await asyncExecution(_dbConnection);
			}
			catch
			{
				// Releasing before rethrowing keeps a failed callback from holding the slot and
				// blocking every later call.
				_semaphore.Release();
				throw;
			}

			_semaphore.Release();
		}

		/// <inheritdoc cref="ISQLiteConnectionManager.SafeExecuteAsync{T}(Func{SQLiteAsyncConnection,Task{T}},bool)"/>
		public async Task<T> SafeExecuteAsync<T>(Func<SQLiteAsyncConnection, Task<T>> asyncExecution, bool forceBackground = false)
		{
			ValidateConnection();

			if (asyncExecution == null) throw new ArgumentNullException(nameof(asyncExecution));

			if (forceBackground) return await Task.Run(() => SafeExecuteAsync(asyncExecution, false));

			T result;
			await _semaphore.WaitAsync();
			try
			{
				result = await asyncExecution(_dbConnection);
			}
			catch
			{
				_semaphore.Release();
				throw;
			}

			_semaphore.Release();
			return result;
		}
		#endregion Async Execution

		#region Transactional

		/// <summary>
		/// A count of 1 lets only one callback run at a time across all three methods. It is not
		/// reentrant, so a callback that calls these methods again waits forever.
		/// </summary>
		private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

		/// <inheritdoc cref="ISQLiteConnectionManager.SafeRunInTransactionAsync(Action{SQLiteConnection},bool)"/>
		public async Task SafeRunInTransactionAsync(Action<SQLiteConnection> syncExecution, bool forceBackground = false)
		{
			ValidateConnection();

			if (syncExecution == null) throw new ArgumentNullException(nameof(syncExecution));

			if (forceBackground)
			{
				await Task.Run(() => SafeRunInTransactionAsync(syncExecution, false));
				return;
			}

			await _semaphore.WaitAsync();
			try
			{
				// The library rolls back the transaction if syncExecution throws, and the
				// exception still reaches the catch below.
				await _dbConnection.RunInTransactionAsync(c => syncExecution(c));
			}
			catch
			{
				_semaphore.Release();
				throw;
			}
			_semaphore.Release();
		}

		#endregion Transactional

		#region Helper

		private void ValidateConnection()
		{
			// Run before the argument check, so calling before initialization reports this error
			// even when the callback is null.
			if (!IsInitialized)
				throw new SqliteConnectNotInitializedException("Must call 'InitializeConnectionAsync' before using the execution methods");
		}

		#endregion Helper
	}
}
