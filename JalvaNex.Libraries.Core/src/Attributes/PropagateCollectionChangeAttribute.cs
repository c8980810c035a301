using System;

namespace JalvaNex.Libraries.Core.Attributes
{
    /// <summary>
    /// Marks a collection property whose content changes (items added, removed, replaced) are
    /// raised as a change of the property itself, so bindings and <see cref="DependsOnAttribute"/>
    /// members that depend on it are refreshed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PropagateCollectionChangeAttribute : Attribute
    {
    }
}
