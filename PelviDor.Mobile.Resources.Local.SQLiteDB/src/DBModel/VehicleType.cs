/*
 * Row model for vehicle types, with converters to and from the business VehicleType. It has no
 * Table attribute, so sqlite-net names the table after the class. Each converter returns null for
 * null input. Otherwise it copies Id, Description, IsExtra, AllowFranchiseRoutes and RowVersion
 * directly and carries RecordUID as Guid text in storage and as a Guid in the business entity.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using BEntity = PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    /// <summary>
    /// Class <see cref="VehicleType"/>. Represents the type of vehicule.
    /// </summary>
    public class VehicleType : IConvertible<BEntity.VehicleType, VehicleType>
    {
        /// <summary>
        /// The integer Id is the key and is not AutoIncrement, so its value comes from the business
        /// entity.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsExtra { get; set; }
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
        public bool AllowFranchiseRoutes { get; set; }

        public VehicleType ConvertBusinessToDB(BEntity.VehicleType entity)
        {
            return entity == null ? null : new VehicleType
            {
                Description = entity.Description,
                Id = entity.Id,
                IsExtra = entity.IsExtra,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                AllowFranchiseRoutes = entity.AllowFranchiseRoutes
                
            };
        }

        public BEntity.VehicleType ConvertDBToBusiness(VehicleType entity)
        {
            return entity == null ? null : new BEntity.VehicleType
            {
                Description = entity.Description,
                Id = entity.Id,
                IsExtra = entity.IsExtra,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                AllowFranchiseRoutes = entity.AllowFranchiseRoutes
            };
        }
    }
}
