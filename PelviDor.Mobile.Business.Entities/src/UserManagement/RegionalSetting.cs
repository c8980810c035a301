using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// Time offset and language terms of a franchise range during a date range.
    /// </summary>
    public class RegionalSetting
    {
        public int ID { get; set; }
        public string MinFranchise { get; set; }
        public string MaxFranchise { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public double OffsetHours { get; set; }
        public bool UseUTC { get; set; }
        public string LangTerms { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: MinFranchise|MaxFranchise|DateFrom|DateTo|OffsetHours|UseUTC|LangTerms, with the
        /// offset in invariant culture (e.g. "1.5") and UseUTC as 0 or 1. Null or empty input leaves
        /// the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var fields = new ReferenceTextFields(text);
            MinFranchise = fields.Text(0);
            MaxFranchise = fields.Text(1);
            DateFrom = fields.Date(2);
            DateTo = fields.Date(3);
            OffsetHours = fields.Double(4);
            UseUTC = fields.Flag(5);
            LangTerms = fields.Text(6);
        }
    }
}
