/*
 * Persists assistant instructions in the Instructions table and converts them to and from the
 * business Instruction entity. Every field is copied as is except RecordUID, which is turned into
 * text on the way in and parsed back into a Guid on the way out. A null input to either method
 * yields null.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("Instructions")]
    public sealed class Instruction : IConvertible<Business.Entities.Operation.Assistants.Instruction, Instruction>
    {
		/// <summary>
		/// The key is the RecordUID text, not the integer Id, so the table enforces uniqueness only
		/// on RecordUID and two rows may share an Id.
		/// </summary>
		[PrimaryKey]
        public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }
		public string Description { get; set; }
		public int Id { get; set; }
		public string G3Code { get; set; }
		public string Observation { get; set; }
		public int Order { get; set; }
		public int StepTypeId { get; set; }
		public string Conditions { get; set; }
		public string ObservationStateParameterId { get; set; }
		
        public Instruction ConvertBusinessToDB(Business.Entities.Operation.Assistants.Instruction entity)
        {
            if (entity == null) return null;

            Instruction DBEntity = new Instruction
            {
                Conditions = entity.Conditions,
                Description = entity.Description,
                Id = entity.Id,
                G3Code = entity.G3Code,
                Observation = entity.Observation,
                ObservationStateParameterId = entity.ObservationStateParameterId,
                Order = entity.Order,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                StepTypeId = entity.StepTypeId
            };

            return DBEntity;
        }

        /// <summary>
        /// Parsing RecordUID with new Guid throws ArgumentNullException for a null column and
        /// FormatException for malformed text, so rows must come from ConvertBusinessToDB or carry
        /// text in the same Guid format.
        /// </summary>
        public Business.Entities.Operation.Assistants.Instruction ConvertDBToBusiness(Instruction entity)
        {
            if (entity == null) return null;

            Business.Entities.Operation.Assistants.Instruction businessEntity = new Business.Entities.Operation.Assistants.Instruction
            {
                Conditions = entity.Conditions,
                Description = entity.Description,
                Id = entity.Id,
                G3Code = entity.G3Code,
                Observation = entity.Observation,
                ObservationStateParameterId = entity.ObservationStateParameterId,
                Order = entity.Order,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                StepTypeId = entity.StepTypeId
            };

            return businessEntity;
        }
    }
}
