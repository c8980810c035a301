/*
 * Looks up one point corner in the local SQLite store by its code and its type together, and
 * passes the stored row to ConvertDBToBusiness to build the business entity. The query runs in a
 * delegate given to SafeExecuteAsync, which supplies the connection.
 */
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel;
using System;
using System.Threading.Tasks;
using BusinessEntity = PelviDor.Mobile.Business.Entities.Operation;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    public class PointCornersResourceAccess : SQLiteResourceAccess<BusinessEntity.PointCorners.PointCorner, DBModel.PointCorner>, IPointCornersResourceAccess
    {

        public Task<BusinessEntity.PointCorners.PointCorner> GetPointCornerAsync(string pointCornerCode, string type)
        {
            return SafeExecuteAsync("GETPOINTCORNERBYCODE", (methodName, connection) =>
            {
                // Both code and type must match, and if several rows do, FirstOrDefault keeps only
                // the first one the table yields.
                var dbPointCorner = connection.Table<DBModel.PointCorner>().FirstOrDefault(p => p.Code == pointCornerCode && p.Type == type);
                return Task.FromResult(dbPointCorner.ConvertDBToBusiness(dbPointCorner));
            });
        }
    }
}
