/*
 * Describes each kind of operation in the OperationsTypes table, one row per OperationTypeEnum
 * value, with its description, persistence mode, backup flag and code. The two conversion methods
 * copy every field across, turning the Guid RecordUID into text and back. Each returns null for a
 * null input.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("OperationsTypes")]
    public sealed class OperationType : IConvertible<Business.Entities.Operation.OperationType, OperationType>
    {
		/// <summary>
		/// The enum itself is the key, stored by its integer value, so a second row for the same
		/// operation type collides with the first.
		/// </summary>
		[PrimaryKey]
		public OperationTypeEnum Type { get; set; }
		public string Description { get; set; }
        public string RecordUID { get; set; }
        public OperationTypePersistenceEnum Persistence { get; set; }
		public bool HasBackup { get; set; }
		public byte[] RowVersion { get; set; }
        public string G3Code { get; set; }

        public OperationType ConvertBusinessToDB(Business.Entities.Operation.OperationType entity)
        {
            if (entity == null) return null;

            OperationType DBEntity = new OperationType
            {
                Description = entity.Description,
                HasBackup = entity.HasBackup,
                Persistence = entity.Persistence,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Type = entity.Type,
                G3Code = entity.G3Code
            };

            return DBEntity;
        }

        /// <summary>
        /// new Guid(entity.RecordUID) throws if the stored text is null or not a Guid, even though
        /// RecordUID is not the key here.
        /// </summary>
        public Business.Entities.Operation.OperationType ConvertDBToBusiness(OperationType entity)
        {
            if (entity == null) return null;

            Business.Entities.Operation.OperationType businessEntity = new Business.Entities.Operation.OperationType
            {
                Description = entity.Description,
                HasBackup = entity.HasBackup,
                Persistence = entity.Persistence,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Type = entity.Type,
                G3Code = entity.G3Code
            };

            return businessEntity;
        }
    }
}
