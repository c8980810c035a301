/*
 * Converts platform records (numeric id, description, code and short name) between the business
 * Platform entity and a sqlite-net row. Each field is copied, and RecordUID is turned from Guid to
 * text and back. Without a Table attribute, the table takes the class name.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    public class Platform : IConvertible<Business.Entities.Operation.Routes.Platform, Platform>
    {
		/// <summary>
		/// The integer Id is the key, so the table does not require RecordUID to be unique.
		/// </summary>
		[PrimaryKey]
		public int Id { get; set; }
		public string Description { get; set; }
		public string Code { get; set; }
		public string ShortName { get; set; }
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }

        public Platform ConvertBusinessToDB(Business.Entities.Operation.Routes.Platform entity)
        {
            if (entity == null) return null;

            Platform DBEntity = new Platform
            {
                Description = entity.Description,
                Id = entity.Id,
                Code = entity.Code,
                ShortName = entity.ShortName,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };

            return DBEntity;
        }

        /// <summary>
        /// Null in gives null out; otherwise RecordUID must be valid Guid text or new Guid throws.
        /// </summary>
        public Business.Entities.Operation.Routes.Platform ConvertDBToBusiness(Platform entity)
        {
            if (entity == null) return null;

            Business.Entities.Operation.Routes.Platform businessEntity = new Business.Entities.Operation.Routes.Platform
            {
                Description = entity.Description,
                Id = entity.Id,
                Code = entity.Code,
                ShortName = entity.ShortName,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };

            return businessEntity;
        }
    }
}
