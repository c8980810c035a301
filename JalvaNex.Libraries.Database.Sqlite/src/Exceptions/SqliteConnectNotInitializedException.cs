using System;

namespace JalvaNex.Libraries.Database.Sqlite.Exceptions
{
	/// <inheritdoc cref="Exception" />
	/// <summary>
	/// Thrown when the database connection is not initialized
	/// </summary>
	public class SqliteConnectNotInitializedException : Exception
	{
		/// <inheritdoc cref="Exception(string)" />
		public SqliteConnectNotInitializedException(string message) : base(message)
		{
		}
	}
}
