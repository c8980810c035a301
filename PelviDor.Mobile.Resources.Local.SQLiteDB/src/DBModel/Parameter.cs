/*
 * Stores named setting values in the Parameters table, keyed by name, and converts them to and
 * from the business Parameter. The value is kept as a string, and RecordUID moves between Guid and
 * text.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("Parameters")]
    public sealed class Parameter : IConvertible<Business.Entities.Common.Parameter, Parameter>
    {
		/// <summary>
		/// Keyed by Name, so each parameter name has at most one row, and its value is a single
		/// string.
		/// </summary>
		[PrimaryKey]
		public string Name { get; set; }
		public string Value { get; set; }
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }

        public Parameter ConvertBusinessToDB(Business.Entities.Common.Parameter entity)
        {
            if (entity == null) return null;

            Parameter DBEntity = new Parameter
            {
                Name = entity.Name,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Value = entity.Value
            };

            return DBEntity;
        }

        /// <summary>
        /// A null row gives null; a row whose RecordUID is null or malformed makes new Guid throw.
        /// </summary>
        public Business.Entities.Common.Parameter ConvertDBToBusiness(Parameter entity)
        {
            if (entity == null) return null;

            Business.Entities.Common.Parameter businessEntity = new Business.Entities.Common.Parameter
            {
                Name = entity.Name,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Value = entity.Value
            };

            return businessEntity;
        }
    }
}
