/*
 * Sync exception that can snapshot an entity's simple property values as strings in
 * EntityPropertiesList. The constructors chain so the dictionary always exists, even when no
 * entity is given.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Libraries.CustomExceptions
{
    public class SynchronizationException : Exception
    {
        /// <summary>
        /// Maps property name to its value's ToString(). A null value is stored as null.
        /// </summary>
        public Dictionary<string, string> EntityPropertiesList { get; private set; }


        public SynchronizationException() : base()
        {
            this.EntityPropertiesList = new Dictionary<string, string>();
        }

        public SynchronizationException(string message) : base(message)
        {
            this.EntityPropertiesList = new Dictionary<string, string>();
        }

        public SynchronizationException(string message, Exception innerException) : base(message, innerException)
        {
            this.EntityPropertiesList = new Dictionary<string, string>();
        }

        /// <summary>
        /// Delegates with a null inner exception.
        /// </summary>
        public SynchronizationException(string message, object entity) : this(message, entity, null)
        {
        }

        public SynchronizationException(string message, object entity, Exception innerException) : this(message, innerException)
        {
            if (entity != null)
            {
                // The arguments to GetProperties belong to an extension method from the utilities
                // library.
                IEnumerable<PropertyInfo> properties = entity
                    .GetType()
                    .GetProperties(false, false);
                foreach (var property in properties)
                {
                    // Keeps non-enum value types and string. Other class-typed properties are
                    // skipped, while nullable structs such as int? are kept.
                    if ((!property.PropertyType.GetTypeInfo().IsEnum) &&
                        (!property.PropertyType.GetTypeInfo().IsClass || property.PropertyType == typeof(string)))
                    {
                        this.EntityPropertiesList.Add(property.Name, property.GetValue(entity, null)?.ToString());
                    }
                }
            }
        }


    }
}
