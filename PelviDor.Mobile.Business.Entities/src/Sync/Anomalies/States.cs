using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Sync.Anomalies
{
    /// <summary>
    /// One anomaly state in one language, keyed by its G3 code.
    /// </summary>
    public class States
    {
        public string G3Code { get; set; }
        public string G2Code { get; set; }
        public string Language { get; set; }
        public string Name { get; set; }
        public string Parameters { get; set; }
        public short Order { get; set; }
        public string Result { get; set; }
        public StateTypeEnum StateType { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: G2Code|Language|Name|Parameters|Order|Result|StateType, with StateType as its
        /// number. Null or empty input leaves the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var fields = new ReferenceTextFields(text);
            G2Code = fields.Text(0);
            Language = fields.Text(1);
            Name = fields.Text(2);
            Parameters = fields.Text(3);
            Order = (short)fields.Int(4);
            Result = fields.Text(5);
            StateType = (StateTypeEnum)fields.Int(6);
        }
    }
}
