/*
 * Abstract base for Json.NET contract resolvers that gives subclasses two helpers: removing a
 * generated property by member name, and telling whether a type is a compiler-made anonymous type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Serialization;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels.ContractResolvers
{
    public abstract class BaseContractResolver : DefaultContractResolver
	{
	    /// <summary>
	    /// Removes only the first property of that member name; a missing name does nothing.
	    /// </summary>
	    protected void RemoveProperty(string propertyName, System.Collections.Generic.IList<JsonProperty> properties)
		{
			var property = properties.FirstOrDefault(jp => jp.UnderlyingName == propertyName);

			if(property != null)
				properties.Remove(property);
		}

		protected bool CheckIfAnonymousType(Type type)
		{
            if (type == null)
                throw new ArgumentNullException("type");

            // All four tests must pass: compiler-generated, generic, named with "AnonymousType"
            // and a C# "<>" or VB "VB$" prefix, and not public; a type made by new { A = 1 }
            // passes.
            return Attribute.IsDefined(type, typeof(CompilerGeneratedAttribute), false)
                && type.IsGenericType && type.Name.Contains("AnonymousType")
                && (type.Name.StartsWith("<>") || type.Name.StartsWith("VB$"))
                && type.Attributes.HasFlag(TypeAttributes.NotPublic);
        }
    }
}
