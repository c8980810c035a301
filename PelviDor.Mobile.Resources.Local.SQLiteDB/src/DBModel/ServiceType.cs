/*
 * Row model for route service types, with converters to and from the business ServiceType. With no
 * Table attribute, sqlite-net names the table after the class. Each converter returns null for
 * null input. Otherwise it copies Id, Description, IsExtra and RowVersion directly and carries
 * RecordUID as Guid text in storage and as a Guid in the business entity.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using BEntity = PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
	/// <summary>
	/// Class <see cref="ServiceType"/>. Represents the type of a particular service.
    /// </summary>
    public class ServiceType : IConvertible<BEntity.ServiceType, ServiceType>
    {
        /// <summary>
        /// The integer key is taken from the business entity as is. It is not marked AutoIncrement,
        /// so callers must supply distinct values.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsExtra { get; set; }
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public ServiceType() { }

        public ServiceType ConvertBusinessToDB(BEntity.ServiceType entity)
        {
            return entity == null ? null : new ServiceType
            {
                Description = entity.Description,
                Id = entity.Id,
                IsExtra = entity.IsExtra,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public BEntity.ServiceType ConvertDBToBusiness(ServiceType entity)
        {
            return entity == null ? null : new BEntity.ServiceType
            {
                Description = entity.Description,
                Id = entity.Id,
                IsExtra = entity.IsExtra,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
