/*
 * Maps a row of "AssistantCaptureTypes" to and from the business capture type, following the same
 * pattern as the Assistant model. The conversions read only their argument and return null for
 * null. App passes through int and RecordUID through its string form.
 */
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("AssistantCaptureTypes")]
    public class AssistantCaptureType : IConvertible<Business.Entities.Operation.Assistants.AssistantCaptureType, AssistantCaptureType>
    {
        /// <summary>
        /// Capture, not RecordUID, is the primary key here, so key lookups, updates, replaces and
        /// deletes by entity match on Capture.
        /// </summary>
        [PrimaryKey]
        public string Capture { get; set; }
        public string Description { get; set; }
        public int App { get; set; }
        public string InputParams { get; set; }
        public string OutputParams { get; set; }
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public AssistantCaptureType ConvertBusinessToDB(Business.Entities.Operation.Assistants.AssistantCaptureType entity)
        {
            if (entity == null)
                return null;

            return new AssistantCaptureType()
            {
                App = (int)entity.App,
                Capture = entity.Capture,
                Description = entity.Description,
                InputParams = entity.InputParams,
                OutputParams = entity.OutputParams,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };
        }

        public Business.Entities.Operation.Assistants.AssistantCaptureType ConvertDBToBusiness(AssistantCaptureType entity)
        {
            if (entity == null)
                return null;

            return new Business.Entities.Operation.Assistants.AssistantCaptureType
            {
                App = (AssistantCaptureAppEnum)entity.App,
                Capture = entity.Capture,
                Description = entity.Description,
                InputParams = entity.InputParams,
                OutputParams = entity.OutputParams,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };
        }
    }
}
