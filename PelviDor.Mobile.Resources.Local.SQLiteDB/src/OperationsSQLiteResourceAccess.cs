/*
 * Keeps the app's mobile operations in a local SQLite table and maps them between the business
 * entity and the database model with the base class's ConvertToObject and ConverToEnumberable
 * helpers. Each public method hands its work to SafeExecuteAsync as a delegate that receives a
 * label and an open SQLiteConnection, and logs steps through LogMethodEntryInfoAsync with that
 * label. Pending operations are handed out oldest first for sending. Confirming an operation
 * either deletes it or sets it to Idle, depending on its type's persistence. Cleanup later removes
 * Idle operations by age and then by a total-count cap.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Plugins.Device;
using PelviDor.Mobile.Libraries.CustomExceptions;
using JalvaNex.Libraries.Utilities;
using MobileOperation = PelviDor.Mobile.Business.Entities.Sync.MobileOperation;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public sealed class OperationsSQLiteResourceAccess : SQLiteResourceAccess<PelviDor.Mobile.Business.Entities.Sync.MobileOperation, PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel.MobileOperation>, IOperationsResourceAccess
    {
        /// <summary>
        /// Labels passed as the first argument of SafeExecuteAsync, which gives them back to the
        /// delegate as methodName for its log lines.
        /// </summary>
        private const string METHOD_NAME_SELECT_OPERATIONS_BY_TYPE = "SELECT_OPERATIONS_BY_TYPE";
        private const string METHOD_NAME_SELECT_OPERATIONS_BY_STATE = "SELECT_OPERATIONS_BY_STATE";
        private const string METHOD_NAME_SELECT_OPERATIONS_TO_SEND = "SELECT_OPERATIONS_TO_SEND";
        private const string METHOD_NAME_COUNT_OPERATIONS_BY_STATE = "COUNT_OPERATIONS_BY_STATE";
        private const string METHOD_NAME_SELECT_OPERATIONS_BY_IDS = "SELECT_OPERATIONS_BY_IDS";
        private const string METHOD_NAME_DELETE_OLD_OPERATIONS = "DELETE_OLD_OPERATIONS";
        private const string METHOD_NAME_CONFIRM_OPERATIONS = "CONFIRM_OPERATIONS";
        private const string METHOD_NAME_SELECT_OPERATION_BY_AUXID = "SELECT_OPERATION_BY_AUXID";
        private const string METHOD_NAME_SELECT_MAX_OPERATION_TIME = "SELECT_MAX_OPERATION_TIME";

        public async Task<IEnumerable<MobileOperation>> SelectAsync(OperationTypeEnum type)
        {
            return await SafeExecuteAsync<List<MobileOperation>>(METHOD_NAME_SELECT_OPERATIONS_BY_TYPE, (string methodName, SQLiteConnection connection) => {
                // Both enum sides are cast to int, so the filter compares the stored numeric
                // values of the type.
                TableQuery<DBModel.MobileOperation> operations = connection.Table<DBModel.MobileOperation>().Where(mo => (int)mo.OperationType == (int)type);

                // ToList turns the converted rows into a list before the delegate returns its
                // already-completed task.
                return Task.FromResult<List<MobileOperation>>((ConverToEnumberable(operations) as IEnumerable<MobileOperation>).ToList());
            });
        }

        public async Task<IEnumerable<MobileOperation>> SelectAsync(OperationStateEnum state)
        {
            return await SafeExecuteAsync<List<MobileOperation>>(METHOD_NAME_SELECT_OPERATIONS_BY_STATE, (string methodName, SQLiteConnection connection) => {
                TableQuery<DBModel.MobileOperation> operations = connection.Table<DBModel.MobileOperation>().Where(mo => (int)mo.State == (int)state);

                return Task.FromResult<List<MobileOperation>>((ConverToEnumberable(operations) as IEnumerable<MobileOperation>).ToList());
            });
        }

        public async Task<IEnumerable<MobileOperation>> SelectToSendAsync(Int32 numberOfOperations)
        {
            // Only the Pending filter runs in SQL; sorting by OperationTime and the limit are done
            // in memory. For example, with five pending operations and numberOfOperations 2, the
            // two oldest are returned, and 0 or a negative count gives an empty sequence.
            IEnumerable<MobileOperation> operations = (await SelectAsync(OperationStateEnum.Pending)).OrderBy(mo => mo.OperationTime);

            return operations.Take(numberOfOperations);
        }

        /// <summary>
        /// These viewable variants add no filter of their own and return exactly what the matching
        /// SelectAsync overload returns.
        /// </summary>
        public Task<IEnumerable<MobileOperation>> SelectViewableAsync()
        {
            return SelectAsync();
        }

        public Task<IEnumerable<MobileOperation>> SelectViewableAsync(OperationStateEnum state)
        {
            return SelectAsync(state);
        }

        public Task<IEnumerable<MobileOperation>> SelectViewableAsync(OperationTypeEnum type)
        {
            return SelectAsync(type);
        }

        public async Task<Int32> CountAsync(OperationStateEnum state)
        {
            return await SafeExecuteAsync<Int32>("Operations.COUNT", async (string methodName, SQLiteConnection connection) => {
                // The state filter and Count are applied to the table query, and the resulting
                // number is logged before it is returned.
                Int32 count = connection.Table<DBModel.MobileOperation>().Where(mo => (int)mo.State == (int)state).Count();

                await LogMethodEntryInfoAsync(methodName, $"returned: {count}");
                return count;
            });
        }

        public override async Task InsertAsync(IEnumerable<MobileOperation> entities)
        {
            await SafeExecuteAsync("Operations.INSERT_ALL", async (string methodName, SQLiteConnection connection) => {
                IEnumerable<DBModel.MobileOperation> dbEntities = ConverToEnumberable(entities) as IEnumerable<DBModel.MobileOperation>;
                // In sqlite-net, the true argument asks InsertAll to run all inserts in one
                // transaction; the returned row count is only logged.
                Int32 changedCount = connection.InsertAll(dbEntities, true);

                await LogMethodEntryInfoAsync(methodName, $"returned: {changedCount}");
            });
        }

        public async Task<IEnumerable<MobileOperation>> SelectAsync(List<Guid> ids)
        {
            // A null or empty id list returns an empty result at once and never opens the
            // database.
            if (ids == null || ids.Count == 0)
            {
                return Enumerable.Empty<MobileOperation>();
            }

            return await SafeExecuteAsync<List<MobileOperation>>(METHOD_NAME_SELECT_OPERATIONS_BY_IDS, (string methodName, SQLiteConnection connection) => {
                IEnumerable<string> idsStrings = ids.Select(i => i.ToString());
                List<MobileOperation> operations = new List<MobileOperation>();

                // Each id runs its own query, and the results keep the order of the ids. Ids with
                // no row are skipped, and repeated ids repeat the row: for example, [a, b, a] with
                // b absent yields [a, a].
                foreach (string id in idsStrings)
                {
                    DBModel.MobileOperation operation = connection.Table<DBModel.MobileOperation>().FirstOrDefault(mo => mo.ID == id);
                    if (operation != null)
                    {
                        MobileOperation entity = ConvertToObject(operation) as MobileOperation;
                        operations.Add(entity);
                    }
                }

                return Task.FromResult<List<MobileOperation>>(operations.ToList());
            });
        }

        public override async Task InsertAsync(MobileOperation entity)
        {
            await SafeExecuteAsync("Operations.INSERT", async (string methodName, SQLiteConnection connection) => {
                DBModel.MobileOperation dbEntity = ConvertToObject(entity) as DBModel.MobileOperation;
                // The id is kept before the insert so the row can be read back afterward.
                string dbEntityId = dbEntity.ID;

                connection.Insert(dbEntity);

                // The read-back checks that the row is really stored; if no row with that id is
                // found, a MobileOperationPersistenceException carrying the id is thrown from
                // inside the delegate.
                DBModel.MobileOperation sqliteOperation = connection.Table<DBModel.MobileOperation>().Where(mo => mo.ID == dbEntityId).FirstOrDefault();
                if (sqliteOperation == null)
                {
                    throw new MobileOperationPersistenceException(dbEntityId);
                }
            });
        }

        public async Task DeleteOldOperationsAsync(DateTime currentDate, Int32 maxDaysOld, Int32 maxMosCount)
        {
            await SafeExecuteAsync(METHOD_NAME_DELETE_OLD_OPERATIONS, async (string methodName, SQLiteConnection connection) => {
                // For example, maxDaysOld 7 gives a cutoff seven days before currentDate. Only
                // Idle operations strictly older than the cutoff are removed in this first phase.
                DateTime minimumDate = currentDate.AddDays(maxDaysOld * -1);
                await LogMethodEntryInfoAsync(methodName, $"MOs min date: {minimumDate}");

                await LogMethodEntryInfoAsync(methodName, $"old mos delete");
                List<DBModel.MobileOperation> oldOperations =
                    connection
                        .Table<DBModel.MobileOperation>()
                        .Where(mo => ((int)mo.State == (Int32)OperationStateEnum.Idle) && (mo.OperationTime < minimumDate))
                        .ToList();

                // All age-based deletions are committed together in one transaction.
                connection.RunInTransaction(() =>
                {
                    foreach (DBModel.MobileOperation operation in oldOperations)
                    {
                        connection.Delete(operation);
                    }
                });

                // The count covers operations in every state after the first phase, but the second
                // phase deletes only Idle rows.
                Int32 mosCount = connection.Table<DBModel.MobileOperation>().Count();
                if (mosCount > maxMosCount)
                {
                    await LogMethodEntryInfoAsync(methodName, $"confirmed MOs delete");
                    Int32 totalConfirmedMos = connection.Table<DBModel.MobileOperation>().Count(mo => (int)mo.State == (Int32)OperationStateEnum.Idle);
                    Int32 extraMosCount = mosCount - maxMosCount;
                    // The excess is clamped to the number of Idle rows. For example, with a cap of
                    // 100, 130 rows and 20 Idle, extra is 30 but only 20 are deleted, so the table
                    // stays above the cap.
                    extraMosCount = extraMosCount > totalConfirmedMos ? totalConfirmedMos : extraMosCount;
                    // The oldest Idle operations are deleted first.
                    TableQuery<DBModel.MobileOperation> confirmedMosToDelete = connection.Table<DBModel.MobileOperation>().Where(mo => (int)mo.State == (Int32)OperationStateEnum.Idle).OrderBy(mo => mo.OperationTime).Take(extraMosCount);

                    connection.RunInTransaction(() =>
                    {
                        foreach (DBModel.MobileOperation operation in confirmedMosToDelete)
                        {
                            connection.Delete(operation);
                        }
                    });
                }
            });
        }

        public async Task ConfirmMobileOperationsAsync(List<Guid> ids, IDictionary<OperationTypeEnum, PelviDor.Mobile.Business.Entities.Operation.OperationType> operationTypes)
        {
            await SafeExecuteAsync(METHOD_NAME_CONFIRM_OPERATIONS, async (string methodName, SQLiteConnection connection) =>
            {
                await LogMethodEntryInfoAsync(methodName, "Get MOS from DB");
                IEnumerable<string> idsStrings = ids.Select(i => i.ToString());
                // The ids are compared as strings against the ID column, and ids with no stored
                // row are ignored.
                List<DBModel.MobileOperation> sqliteOperations = connection.Table<DBModel.MobileOperation>().Where(mo => idsStrings.Contains(mo.ID)).ToList();

                await LogMethodEntryInfoAsync(methodName, "Get MOs to delete");
                // Only operations whose type is in the dictionary with Temporal persistence are
                // deleted; types missing from the dictionary are kept and moved to Idle below.
                List<DBModel.MobileOperation> operationsToDelete = sqliteOperations.Where(mo => operationTypes.ContainsKey(mo.OperationType) && (operationTypes[mo.OperationType].Persistence == Business.Entities.Operation.OperationTypePersistenceEnum.Temporal)).ToList();

                await LogMethodEntryInfoAsync(methodName, $"Delete MOs in DB");
                connection.RunInTransaction(() =>
                {
                    foreach (DBModel.MobileOperation operation in operationsToDelete)
                    {
                        connection.Delete(operation);
                    }
                });

                await LogMethodEntryInfoAsync(methodName, $"Update MOs in DB");
                // Except takes out the entries chosen for deletion, which are the same objects
                // drawn from sqliteOperations.
                IEnumerable<DBModel.MobileOperation> operationsToUpdate = sqliteOperations.Except(operationsToDelete);
                // Updates run in a second, separate transaction, so the deletions are already
                // committed even if an update fails.
                connection.RunInTransaction(() =>
                {
                    foreach (DBModel.MobileOperation operation in operationsToUpdate)
                    {
                        // Idle is the state that DeleteOldOperationsAsync later prunes by age and
                        // count.
                        operation.State = OperationStateEnum.Idle;
                        connection.Update(operation);
                    }
                });
            });
        }

        public Task<DateTime> GetMaxOperationTimeAsync()
        {
            // With no rows, DefaultIfEmpty supplies default(DateTime), DateTime.MinValue, so Max
            // returns that instead of throwing on an empty sequence.
            return SafeExecuteAsync<DateTime>(METHOD_NAME_SELECT_MAX_OPERATION_TIME, (string methodName, SQLiteConnection connection) =>
            {
                // No operation yet (the database made again after it was deleted): no time.
                return Task.FromResult<DateTime>(connection.Table<DBModel.MobileOperation>().Select(mo => mo.OperationTime).DefaultIfEmpty().Max());
            });
        }

        public async Task<MobileOperation> GetMobileOperationByAuxIdAsync(OperationTypeEnum operationType, string auxId)
        {
            return await SafeExecuteAsync<MobileOperation>(METHOD_NAME_SELECT_OPERATION_BY_AUXID, async (string methodname, SQLiteConnection connection) =>
            {
                // The operation type and the auxId must both match, and only the first matching
                // row is taken.
                DBModel.MobileOperation sqliteOE = connection.Table<DBModel.MobileOperation>()
                                                            .Where(mo => (Int32)mo.OperationType == (Int32)operationType && mo.AuxId == auxId)
                                                            .FirstOrDefault();
                return ConvertToObject(sqliteOE) as MobileOperation;
            });
        }
    }
}
