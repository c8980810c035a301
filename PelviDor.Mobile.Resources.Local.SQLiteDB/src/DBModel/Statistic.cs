/*
 * Stores statistic entries in the Statistics table, keyed by RecordUID text, and converts them to
 * and from the business Statistic. Date and LastUpdate are copied as DateTime values, Value stays
 * a string and Order an int. Both converters return null for null input.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using System;
using BEntity = PelviDor.Mobile.Business.Entities.Operation;
using System.Linq;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("Statistics")]
    public sealed class Statistic : IConvertible<BEntity.Statistic, Statistic>
    {
        [PrimaryKey]
        public string RecordUID { get; set; }
        /// <summary>
        /// Whether sqlite-net writes these DateTime columns as ticks or as text is set on the
        /// connection, not in this class.
        /// </summary>
        public DateTime Date { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public DateTime LastUpdate { get; set; }
        public byte[] RowVersion { get; set; }

        public Statistic ConvertBusinessToDB(BEntity.Statistic entity)
        {
            return entity == null ? null : new Statistic
            {
                Date = entity.Date,
                Description = entity.Description,
                LastUpdate = entity.LastUpdate,
                Order = entity.Order,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Value = entity.Value
            };
        }

        public BEntity.Statistic ConvertDBToBusiness(Statistic entity)
        {
            // new Guid on RecordUID recovers the Guid that ConvertBusinessToDB wrote with
            // ToString; for example, a 36-character hyphenated value parses back to an equal Guid.
            return entity == null ? null : new BEntity.Statistic
            {
                Date = entity.Date,
                Description = entity.Description,
                LastUpdate = entity.LastUpdate,
                Order = entity.Order,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Value = entity.Value
            };
        }
    }
}
