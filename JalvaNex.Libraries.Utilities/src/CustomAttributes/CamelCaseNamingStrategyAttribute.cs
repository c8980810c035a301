using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JalvaNex.Libraries.Utilities.CustomAttributes
{
    /// <summary>
    /// Marks a class whose properties are written and read in camel case by Json.NET
    /// (e.g. ServiceNumber is "serviceNumber"). Json.NET takes the naming strategy of a type from
    /// its container attribute.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct, AllowMultiple = false)]
    public class CamelCaseNamingStrategyAttribute : JsonContainerAttribute
    {
        public CamelCaseNamingStrategyAttribute()
        {
            this.NamingStrategyType = typeof(CamelCaseNamingStrategy);
        }
    }
}
