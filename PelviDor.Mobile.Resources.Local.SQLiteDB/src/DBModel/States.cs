/*
 * Maps the States table, keyed by G3Code, to the business States entity and back. Each converter
 * returns null for null input and otherwise copies all ten columns one to one, including Order,
 * the Parameters and Result strings and the StateType enum. Only RecordUID changes form: it
 * becomes its text on the way in and is rebuilt with new Guid on the way out.
 */
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using System;
using SQLite;
using Entity = PelviDor.Mobile.Business.Entities.Sync.Anomalies;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
	[SQLite.Table("States")]
    public sealed class States : IConvertible<Entity.States, States>
    {
        /// <summary>
        /// Each G3Code can appear only once regardless of Language, since RecordUID is not the key
        /// here.
        /// </summary>
        [PrimaryKey]
        public string G3Code { get; set; }
        public string G2Code { get; set; }
        public string Language { get; set; }
        public string Name { get; set; }
        public string Parameters { get; set; }
        public Int16 Order { get; set; }
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// sqlite-net stores an enum property as its underlying integer unless the enum type is
        /// marked StoreAsText.
        /// </summary>
        public Entity.StateTypeEnum StateType { get; set; }

        public States ConvertBusinessToDB(Entity.States entity)
        {
            return entity == null ? null : new States
            {
                G3Code = entity.G3Code,
                G2Code = entity.G2Code,
                Language = entity.Language,
                Name = entity.Name,
                Order = entity.Order,
                Parameters = entity.Parameters,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Result = entity.Result,
                StateType = entity.StateType
            };
        }

        public Entity.States ConvertDBToBusiness(States entity)
        {
            return entity == null ? null : new Entity.States
            {
                G2Code = entity.G2Code,
                G3Code = entity.G3Code,
                Language = entity.Language,
                Name = entity.Name,
                Order = entity.Order,
                Parameters = entity.Parameters,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Result = entity.Result,
                StateType = entity.StateType
            };
        }
    }
}
