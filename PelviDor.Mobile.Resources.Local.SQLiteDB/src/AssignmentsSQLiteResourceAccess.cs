/*
 * Stores service assignments in a local SQLite table and lets callers read, delete and
 * update-or-insert rows filtered by a flag-style assignment type. Every public method runs its
 * work through SafeExecuteAsync, passing one of the method-name constants and a callback that
 * receives the connection. Reads and deletes share one filter: a row matches when all of its type
 * bits are contained in the requested type. For example, asking for A|B matches rows typed A, B or
 * A|B, but not A|C.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public class AssignmentsSQLiteResourceAccess : SQLiteResourceAccess<ServiceAssignment, DBModel.ServiceAssignment>, IAssignmentsResourceAccess
    {
        /// <summary>
        /// Names passed to SafeExecuteAsync to label each operation; the two delete names keep the
        /// batch overload and the single-item overload apart.
        /// </summary>
        protected const string METHOD_NAME_SELECT_ASSIGNMENTS_BY_TYPE = "SELECT_ASSIGNMENTS_BY_TYPE";
        protected const string METHOD_NAME_DELETE_ASSIGNMENTS_BY_ASSIGNMENTTYPE = "DELETE_ASSIGNMENTS_BY_ASSIGNMENTTYPE";
        protected const string METHOD_NAME_DELETE_ASSIGNMENT_BY_ASSIGNMENTTYPE = "DELETE_ASSIGNMENT_BY_ASSIGNMENTTYPE";
        protected const string METHOD_NAME_UPDATE_ASSIGNMENTS_BY_ASSIGNMENTTYPE = "UPDATE_ASSIGNMENTS_BY_ASSIGNMENTTYPE";

        public async Task<IEnumerable<ServiceAssignment>> SelectAsync(ServiceAssignmentTypeEnum assignmentType)
        {
            return await SafeExecuteAsync(METHOD_NAME_SELECT_ASSIGNMENTS_BY_TYPE, (methodName, connection) =>
            {
                // A stored type of zero matches any requested type, because zero AND anything is
                // zero.
                var results = connection.Table<DBModel.ServiceAssignment>()
                    .Where(s => (s.AssignmentType & assignmentType) == s.AssignmentType);
                // ToList materialises the matching rows inside the callback while the connection
                // is in hand, and only then is the list wrapped in an already completed task.
                return Task.FromResult((ConverToEnumberable(results) as IEnumerable<ServiceAssignment>).ToList());
            });
        }

        /// <summary>
        /// Each entity is deleted in turn by its service number, and an empty sequence deletes
        /// nothing.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<ServiceAssignment> entities, ServiceAssignmentTypeEnum assignmentType)
        {
            await SafeExecuteAsync(METHOD_NAME_DELETE_ASSIGNMENTS_BY_ASSIGNMENTTYPE, async (methodName, connection) =>
            {
                foreach (var entity in entities)
                {
                    DeleteAssignment(entity.ServiceNumber, assignmentType, connection);
                }
            });
        }

        public async Task DeleteAsync(ServiceAssignment assignment, ServiceAssignmentTypeEnum assignmentType)
        {
            await SafeExecuteAsync(METHOD_NAME_DELETE_ASSIGNMENT_BY_ASSIGNMENTTYPE, async (methodName, connection) =>
            {
                DeleteAssignment(assignment.ServiceNumber, assignmentType, connection);
            });
        }

        /// <summary>
        /// Removes every row with this service number whose type bits fall within assignmentType,
        /// so several rows can go at once; for example, rows typed A and B both fall within A|B.
        /// </summary>
        private void DeleteAssignment(string serviceNumber, ServiceAssignmentTypeEnum assignmentType, SQLite.SQLiteConnection connection)
        {
            var result = connection.Table<DBModel.ServiceAssignment>()
                .Where(s => s.ServiceNumber == serviceNumber && (s.AssignmentType & assignmentType) == s.AssignmentType);
            if (result.SafeCount() > 0)
            {
                foreach (var item in result)
                {
                    connection.Delete(item);
                }
            }
        }

        /// <summary>
        /// For each entity, the first row with the same service number and a type within
        /// assignmentType is updated in place; if there is none, the entity is converted and
        /// inserted. The assignmentType argument is used only for this match.
        /// </summary>
        public async Task UpdateOrInsertAsync(IEnumerable<ServiceAssignment> entities, ServiceAssignmentTypeEnum assignmentType)
        {
            await SafeExecuteAsync(METHOD_NAME_UPDATE_ASSIGNMENTS_BY_ASSIGNMENTTYPE, async (methodName, connection) =>
            {
                foreach (var assignment in entities)
                {
                    var result = connection.Table<DBModel.ServiceAssignment>()
                        .Where(s => s.ServiceNumber == assignment.ServiceNumber && (s.AssignmentType & assignmentType) == s.AssignmentType)
                        .FirstOrDefault();
                    if (result != null)
                    {
                        // ServiceNumber and AssignmentType are not copied, so the row keeps its
                        // key and stored type, and any further matching rows are left unchanged.
                        result.TotalVolumes = assignment.TotalVolumes;
                        result.AssignedVolumes = assignment.AssignedVolumes;
                        result.AssingmentOperation = assignment.AssingmentOperation;
                        result.Franchise = assignment.Franchise;
                        result.Notes = assignment.Notes;
                        result.PickType = assignment.PickType;

                        connection.Update(result);
                    }
                    else
                    {
                        var item = (DBModel.ServiceAssignment)ConvertToObject(assignment);
                        connection.Insert(item);
                    }
                }
            });
        }
    }
}
