using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Sync.Anomalies
{
    /// <summary>
    /// One selectable value of an anomaly parameter in one language.
    /// </summary>
    public class StateParameterValues
    {
        public short Id { get; set; }
        public string Language { get; set; }
        public string Code { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string ValueCode { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: Language|Code|Order|Name|ValueCode. Null or empty input leaves the object
        /// unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var fields = new ReferenceTextFields(text);
            Language = fields.Text(0);
            Code = fields.Text(1);
            Order = fields.Int(2);
            Name = fields.Text(3);
            ValueCode = fields.Text(4);
        }
    }
}
