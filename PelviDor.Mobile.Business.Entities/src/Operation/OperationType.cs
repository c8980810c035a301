using System;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Reference data of one kind of mobile operation: how it is kept on the device and its code.
    /// </summary>
    public class OperationType
    {
        public OperationTypeEnum Type { get; set; }
        public string Description { get; set; }
        public OperationTypePersistenceEnum Persistence { get; set; }
        public bool HasBackup { get; set; }
        public string G3Code { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: Description|Persistence|HasBackup|G3Code, with Persistence as its StringValue
        /// ("T" or "P"; anything else is Temporary) and HasBackup as 0 or 1. Null or empty input
        /// leaves the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var fields = new ReferenceTextFields(text);
            Description = fields.Text(0);
            var persistences = EnumExtensions.GetAttributeValueKeyDictionary(default(OperationTypePersistenceEnum));
            Persistence = persistences.ContainsKey(fields.Text(1).Trim())
                ? (OperationTypePersistenceEnum)persistences[fields.Text(1).Trim()]
                : OperationTypePersistenceEnum.Temporary;
            HasBackup = fields.Flag(2);
            G3Code = fields.Text(3);
        }
    }
}
