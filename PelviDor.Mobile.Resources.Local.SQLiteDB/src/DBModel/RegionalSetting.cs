/*
 * Stores regional settings (franchise range, validity dates, hour offset, UTC flag and language
 * terms) in the RegionalSettings table, keyed by an integer ID, and converts them to and from the
 * business RegionalSetting. The parameterless constructor gives each new row a fresh RecordUID.
 * Both converters copy every field, moving RecordUID between Guid and text.
 */
using JalvaNex.Libraries.Utilities;
using SQLite;
using System;
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("RegionalSettings")]
    public sealed class RegionalSetting : IConvertible<Business.Entities.UserManagement.RegionalSetting, RegionalSetting>
    {
		[PrimaryKey]
		public int ID { get; set; }
		public string MinFranchise { get; set; }
		public string MaxFranchise { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		/// <summary>
		/// A double, so fractional offsets such as 5.5 hours are kept.
		/// </summary>
		public double OffsetHours { get; set; }
		public bool UseUTC { get; set; }
		public string LangTerms { get; set; }

		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }
    
        /// <summary>
        /// A new row gets a fresh Guid as RecordUID, so a row built directly rather than by
        /// ConvertBusinessToDB still carries valid Guid text that ConvertDBToBusiness can parse.
        /// </summary>
        public RegionalSetting() : base()
        {
            this.RecordUID = Guid.NewGuid().ToString();
        }

        public RegionalSetting ConvertBusinessToDB(Business.Entities.UserManagement.RegionalSetting entity)
        {
            if (entity == null) return null;

            // The constructor runs before the object initializer, so the generated RecordUID is
            // replaced by the business entity's own value.
            RegionalSetting DBEntity = new RegionalSetting
            {
                DateFrom = entity.DateFrom,
                DateTo = entity.DateTo,
                ID = entity.ID,
                LangTerms = entity.LangTerms,
                MaxFranchise = entity.MaxFranchise,
                MinFranchise = entity.MinFranchise,
                OffsetHours = entity.OffsetHours,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                UseUTC = entity.UseUTC
            };

            return DBEntity;
        }

        /// <summary>
        /// Returns null for a null row; new Guid still throws if RecordUID was set to null or
        /// malformed text after construction.
        /// </summary>
        public Business.Entities.UserManagement.RegionalSetting ConvertDBToBusiness(RegionalSetting entity)
        {
            if (entity == null) return null;

            Business.Entities.UserManagement.RegionalSetting businessEntity = new Business.Entities.UserManagement.RegionalSetting
            {
                DateFrom = entity.DateFrom,
                DateTo = entity.DateTo,
                ID = entity.ID,
                LangTerms = entity.LangTerms,
                MaxFranchise = entity.MaxFranchise,
                MinFranchise = entity.MinFranchise,
                OffsetHours = entity.OffsetHours,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                UseUTC = entity.UseUTC
            };

            return businessEntity;
        }
    }
}
