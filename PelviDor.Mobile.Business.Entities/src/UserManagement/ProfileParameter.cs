using System;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// One parameter value granted to a profile.
    /// </summary>
    public class ProfileParameter
    {
        public int ID { get; set; }
        public string Parameter { get; set; }
        public string Value { get; set; }
        public string Profile { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Format: Profile|Parameter|Value. Null or empty input leaves the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var fields = new ReferenceTextFields(text);
            Profile = fields.Text(0);
            Parameter = fields.Text(1);
            Value = fields.Text(2);
        }

        /// <summary>
        /// True when this is the named parameter; the name is compared trimmed and ignoring case.
        /// </summary>
        public bool IsParamEqual(string parameter)
        {
            return parameter != null && string.Equals(Parameter?.Trim(), parameter.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public bool IsParamEqual(ProfileParameterEnum parameter)
        {
            return IsParamEqual(parameter.ToString());
        }
    }
}
