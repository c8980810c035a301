using System;

namespace JalvaNex.Libraries.Core.Attributes
{
    /// <summary>
    /// Declares that a property or a parameterless method depends on other properties of the same
    /// object (or, with a dotted path such as "Parent.Name", on a property of an object that one of
    /// its properties holds). When one of them changes, the property change is raised again for the
    /// decorated property, or the decorated method is run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class DependsOnAttribute : Attribute
    {
        #region Properties

        /// <summary>
        /// Names (or dotted paths) of the properties the member depends on.
        /// </summary>
        public string[] PropertyNames { get; }

        /// <summary>
        /// Whether a change of the dependencies also refreshes the can-execute state of the
        /// object's commands.
        /// </summary>
        public bool IncludeCommands { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Depends on one property.
        /// </summary>
        /// <param name="propertyName">Name or dotted path of the property.</param>
        /// <param name="includeCommands">Whether the object's commands are refreshed too.</param>
        public DependsOnAttribute(string propertyName, bool includeCommands = true)
        {
            PropertyNames = new[] { propertyName };
            IncludeCommands = includeCommands;
        }

        /// <summary>
        /// Depends on several properties.
        /// </summary>
        /// <param name="propertyNames">Names or dotted paths of the properties.</param>
        public DependsOnAttribute(params string[] propertyNames)
        {
            PropertyNames = propertyNames ?? new string[0];
            IncludeCommands = true;
        }

        #endregion
    }
}
