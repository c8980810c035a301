using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Reference data of one kind of issue, identified by its id.
    /// </summary>
    public class IssueType
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: Description. Null or empty input leaves the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            Description = new ReferenceTextFields(text).Text(0);
        }
    }
}
