/*
 * Deletes pre-classified service rows by primary key, either one at a time or as a batch, and
 * reads one back by its service id from the local SQLite store. Each operation is a delegate
 * passed to SafeExecuteAsync together with a label constant, and the delegate receives the
 * connection to use. The SQLite calls are synchronous, so their results are wrapped in completed
 * tasks with Task.FromResult.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BusinessEntity = PelviDor.Mobile.Business.Entities.Operation;
using DBEntity = PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System.Collections.Generic;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public class PreClassifyServicesSQLiteResourceAccess : SQLiteResourceAccess<BusinessEntity.PreClassifyService, DBEntity.PreClassifyService>, IPreClassifyResourceAccess
    {
        /// <summary>
        /// Labels passed to SafeExecuteAsync to name each operation.
        /// </summary>
        private const string METHOD_NAME_DELETE_BY_ID = "DELETE_BY_ID";
        private const string METHOD_NAME_DELETEALL_BY_ID = "DELETEALL_BY_ID";
        private const string METHOD_NAME_SELECT_BY_SERVICEID = "SELECT_BY_SERVICEID";

        public Task DeleteAsync(Guid guid)
        {
            return SafeExecuteAsync(METHOD_NAME_DELETE_BY_ID, (methodName, connection) =>
            {
                // Delete<T>(key) removes the row whose primary key equals guid, and a key with no
                // row deletes nothing.
                connection.Delete<DBEntity.PreClassifyService>(guid);
                return Task.FromResult(true);
            });
        }
        public Task DeleteAsync(IList<Guid> guids)
        {
            return SafeExecuteAsync(METHOD_NAME_DELETEALL_BY_ID, (methodName, connection) =>
            {
                // All deletes share one transaction, so if any delete throws, none of them is
                // kept. An empty list commits nothing.
                connection.RunInTransaction(() =>
                {
                    foreach (var guid in guids)
                        connection.Delete<DBEntity.PreClassifyService>(guid);
                });
                return Task.FromResult(true);
            });
        }
        public Task<BusinessEntity.PreClassifyService> GetPreClassifyServiceAsync(string serviceId)
        {
            return SafeExecuteAsync(METHOD_NAME_SELECT_BY_SERVICEID, (methodName, connection) =>
            {
                // Only the first row whose ServiceId matches is used. With no match, conversion is
                // skipped and null is returned.
                var preClassifyService = connection.Table<DBEntity.PreClassifyService>().FirstOrDefault(ps => ps.ServiceId == serviceId);
                BusinessEntity.PreClassifyService objectToReturn = null;

                if (preClassifyService != null)
                {
                    objectToReturn = ConvertToObject(preClassifyService) as BusinessEntity.PreClassifyService;
                }

                return Task.FromResult(objectToReturn);
            });

        }
    }
}
