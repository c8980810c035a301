/*
 * Holds per-language state parameter settings in the StateParameters table and converts them to
 * and from the business StateParameters entity. The key is the RecordUID text, not the short Id.
 * Id, Language and Settings are copied as they are, and RecordUID switches between a Guid and a
 * string.
 */
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using Entity = PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
	[Table("StateParameters")]
    public sealed class StateParameters : IConvertible<Entity.StateParameters, StateParameters>
    {
        public short Id { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Settings is kept as one opaque string; these converters neither parse nor validate it.
        /// </summary>
        public string Settings { get; set; }
        [PrimaryKey]
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public StateParameters ConvertBusinessToDB(Entity.StateParameters entity)
        {
            return entity == null ? null : new StateParameters
            {
                Id = entity.Id,
                Settings = entity.Settings,
                Language = entity.Language,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public Entity.StateParameters ConvertDBToBusiness(StateParameters entity)
        {
            // A null row gives null; otherwise new Guid requires RecordUID to hold Guid text or it
            // throws.
            return entity == null ? null : new Entity.StateParameters
            {
                Id = entity.Id,
                Settings = entity.Settings,
                Language = entity.Language,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
