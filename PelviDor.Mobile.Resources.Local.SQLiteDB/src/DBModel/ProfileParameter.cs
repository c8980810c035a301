/*
 * Holds per-profile parameter values in the ProfileParameters table, keyed by an integer ID, and
 * converts them to and from the business ProfileParameter. Parameter, Value and Profile are copied
 * as strings, and RecordUID moves between Guid and text.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ProfileParameters")]
    public sealed class ProfileParameter : IConvertible<Business.Entities.UserManagement.ProfileParameter, ProfileParameter>
    {
		/// <summary>
		/// The integer ID is the key, so several rows may share the same Profile and Parameter
		/// names.
		/// </summary>
		[PrimaryKey]
		public int ID { get; set; }
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }
		public string Parameter { get; set; }
		public string Value { get; set; }
		public string Profile { get; set; }
		
        public ProfileParameter ConvertBusinessToDB(Business.Entities.UserManagement.ProfileParameter entity)
        {
            if (entity == null) return null;

            ProfileParameter DBEntity = new ProfileParameter
            {
                ID = entity.ID,
                Parameter = entity.Parameter,
                Profile = entity.Profile,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Value = entity.Value
            };

            return DBEntity;
        }

        /// <summary>
        /// Null in gives null out; new Guid throws if RecordUID is null or not Guid text.
        /// </summary>
        public Business.Entities.UserManagement.ProfileParameter ConvertDBToBusiness(ProfileParameter entity)
        {
            if (entity == null) return null;

            Business.Entities.UserManagement.ProfileParameter businessEntity = new Business.Entities.UserManagement.ProfileParameter
            {
                ID = entity.ID,
                Parameter = entity.Parameter,
                Profile = entity.Profile,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Value = entity.Value
            };

            return businessEntity;
        }
    }
}
