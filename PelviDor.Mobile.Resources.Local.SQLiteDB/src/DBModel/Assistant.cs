/*
 * Maps one Assistant row between the SQLite table "Assistants" and its business entity, and the
 * generic resource access uses it as its TDB type. Both conversion methods read only their
 * argument, so they can be called on a fresh, empty instance, and a null argument gives null. The
 * enum Action is stored as its int value. The Guid RecordUID is stored as its string form, which
 * is also the primary key.
 */
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("Assistants")]
    public sealed class Assistant : IConvertible<Business.Entities.Operation.Assistants.Assistant, Assistant>
    {
        [PrimaryKey]
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
        public string Description { get; set; }
        public string DocumentName { get; set; }
        public string Capture1 { get; set; }
        public string Capture2 { get; set; }
        public string Capture3 { get; set; }
        public string Id { get; set; }
        public string Instructions { get; set; }
        public int Action { get; set; }

        public Assistant ConvertBusinessToDB(Business.Entities.Operation.Assistants.Assistant entity)
        {
            if (entity == null)
                return null;

            return new Assistant()
            {
                Description = entity.Description,
                DocumentName = entity.DocumentName,
                Id = entity.Id,
                Capture1 = entity.Capture1,
                Capture2 = entity.Capture2,
                Capture3 = entity.Capture3,
                Instructions = entity.Instructions,
                Action = (int)entity.Action,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public Business.Entities.Operation.Assistants.Assistant ConvertDBToBusiness(Assistant entity)
        {
            if (entity == null)
                return null;

            return new Business.Entities.Operation.Assistants.Assistant
            {
                Description = entity.Description,
                DocumentName = entity.DocumentName,
                Id = entity.Id,
                Capture1 = entity.Capture1,
                Capture2 = entity.Capture2,
                Capture3 = entity.Capture3,
                Instructions = entity.Instructions,
                Action = (AssistantActionEnum)entity.Action,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
