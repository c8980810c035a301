/*
 * Maps the ServicesReturnTypes SQLite table to the business ServiceReturnType and back. ID,
 * Description, AskReturn and RowVersion are copied field for field. Rows are keyed by the string
 * ID, while RecordUID is stored as the Guid's text and parsed back into a Guid on the way out.
 * Both converters return null for null input.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using BEntity = PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ServicesReturnTypes")]
    public sealed class ServiceReturnType : IConvertible<BEntity.ServiceReturnType, ServiceReturnType>
    {
        /// <summary>
        /// The string ID is the key; RecordUID is an ordinary column in this table.
        /// </summary>
        [PrimaryKey]
        public string ID { get; set; }
        public string Description { get; set; }
        public bool AskReturn { get; set; }
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Seeds RecordUID with new Guid text for rows built without one. The object initializer in
        /// ConvertBusinessToDB runs after this constructor and replaces it with the entity's own
        /// identifier.
        /// </summary>
        public ServiceReturnType()
        {
            RecordUID = System.Guid.NewGuid().ToString();
        }

        public ServiceReturnType ConvertBusinessToDB(BEntity.ServiceReturnType entity)
        {
            return entity == null ? null : new ServiceReturnType
            {
                AskReturn = entity.AskReturn,
                Description = entity.Description,
                ID = entity.ID,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public BEntity.ServiceReturnType ConvertDBToBusiness(ServiceReturnType entity)
        {
            // new Guid throws if the stored RecordUID is null or not Guid text. The 36-character
            // hyphenated form written by ToString parses back to an equal Guid.
            return entity == null ? null : new BEntity.ServiceReturnType
            {
                AskReturn = entity.AskReturn,
                Description = entity.Description,
                ID = entity.ID,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
