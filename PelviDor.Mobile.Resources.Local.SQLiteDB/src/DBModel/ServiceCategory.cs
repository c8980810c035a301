/*
 * Maps a service category between the business entity and a row of the ServiceCategories table
 * keyed by its text ID. Both conversions return null for a null argument and copy each field.
 * RecordUID is turned from a Guid into text on the way in and parsed back on the way out.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ServiceCategories")]
    public sealed class ServiceCategory : IConvertible<Mobile.Business.Entities.Operation.ServiceCategory, ServiceCategory>
    {
        [PrimaryKey]
        public string ID { get; set; }

        public string Name { get; set; }

        public string RecordUID { get; set; }

        public byte[] RowVersion { get; set; }

        public ServiceCategory ConvertBusinessToDB(Mobile.Business.Entities.Operation.ServiceCategory entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new ServiceCategory
            {
                ID = entity.ID,
                Name = entity.Name,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public Mobile.Business.Entities.Operation.ServiceCategory ConvertDBToBusiness(ServiceCategory entity)
        {
            if (entity == null)
            {
                return null;
            }

            // new Guid throws on a null or malformed stored RecordUID, so each row needs valid
            // Guid text.
            return new Mobile.Business.Entities.Operation.ServiceCategory
            {
                ID = entity.ID,
                Name = entity.Name,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
