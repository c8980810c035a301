/*
 * Row model for assistant step types in the StepTypes table, keyed by RecordUID text. Its
 * converters move the four integer columns Action, Id, Screen and Step, plus the row version,
 * unchanged between this model and the business StepType. A null argument to either converter
 * yields null rather than an exception.
 */
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using Entity = PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("StepTypes")]
    public sealed class StepType : IConvertible<Entity.StepType, StepType>
    {
        [PrimaryKey]
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
        public int Action { get; set; }
        /// <summary>
        /// Id is a plain column, not the key, so several rows may share an Id as long as their
        /// RecordUID differs.
        /// </summary>
        public int Id { get; set; }
        public int Screen { get; set; }
        public int Step { get; set; }

        /// <summary>
        /// Method <see cref="ConvertBusinessToDB"/>. Cast to type <see cref="Entity.StepType"/>.
        /// </summary>
        /// <param name="entity"><see cref="Entity.StepType"/></param>
        /// <returns><see cref="StepType"/></returns>
        public StepType ConvertBusinessToDB(Entity.StepType entity)
        {
            // RecordUID becomes Guid text here, which is what lets it serve as the string primary
            // key.
            return entity == null ? null : new StepType
            {
                Action = entity.Action,
                Id = entity.Id,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Screen = entity.Screen,
                Step = entity.Step
            };
        }
        /// <summary>
        /// Method <see cref="ConvertDBToBusiness"/>. Cast to type <see cref="Entity.StepType"/>.
        /// </summary>
        /// <param name="entity"><see cref="StepType"/></param>
        /// <returns><see cref="Entity.StepType"/></returns>
        public Entity.StepType ConvertDBToBusiness(StepType entity)
        {
            // Parsing with new Guid throws if a stored RecordUID is not Guid text.
            return entity == null ? null : new Entity.StepType
            {
                Action = entity.Action,
                Id = entity.Id,
                RecordUID = new System.Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Screen = entity.Screen,
                Step = entity.Step
            };
        }
    }
}
