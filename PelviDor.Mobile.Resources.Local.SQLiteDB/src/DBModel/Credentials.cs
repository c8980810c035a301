/*
 * Maps a user's stored login record between the business Credentials entity and a sqlite-net row.
 * ConvertBusinessToDB and ConvertDBToBusiness copy every field member for member, so both types
 * must keep the same set of fields. RecordUID is the only field that changes form: it is a Guid in
 * the business entity and its string text here. Either method returns null for a null input
 * instead of throwing.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
	public sealed class Credentials : IConvertible<Business.Entities.UserManagement.Credentials, Credentials>
    {
		/// <summary>
		/// The username is the table key, so the table holds at most one row per username, and a
		/// second record with the same name collides with the first.
		/// </summary>
		[PrimaryKey]
        public string Username { get; set; }
		public string Password { get; set; }
		public string Profile { get; set; }
		public DateTime ValidUntil { get; set; }
		public string PointCornerType { get; set; }
		public string PointCornerCode { get; set; }
		public string PointCornerRootType { get; set; }
		public string PointCornerRootCode { get; set; }
		/// <summary>
		/// Stored as the text from Guid.ToString(), which writes 32 hex digits in hyphenated
		/// groups; ConvertDBToBusiness parses it back with new Guid.
		/// </summary>
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }
        public string Names { get; set; }
        public string FiscalIdType { get; set; }
        public string FiscalId { get; set; }
        public string Phone { get; set; }
        public string VehicleType { get; set; }

        /// <summary>
        /// Builds a new row object and ignores the instance it is called on, so any Credentials
        /// instance, even an empty one, can act as the converter.
        /// </summary>
        public Credentials ConvertBusinessToDB(Business.Entities.UserManagement.Credentials entity)
        {
            if (entity == null) return null;

            Credentials DBEntity = new Credentials
            {
                Password = entity.Password,
                Profile = entity.Profile,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Username = entity.Username,
                ValidUntil = entity.ValidUntil,
                PointCornerCode = entity.PointCornerCode,
                PointCornerRootCode = entity.PointCornerRootCode,
                PointCornerRootType = entity.PointCornerRootType,
                PointCornerType = entity.PointCornerType,
                Names = entity.Names,
                FiscalIdType = entity.FiscalIdType,
                FiscalId = entity.FiscalId,
                Phone = entity.Phone,
                VehicleType = entity.VehicleType
            };

            return DBEntity;
        }

        /// <summary>
        /// new Guid(entity.RecordUID) throws ArgumentNullException if the column is null and
        /// FormatException if it is not valid Guid text, so a row must carry a RecordUID in the
        /// form ConvertBusinessToDB writes.
        /// </summary>
        public Business.Entities.UserManagement.Credentials ConvertDBToBusiness(Credentials entity)
        {
            if (entity == null) return null;

            Business.Entities.UserManagement.Credentials businessEntity = new Business.Entities.UserManagement.Credentials
            {
                Password = entity.Password,
                Profile = entity.Profile,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Username = entity.Username,
                ValidUntil = entity.ValidUntil,
                PointCornerCode = entity.PointCornerCode,
                PointCornerRootCode = entity.PointCornerRootCode,
                PointCornerRootType = entity.PointCornerRootType,
                PointCornerType = entity.PointCornerType,
                Names = entity.Names,
                FiscalIdType = entity.FiscalIdType,
                FiscalId = entity.FiscalId,
                Phone = entity.Phone,
                VehicleType = entity.VehicleType
            };

            return businessEntity;
        }
    }
}
