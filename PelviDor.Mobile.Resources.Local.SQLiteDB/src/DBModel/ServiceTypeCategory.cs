/*
 * Converts service type categories between the business entity and the ServiceTypeCategories
 * table, keyed by string ID. Both directions return null for null input. ID, Name and RowVersion
 * pass straight through, while RecordUID changes between a Guid and its text form.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using BEntity = PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    /// <summary>
    /// ResourcesMapper. ServiceTypeCategory Model. Access the Database using the ORM SQLite library
    /// </summary>
    [Table("ServiceTypeCategories")]
    public sealed class ServiceTypeCategory : IConvertible<BEntity.ServiceTypeCategory, ServiceTypeCategory>
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string Name { get; set; }
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public ServiceTypeCategory ConvertBusinessToDB(BEntity.ServiceTypeCategory entity)
        {
            return entity == null ? null : new ServiceTypeCategory
            {
                ID = entity.ID,
                Name = entity.Name,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public BEntity.ServiceTypeCategory ConvertDBToBusiness(ServiceTypeCategory entity)
        {
            // Parsing RecordUID with new Guid throws when the column is null or not Guid text, so
            // rows written without ConvertBusinessToDB must still fill it.
            return entity == null ? null : new BEntity.ServiceTypeCategory
            {
                ID = entity.ID,
                Name = entity.Name,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
