/*
 * Generic repository that stores business entities of type T in the SQLite table of DB model TDB.
 * Every public operation wraps its work in SafeExecuteAsync, which hands the lambda to
 * SQLiteDBConnection.Instance with a tag built from the operation constant and the table name, and
 * the lambda receives an SQLiteConnection. Inside, entities are converted in both directions
 * through TDB's IConvertible<T, TDB> implementation, so TDB must implement that interface or the
 * casts throw. Batch upserts and batch deletes run in one transaction, and most operations log
 * their row count through LoggingManager.
 */
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using SQLite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

#pragma warning disable CS1998

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    /// <summary>
    /// SQLite Resource Access especialization by Model type and DBModelType
    /// </summary>
    /// <typeparam name="T">Model type</typeparam>
    /// <typeparam name="TDB">DBModel type</typeparam>
    public class SQLiteResourceAccess<T, TDB> : IResourceAccess<T>
        where T : class, new()
        where TDB : class, new()
    {
        // DB Type
        private readonly Type _dbType = typeof(TDB);
        protected const string DEFAULT_TAG = "SQLiteResourceAccess";
        /// <summary>
        /// Each METHOD_NAME value is joined with the table name to form the tag, so SELECT_ALL on
        /// the Assistant model gives "SELECT_ALL_Assistants".
        /// </summary>
        protected const string METHOD_NAME_INSERT = "INSERT";
        protected const string METHOD_NAME_INSERT_ALL = "INSERT_ALL";
        protected const string METHOD_NAME_UPDATE = "UPDATE";
        protected const string METHOD_NAME_UPDATE_ALL = "UPDATE_ALL";
        protected const string METHOD_NAME_UPDATE_OR_INSERT = "INSERT_OR_UPDATE";
        protected const string METHOD_NAME_UPDATE_OR_INSERT_ALL = "INSERT_OR_UPDATE_ALL";
        protected const string METHOD_NAME_DELETE = "DELETE";
        protected const string METHOD_NAME_DELETE_ALL = "DELETE_ALL";
        protected const string METHOD_NAME_DELETE_SOME = "DELETE_SOME";
        protected const string METHOD_NAME_DELETE_BYRECORDUID = "DELETE_BYRECORDUID";
        protected const string METHOD_NAME_DELETE_ALL_BYRECORDUID = "DELETE_ALL_BYRECORDUID";
        protected const string METHOD_NAME_SELECT_ALL = "SELECT_ALL";
        protected const string METHOD_NAME_SELECT_PK = "SELECT_PK";
        protected const string METHOD_NAME_SELECT_PREDICATE = "SELECT_PREDICATE";
        protected const string METHOD_NAME_COUNT = "COUNT";

        private MvvmCross.Base.IMvxJsonConverter _jsonConverter;
        /// <summary>
        /// Resolved from the MvvmCross IoC container on first access and kept in _jsonConverter
        /// afterwards.
        /// </summary>
        protected MvvmCross.Base.IMvxJsonConverter JsonConverter => _jsonConverter ?? (_jsonConverter = Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxJsonConverter>());
        /// <summary>
        /// Table name used in the log tags and in the raw DELETE statement, set once by the
        /// constructor.
        /// </summary>
        private readonly string _tableName = "";

        public SQLiteResourceAccess()
        {
            TypeInfo dbTypeInfo = _dbType.GetTypeInfo();
            // The [Table] attribute takes precedence over the class name, so DBModel.Assistant
            // maps to "Assistants" while ApplicationInfo, which has no attribute, maps to
            // "ApplicationInfo".
            var tableAttribute = dbTypeInfo.GetCustomAttribute(typeof(TableAttribute)) as TableAttribute;
            if (tableAttribute != null)
                _tableName = tableAttribute.Name;
            else
                _tableName = dbTypeInfo.Name;
        }

        #region IResourceAccess Members

        /// <summary>
        /// Converts the entity to TDB and inserts one row; if the primary key already exists,
        /// SQLite raises a constraint error, so UpdateOrInsertAsync is the path that tolerates
        /// existing rows.
        /// </summary>
        public virtual async Task InsertAsync(T entity) => await SafeExecuteAsync(METHOD_NAME_INSERT, async (methodName, connection) =>
                                                           {
                                                               var item = ConvertToObject(entity);
                                                               var numberOfInsertedRows = connection.Insert(item);
                                                               await LogMethodEntryInfoAsync(methodName, "returned: " + numberOfInsertedRows.ToString());
                                                           });

        public virtual async Task InsertAsync(IEnumerable<T> entities) => await SafeExecuteAsync(METHOD_NAME_INSERT_ALL, async (methodName, connection) =>
                                                                          {
                                                                              // The business sequence is converted to a List<TDB>
                                                                              // first, because InsertAll expects DB model rows.
                                                                              IEnumerable items = ConverToEnumberable(entities);
                                                                              var numberOfInsertedRows = connection.InsertAll(items);
                                                                              await LogMethodEntryInfoAsync(methodName, "returned: " + numberOfInsertedRows.ToString());
                                                                          });

        /// <summary>
        /// Update matches the converted row by its primary key; when no row has that key, the
        /// logged count is 0 and nothing is inserted.
        /// </summary>
        public async Task UpdateAsync(T entity) => await SafeExecuteAsync(METHOD_NAME_UPDATE, async (methodName, connection) =>
                                                   {
                                                       var item = ConvertToObject(entity);
                                                       var numberOfModifiedRows = connection.Update(item);
                                                       await LogMethodEntryInfoAsync(methodName, "returned: " + numberOfModifiedRows.ToString());
                                                   });

        public async Task UpdateAsync(IEnumerable<T> entities) => await SafeExecuteAsync(METHOD_NAME_UPDATE_ALL, async (methodName, connection) =>
                                                                  {
                                                                      IEnumerable items = ConverToEnumberable(entities);
                                                                      var numberOfModifiedRows = connection.UpdateAll(items);
                                                                      await LogMethodEntryInfoAsync(methodName, "returned: " + numberOfModifiedRows.ToString());
                                                                  });

        /// <summary>
        /// InsertOrReplace replaces a row that has the same primary key as a whole, rather than
        /// merging it column by column.
        /// </summary>
        public async Task UpdateOrInsertAsync(T entity) => await SafeExecuteAsync(METHOD_NAME_UPDATE_OR_INSERT, async (methodName, connection) =>
                                                           {
                                                               var numberOfModifiedRows = InternalUpdateOrInsert(entity, connection);
                                                               await LogMethodEntryInfoAsync(methodName, $"returned: {numberOfModifiedRows}");
                                                           });

        public virtual async Task UpdateOrInsertAsync(IEnumerable<T> entities) => await SafeExecuteAsync(METHOD_NAME_UPDATE_OR_INSERT_ALL, async (methodName, connection) =>
                                                                          {
                                                                              int numberOfModifiedRows = 0;
                                                                              // The transaction makes the batch all or nothing: if
                                                                              // one conversion or write throws, the rows already
                                                                              // written in this batch are rolled back.
                                                                              connection.RunInTransaction(() =>
                                                                              {
                                                                                  foreach (var entity in entities)
                                                                                  {
                                                                                      numberOfModifiedRows += InternalUpdateOrInsert(entity, connection);
                                                                                  }
                                                                              });
                                                                              await LogMethodEntryInfoAsync(methodName, $"returned: {numberOfModifiedRows}");
                                                                          });

        /// <summary>
        /// Passes _dbType so the table mapping is taken from TDB rather than inferred from the
        /// object that ConvertToObject returns.
        /// </summary>
        private int InternalUpdateOrInsert(T entity, SQLiteConnection connection)
        {
            var item = ConvertToObject(entity);
            return connection.InsertOrReplace(item, _dbType);
        }

        public async Task DeleteAsync(T entity) => await SafeExecuteAsync(METHOD_NAME_DELETE, async (methodName, connection) =>
                                                    {
                                                        var numberOfDeletedRows = DeleteImpl(entity, connection);
                                                        await LogMethodEntryInfoAsync(methodName, $"returned: {numberOfDeletedRows}");
                                                    });

        public virtual async Task DeleteAsync(IEnumerable<T> entities) => await SafeExecuteAsync(METHOD_NAME_DELETE_SOME, async (methodName, connection) =>
                                                                          {
                                                                              int numberOfDeletedRows = 0;
                                                                              // As with the batch upsert, one failing delete rolls
                                                                              // back the whole batch.
                                                                              connection.RunInTransaction(() =>
                                                                              {
                                                                                  foreach (var entity in entities)
                                                                                  {
                                                                                      numberOfDeletedRows += DeleteImpl(entity, connection);
                                                                                  }
                                                                              });
                                                                              await LogMethodEntryInfoAsync(methodName, $"returned: {numberOfDeletedRows}");
                                                                          });

        /// <summary>
        /// Deletes by the primary key of the converted row, so only the key fields of the entity
        /// decide which row goes.
        /// </summary>
        private int DeleteImpl(T entity, SQLiteConnection connection)
        {
            var item = ConvertToObject(entity);
            return connection.Delete(item);
        }

        public async Task DeleteAsync() => await SafeExecuteAsync(METHOD_NAME_DELETE_ALL, async (methodName, connection) =>
                                           {
                                               // Removes every row of the TDB table in one call and
                                               // logs how many rows were removed.
                                               var numberOfRemovedRows = connection.DeleteAll<TDB>();
                                               await LogMethodEntryInfoAsync(methodName, "returned: " + numberOfRemovedRows.ToString());
                                           });

        /// <summary>
        /// Unlike the other deletes, this one logs no row count; the lambda returns a completed
        /// task because it does no asynchronous work.
        /// </summary>
        public Task DeleteAsync(Guid recordUid) => SafeExecuteAsync(METHOD_NAME_DELETE_BYRECORDUID, (methodName, connection) =>
                                                                    {
                                                                        DeleteImpl(recordUid, connection);
                                                                        return Task.FromResult(true);
                                                                    });

        public Task DeleteAsync(IList<Guid> listOfRecorduids) => SafeExecuteAsync(METHOD_NAME_DELETE_BYRECORDUID, (methodName, connection) =>
                                                                                  {
                                                                                      // All deletes share one transaction, and an empty
                                                                                      // list deletes nothing.
                                                                                      connection.RunInTransaction(() =>
                                                                                      {
                                                                                          foreach (var recorduid in listOfRecorduids)
                                                                                          {
                                                                                              DeleteImpl(recorduid, connection);
                                                                                          }
                                                                                      });
                                                                                      return Task.FromResult(true);
                                                                                  });

        /// <summary>
        /// Matches on the RecordUid column, which SQLite finds as RecordUID because it compares
        /// column names without regard to case. The Guid's string form is bound as the parameter,
        /// so it matches the text ConvertBusinessToDB writes. Only the table name is spliced into
        /// the SQL.
        /// </summary>
        private void DeleteImpl(Guid recordUid, SQLiteConnection connection) => connection.Query<T>($"DELETE FROM {_tableName} WHERE RecordUid=?", recordUid.ToString());

        public async Task<IEnumerable<T>> SelectAsync() => await SafeExecuteAsync(METHOD_NAME_SELECT_ALL, (methodName, connection) =>
                                                           {
                                                               // Loads the whole table, then ConverToEnumberable
                                                               // turns the List<TDB> into a List<T>. The result is
                                                               // typed as List<T> because TSelect needs a
                                                               // parameterless constructor, which IEnumerable<T>
                                                               // lacks.
                                                               var listOfDBModelEntities = connection.Table<TDB>().ToList();
                                                               return Task.FromResult((ConverToEnumberable(listOfDBModelEntities) as IEnumerable<T>).ToList());
                                                           });

        public virtual async Task<T> SelectAsync(object primaryKey) => await SafeExecuteAsync(METHOD_NAME_SELECT_PK, async (methodName, connection) =>
                                                                       {
                                                                           await LogMethodEntryInfoAsync(methodName, $"PK: {primaryKey?.ToString()}");
                                                                           // A Guid key is turned into its string form because
                                                                           // DB models such as Assistant store RecordUID as a
                                                                           // string primary key; any other key type goes to
                                                                           // Find as it is.
                                                                           if (primaryKey is Guid)
                                                                           {
                                                                               return (T)ConvertToObject(connection.Find<TDB>(primaryKey.ToString()));
                                                                           }
                                                                           // When Find returns null, ConvertToObject takes its
                                                                           // business branch with a null argument; the shown
                                                                           // models return null there, so the caller gets null
                                                                           // for a missing key.
                                                                           return (T)ConvertToObject(connection.Find<TDB>(primaryKey));
                                                                       });

        public async Task<int> CountAsync() => await SafeExecuteAsync(METHOD_NAME_COUNT, async (methodName, connection) =>
                                               {
                                                   // Count() on the table query asks SQLite for the
                                                   // count rather than loading the rows.
                                                   var count = connection.Table<TDB>().Count();
                                                   await LogMethodEntryInfoAsync(methodName, "returned: " + count.ToString());
                                                   return count;
                                               });

        /// <summary>
        /// The tag passed on is "{methodName}_{_tableName}", and the TDB class name is passed as
        /// the last argument.
        /// </summary>
        protected Task SafeExecuteAsync(string methodName, Func<string, SQLiteConnection, Task> actionToExecute) => SQLiteDBConnection.Instance.SafeExecuteAsync($"{methodName}_{_tableName}", actionToExecute, typeof(TDB).Name);

        /// <summary>
        /// Typed variant for operations that return a value; the new() constraint is why the
        /// results here are List&lt;T&gt;, T or int.
        /// </summary>
        protected async Task<TSelect> SafeExecuteAsync<TSelect>(string methodName, Func<string, SQLiteConnection, Task<TSelect>> funcToExecute) where TSelect : new() => await SQLiteDBConnection.Instance.SafeExecuteAsync($"{methodName}_{_tableName}", funcToExecute, typeof(TDB).Name);

        #endregion

        #region IConvertible auxiliar methods

        /// <summary>
        /// Chooses the direction by runtime type: a sequence of TDB becomes a List&lt;T&gt; through
        /// each row's own ConvertDBToBusiness, and anything else is read as IEnumerable&lt;T&gt;
        /// and becomes a List&lt;TDB&gt;. For example, two Assistant rows give a list of two
        /// business Assistants.
        /// </summary>
        protected IEnumerable ConverToEnumberable(object objectToClone)
        {
            if (objectToClone is IEnumerable<TDB>)
            {
                var entityResult = new List<T>();
                var entitySource = objectToClone as IEnumerable<TDB>;
                foreach (var item in entitySource)
                {
                    // The row converts itself, and the cast throws InvalidCastException if TDB
                    // does not implement IConvertible<T, TDB>.
                    var dbDataResource = (Libraries.Interfaces.Resources.Local.IConvertible<T, TDB>)item;
                    var entityBusinessData = dbDataResource.ConvertDBToBusiness(item);
                    entityResult.Add(entityBusinessData);
                }
                return entityResult;
            }

            var entityDbResult = new List<TDB>();
            var entityBusinessSource = objectToClone as IEnumerable<T>;
            foreach (var item in entityBusinessSource)
            {
                // The fresh TDB only supplies the conversion method, and the converted row takes
                // its place in temp.
                var temp = new TDB();
                var entityBusinessData = (Libraries.Interfaces.Resources.Local.IConvertible<T, TDB>)temp;
                temp = entityBusinessData.ConvertBusinessToDB(item);
                entityDbResult.Add(temp);
            }
            return entityDbResult;
        }

        protected object ConvertToObject(object objectToClone)
        {
            // A TDB argument is converted to business form, and anything else is taken as T and
            // converted to TDB, so this one helper serves both reads and writes.
            var entityDbResult = objectToClone as TDB;
            if (entityDbResult != null)
            {
                var dbDataResource = (Libraries.Interfaces.Resources.Local.IConvertible<T, TDB>)objectToClone;
                return dbDataResource.ConvertDBToBusiness(entityDbResult);
            }

            var entityTempToConvert = new TDB();
            var entityBusinessData = (Libraries.Interfaces.Resources.Local.IConvertible<T, TDB>)entityTempToConvert;
            return entityBusinessData.ConvertBusinessToDB((T)objectToClone);
        }


        #endregion

        #region Logging
        /// <summary>
        /// Writes the operation name and message to LoggingManager's DB log, using the format "{0}
        /// - {1}".
        /// </summary>
        protected Task LogMethodEntryInfoAsync(string methodName, string message) => LoggingManager.Instance.LogDBInfoAsync("{0} - {1}", methodName, message);
        #endregion
    }
}
