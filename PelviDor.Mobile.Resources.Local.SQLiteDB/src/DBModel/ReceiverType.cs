/*
 * Converts receiver types between the business ReceiverType and rows of the ReceiverTypes table.
 * The execution mode is an enum in the business entity and a plain int in the row, cast each way.
 * RecordUID is turned into text and parsed back, and the other fields are copied as is.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ReceiverTypes")]
    public sealed class ReceiverType : IConvertible<Business.Entities.Operation.ReceiverTypes.ReceiverType, ReceiverType>
    {
		public string Id { get; set; }
		public string Description { get; set; }
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }
		/// <summary>
		/// Holds the integer value of ReceiverTypeExecutionModeEnum. The cast back does not check
		/// it, so a stored 7 becomes (ReceiverTypeExecutionModeEnum)7 even if no member has that
		/// value.
		/// </summary>
		public int ExecutionMode { get; set; }
		public bool AllowReceiverSelectionFromCombo { get; set; }

        public ReceiverType ConvertBusinessToDB(Business.Entities.Operation.ReceiverTypes.ReceiverType entity)
        {
            if (entity == null) return null;

            ReceiverType DBEntity = new ReceiverType
            {
                Description = entity.Description,
                Id = entity.Id,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                ExecutionMode = (int)entity.ExecutionMode,
                AllowReceiverSelectionFromCombo = entity.AllowReceiverSelectionFromCombo
            };

            return DBEntity;
        }

        /// <summary>
        /// A null row yields null; new Guid throws on a null or malformed RecordUID.
        /// </summary>
        public Business.Entities.Operation.ReceiverTypes.ReceiverType ConvertDBToBusiness(ReceiverType entity)
        {
            if (entity == null) return null;

            Business.Entities.Operation.ReceiverTypes.ReceiverType businessEntity = new Business.Entities.Operation.ReceiverTypes.ReceiverType
            {
                Description = entity.Description,
                Id = entity.Id,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                ExecutionMode = (Business.Entities.Operation.ReceiverTypes.ReceiverTypeExecutionModeEnum)entity.ExecutionMode,
                AllowReceiverSelectionFromCombo = entity.AllowReceiverSelectionFromCombo
            };

            return businessEntity;
        }
    }
}
