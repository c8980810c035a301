using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Sync.Anomalies
{
    /// <summary>
    /// Settings text of one anomaly parameter in one language.
    /// </summary>
    public class StateParameters
    {
        public short Id { get; set; }
        public string Language { get; set; }
        public string Settings { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: Language|Settings, where Settings is the rest of the text and may itself hold
        /// '|'. Null or empty input leaves the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var separator = text.IndexOf('|');
            Language = separator < 0 ? text : text.Substring(0, separator);
            Settings = separator < 0 ? string.Empty : text.Substring(separator + 1);
        }
    }
}
