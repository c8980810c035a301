/*
 * Stores usual expressions, pairs of Context and Statement text, in the UsualExpressions table
 * keyed by RecordUID text. It converts them to and from the business UsualExpression. Both
 * converters return null for null input and copy Context, Statement and RowVersion as they are,
 * reshaping only RecordUID between a Guid and a string.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using BEntity = PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    /// <summary>
    /// ResourcesMapper. UsualExpression Model. Access the Database using the ORM SQLite library
    /// </summary>
    [Table("UsualExpressions")]
    public sealed class UsualExpression : IConvertible<BEntity.UsualExpression, UsualExpression>
    {
        [PrimaryKey]
        public string RecordUID { get; set; }
        /// <summary>
        /// Context is not unique; several rows may share it, because only RecordUID is the key.
        /// </summary>
        public string Context { get; set; }
        public string Statement { get; set; }
        public byte[] RowVersion { get; set; }

        public UsualExpression ConvertBusinessToDB(BEntity.UsualExpression entity)
        {
            return entity == null ? null : new UsualExpression
            {
                Context = entity.Context,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Statement = entity.Statement
            };
        }

        public BEntity.UsualExpression ConvertDBToBusiness(UsualExpression entity)
        {
            return entity == null ? null : new BEntity.UsualExpression
            {
                Context = entity.Context,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Statement = entity.Statement
            };
        }
    }
}
