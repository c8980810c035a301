/*
 * Row model for the StateParameterValues table, with converters to the business entity of the same
 * name. The primary key is RecordUID, so Id, Code, Language and Order values may repeat across
 * rows. Conversion copies each column directly and turns RecordUID between a Guid and text; null
 * in gives null out.
 */
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using Entity = PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("StateParameterValues")]
    public sealed class StateParameterValues : IConvertible<Entity.StateParameterValues, StateParameterValues>
    {
        public short Id { get; set; }
        public string Language { get; set; }
        public string Code { get; set; }
        public Int32 Order { get; set; }
        public string Name { get; set; }
        public string ValueCode { get; set; }
        /// <summary>
        /// Because the key is Guid text, a row's key is the same value ConvertDBToBusiness parses
        /// into the business RecordUID.
        /// </summary>
        [PrimaryKey]
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public StateParameterValues ConvertBusinessToDB(Entity.StateParameterValues entity)
        {
            return entity == null ? null : new StateParameterValues
            {
                Id = entity.Id,
                Code = entity.Code,
                Language = entity.Language,
                Name = entity.Name,
                Order = entity.Order,
                ValueCode = entity.ValueCode,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public Entity.StateParameterValues ConvertDBToBusiness(StateParameterValues entity)
        {
            // The property order differs from ConvertBusinessToDB, but all eight values written
            // there are read back here, so a round trip keeps every column.
            return entity == null ? null : new Entity.StateParameterValues
            {
                Id = entity.Id,
                Code = entity.Code,
                Order = entity.Order,
                Name = entity.Name,
                ValueCode = entity.ValueCode,
                Language = entity.Language,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion


                
            };
        }
    }
}
