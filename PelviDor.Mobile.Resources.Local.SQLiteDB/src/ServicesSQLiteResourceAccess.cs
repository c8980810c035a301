/*
 * Reads service entities back from the local SQLite store for a list of record uids. It also sends
 * both insert overloads to the base class's UpdateOrInsertAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessEntity = PelviDor.Mobile.Business.Entities.Operation;
using DBEntity = PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public class ServicesSQLiteResourceAccess : 
         SQLiteResourceAccess<
            BusinessEntity.ServiceEntity, 
            DBEntity.ServiceEntity
             >, 
        IServicesResourceAcess
    {

        #region Methods
        #region [PUBLIC] Methods
        public async Task<IEnumerable<BusinessEntity.ServiceEntity>> SelectAsync(List<Guid> recordUIDs)
        {
            return await SafeExecuteAsync(METHOD_NAME_SELECT_OPERATIONS_BY_TYPE, (methodName, connection) =>
               {
                   // AsEnumerable loads every row into memory, then each row's RecordUID string is
                   // parsed with new Guid and compared against the requested list. A RecordUID
                   // that is not in Guid format makes new Guid throw, and an empty list matches no
                   // rows.
                   var result = connection.Table<DBEntity.ServiceEntity>().AsEnumerable().Where(s => recordUIDs.Any(r => r == new Guid(s.RecordUID)));

                   // ToList runs the lazy filter before the delegate returns, so the result holds
                   // no deferred query on the connection.
                   return Task.FromResult((ConverToEnumberable(result) as IEnumerable<BusinessEntity.ServiceEntity>).ToList());
               });

        }
        #endregion
        #endregion

        #region Fields
        #region [PRIVATE] Fields
        protected const string METHOD_NAME_SELECT_OPERATIONS_BY_TYPE = "SELECT_SERVICES_BY_RECORDUIDS";
        #endregion
        #endregion

        #region Override
        /// <summary>
        /// Both overloads go through UpdateOrInsertAsync, so an insert of a service that is already
        /// stored takes the update-or-insert path instead of a plain insert.
        /// </summary>
        public override Task InsertAsync(IEnumerable<BusinessEntity.ServiceEntity> entities)
        {
            return base.UpdateOrInsertAsync(entities);
        }

        public override Task InsertAsync(BusinessEntity.ServiceEntity entity)
        {
            return this.UpdateOrInsertAsync(entity);
        }

        #endregion
    }
}
