using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// One reference data record: MessageType names its kind and Text holds its fields separated by '|'.
    /// </summary>
    public class ReferenceRecord
    {
        public string MessageType { get; set; }
        public string ID { get; set; }
        public Guid RecordUID { get; set; }
        public List<byte> RowVersion { get; set; }
        public string Text { get; set; }
    }
}
