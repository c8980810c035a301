/*
 * Changes single fields on stored schedule rows, either clearing the unread flag or setting the
 * nullable active state. Each method finds the row by using its uid string as the primary key,
 * edits the row in memory, then writes the whole row back with Update. All of this happens inside
 * a delegate given to SafeExecuteAsync.
 */
using System.Threading.Tasks;
using BusinessEntity = PelviDor.Mobile.Business.Entities.Operation;
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public class SchedulesSQLiteResourceAccess : SQLiteResourceAccess<BusinessEntity.Routes.Schedule, DBModel.Schedule>,  ISchedulesResourceAccess
    {
        /// <summary>
        /// Labels passed to SafeExecuteAsync to name an operation.
        /// </summary>
        private const string METHOD_NAME_MARK_SCHEDULE_READ = "MARK_SCHEDULE_READ";
        private const string METHOD_NAME_UPDATE_ACTIVE_STATE = "UPDATE_ACTIVE_STATE";

        private const string METHOD_NAME_DELETE_BY_ID = "DELETE_BY_ID";
        private const string METHOD_NAME_DELETEALL_BY_ID = "DELETEALL_BY_ID";

        public Task MarkScheduleAsRead(string scheduleRecordUid)
        {
            return SafeExecuteAsync(METHOD_NAME_MARK_SCHEDULE_READ, (methodName, connection) =>
            {
                // Find returns null when no row has this key, and only a row that is found gets
                // its flag cleared.
                var scheduleRecord = connection.Find<DBModel.Schedule>(scheduleRecordUid);

                if (scheduleRecord != null)
                {
                    scheduleRecord.IsUnread = false;
                }

                connection.Update(scheduleRecord);

                return Task.FromResult(true);
            });
        }

        public Task UpdateActiveStateAsync(string scheduleRecordUid, bool? activeState)
        {
            return SafeExecuteAsync(METHOD_NAME_UPDATE_ACTIVE_STATE, (methodName, connection) =>
            {
                var scheduleRecord = connection.Find<DBModel.Schedule>(scheduleRecordUid);

                if (scheduleRecord != null)
                {
                    // A null activeState is stored as it is, so the active state can be cleared as
                    // well as set to true or false.
                    scheduleRecord.Active = activeState;
                }

                connection.Update(scheduleRecord);

                return Task.FromResult(true);
            });
        }
    }
}
