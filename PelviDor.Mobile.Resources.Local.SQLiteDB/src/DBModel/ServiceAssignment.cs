/*
 * Stores a service assignment as a row of the ServiceAssignments table and converts it to and from
 * the business entity. Barcodes, a list on the business side, is flattened into one pipe-separated
 * string column and split again when read. Every other mapped field is copied as is. Id is never
 * copied, so it exists only on the row.
 */
using System.Collections.Generic;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ServiceAssignments")]
    public class ServiceAssignment : IConvertible<Mobile.Business.Entities.Operation.ServiceAssignment, ServiceAssignment>
    {
        public ServiceAssignmentTypeEnum AssignmentType { get; set; }

        public ServicePickTypeEnum PickType { get; set; }

        public ServiceAssignmentOperationEnum AssingmentOperation { get; set; }

        public string ServiceNumber { get; set; }

        public string Franchise { get; set; }

        public string Barcodes { get; set; }

        public int AssignedVolumes { get; set; }

        public int TotalVolumes { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// ConvertBusinessToDB leaves Id at 0, and with AutoIncrement SQLite assigns the real key
        /// when the row is inserted.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Neither method checks for null, so a null argument throws instead of returning null. A
        /// null Barcodes list passed to string.Join also throws.
        /// </summary>
        public ServiceAssignment ConvertBusinessToDB(Mobile.Business.Entities.Operation.ServiceAssignment entity)
        {
            return new ServiceAssignment
            {
                AssignedVolumes = entity.AssignedVolumes,
                AssignmentType = entity.AssignmentType,
                AssingmentOperation = entity.AssingmentOperation,
                Barcodes = string.Join("|", entity.Barcodes),
                Franchise = entity.Franchise,
                Notes = entity.Notes,
                PickType = entity.PickType,
                ServiceNumber = entity.ServiceNumber,
                TotalVolumes = entity.TotalVolumes
            };
        }

        /// <summary>
        /// Barcodes round-trips only when no barcode contains '|'. For example, ["A1","B2"] is
        /// stored as "A1|B2" and split back into two items, while a null or empty column becomes an
        /// empty list.
        /// </summary>
        public Mobile.Business.Entities.Operation.ServiceAssignment ConvertDBToBusiness(ServiceAssignment entity)
        {
            return new PelviDor.Mobile.Business.Entities.Operation.ServiceAssignment
            {
                AssignedVolumes = entity.AssignedVolumes,
                AssignmentType = entity.AssignmentType,
                AssingmentOperation = entity.AssingmentOperation,
                Barcodes = string.IsNullOrEmpty(entity.Barcodes) ? new List<string>() : entity.Barcodes.Split('|').ToList(),
                Franchise = entity.Franchise,
                Notes = entity.Notes,
                PickType = entity.PickType,
                ServiceNumber = entity.ServiceNumber,
                TotalVolumes = entity.TotalVolumes
            };
        }
    }
}
