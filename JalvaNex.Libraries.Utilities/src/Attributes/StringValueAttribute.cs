using System;

namespace JalvaNex.Libraries.Utilities.Attributes
{
    /// <summary>
    /// Gives an enum member a text value and, optionally, a code. With one argument only the value
    /// is set and the code keeps its default (null); with two the first is the code and the second
    /// the value, e.g. [StringValue("REC", "Pendiente de recoger")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            this.Value = value;
        }

        public StringValueAttribute(string code, string value)
        {
            this.Code = code;
            this.Value = value;
        }

        /// <summary>Text of the member, used as display text or resource key.</summary>
        public string Value { get; }

        /// <summary>Code of the member, used to exchange the value with other systems.</summary>
        public string Code { get; }
    }
}
