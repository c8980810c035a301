using System;
using System.Collections.Generic;
using System.Linq;
using JalvaNex.Libraries.Utilities.Extensions;

namespace JalvaNex.Libraries.Utilities.Collections
{
    /// <summary>
    /// Collection like a simple string dictionary generic that stores attributes list name=value
    /// </summary>
    public class AttributeList : Dictionary<string, string>
    {
        /// <summary>
        /// Add or refresh a particular Attribute=>Value
        /// </summary>
        /// <param name="key">Attribute Name</param>
        /// <param name="value">Attribute Value</param>
        public virtual void SetValue(string key, string value)
        {
            // Rejects null and empty keys; values may be null.
            if (key.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(key));

            // Equivalent to the indexer setter, which also adds or replaces.
            if (ContainsKey(key))
                this[key] = value;
            else
                Add(key, value);
        }

        /// <summary>
        /// Add or refresh a particular Attribute=>Value serializing value as boolean (1=true, 0=false)
        /// </summary>
        /// <param name="key">Attribute Name</param>
        /// <param name="value">Attribute Value</param>
        public virtual void SetValue(string key, bool value)
        {
            if (key.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(key));

            // Booleans are stored as "1" or "0", matching what the bool GetValue reads back.
            SetValue(key, value ? "1" : "0");
        }

        /// <summary>
        /// Get value from a particular value 
        /// </summary>
        /// <param name="key">Attribute Name</param>
        public virtual string GetValue(string key, string defaultvalue)
        {
            if (key.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(key));

            if (ContainsKey(key))
                return this[key];

            return defaultvalue;
        }

        /// <summary>
        /// Get value from a particular value parsing it as boolean
        /// </summary>
        /// <param name="key">Attribute Name</param>
        public virtual bool GetValue(string key, bool defaultvalue)
        {
            if (key.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(key));

            // The default is encoded as "1" or "0" so a missing key returns defaultvalue.
            string value = GetValue(key, defaultvalue ? "1" : "0");
            // Only the exact string "1" reads as true; "true", "yes" or any other stored value
            // reads as false.
            bool b = (value == "1");
            return (b);
        }

        /// <summary>
        /// Deletes a particular Key
        /// </summary>
        /// <param name="key">Attribute Key</param>
        public virtual void DeleteValue(string key)
        {
            if (key.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(key));

            // Deleting a key that is absent does nothing rather than throwing.
            if (ContainsKey(key))
                Remove(key);
        }
    }
}
